/*
 * Turns raw touch or mouse input into drag tracking, tap events and pressure events, ignoring
 * presses that start on UI or inside configured rectangles. Update uses touch processing on
 * Android and iOS and mouse processing elsewhere. Both paths keep the shared Finger list, which
 * holds start and last positions and a per-frame InputDelta scaled by screen DPI, and both set the
 * flag behind IsDragging. On release, CheckTap raises TapHappened for short, nearly motionless
 * presses. CheckPressure raises PressureHappened when touch pressure passes the threshold.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace BRIBEVEL.Kart.Client.UI.Common {
    public class TouchDrag : MonoBehaviour {
        [FormerlySerializedAs("_ignoreRects")] [SerializeField]
        private RectTransform[] ignoreRects = null;

        [FormerlySerializedAs("_dragFactor")] [SerializeField]
        private float dragFactor = .4f;

        [FormerlySerializedAs("_multiTouch")] [SerializeField]
        private bool multiTouch = false;

        [FormerlySerializedAs("_tapTolerance")] [SerializeField]
        private float tapTolerance = .1f;

        [FormerlySerializedAs("_minimumPressureToFire")] [SerializeField]
        private float minimumPressureToFire = 5f;

        private float dragMod = 1;

        private bool tracking = false;
        private bool FirstClick;
        private bool ClickUI;

        private List<Finger> _fingers;
        private List<RaycastResult> hits = new List<RaycastResult>();

        public bool IsDragging {
            get { return tracking; }
        }

        public UnityAction<Vector2> TapHappened; // Vector2 : TapPosition
        public UnityAction PressureHappened;

        public List<Finger> Fingers {
            get { return _fingers; }
        }

        public float MinimumPressureToFire {
            get { return minimumPressureToFire; }
            set { minimumPressureToFire = value; }
        }

        void Awake() {
            // Converts pixel movement into DPI-independent units, assuming 160 when the platform
            // reports 0 dpi. Example: 0.4 / 160 = 0.0025, so a 100-pixel move yields an InputDelta
            // length of 0.25. On a 320 dpi screen the same move yields 0.125.
            dragMod = dragFactor / (Screen.dpi == 0 ? 160 : Screen.dpi);
            _fingers = new List<Finger>();
            FirstClick = true;
        }

        /// <summary>
        /// Raycasts through every EventSystem raycaster at the screen position and reports whether
        /// any hit lies on the UI layer. With checkTag set, objects tagged DontIgnoreDrag are
        /// disregarded so drags can start over them. Without an EventSystem it reports no hit.
        /// </summary>
        bool UIClick(Vector2 position, bool checkTag = true) {
            if (EventSystem.current == null) {
                return false;
            }

            PointerEventData pEd = new PointerEventData(EventSystem.current) {
                position = position,
            };
            hits.Clear();
            EventSystem.current.RaycastAll(pEd, hits);

            if (checkTag) {
                return hits.FindAll(r =>
                        r.gameObject && r.gameObject.layer == LayerMask.NameToLayer("UI") &&
                        r.gameObject.tag != "DontIgnoreDrag")
                    .Count > 0;
            }

            return hits.FindAll(r => r.gameObject && r.gameObject.layer == LayerMask.NameToLayer("UI")).Count > 0;
        }

        bool InsideCorners(RectTransform rectTransform, Vector2 position) {
            var corners = new Vector3[4];
            rectTransform.GetWorldCorners(corners);

            // GetWorldCorners fills bottom-left at index 0 and top-right at index 2. The
            // comparisons are strict, so a point exactly on an edge counts as outside.
            var insideHorizontal = position.x > corners[0].x && position.x < corners[2].x;
            var insideVertical = position.y > corners[0].y && position.y < corners[2].y;
            return insideHorizontal && insideVertical;
        }

        bool InsideRects(RectTransform[] rects, Vector2 position) {
            foreach (var rect in rects) {
                if (!rect.gameObject.activeInHierarchy) continue;

                if (InsideCorners(rect, position)) {
                    return true;
                }
            }

            return false;
        }

        void Update() {
            if (Application.platform == RuntimePlatform.Android
                || Application.platform == RuntimePlatform.IPhonePlayer
            ) {
                ProcessTouch();
            } else {
                ProcessMouse();
            }
        }

        void ProcessTouch() {
            foreach (var touch in Input.touches) {
                switch (touch.phase) {
                    case TouchPhase.Began: {
                        // A new touch is tracked only when it lands off ignored rects and off UI,
                        // and, unless multiTouch is on, only while no other finger is being
                        // tracked.
                        if (!InsideRects(ignoreRects, touch.position) && !UIClick(touch.position) &&
                            (multiTouch || !tracking)
                        ) {
                            tracking = true;
                            _fingers.Add(new Finger {
                                LastPosition = touch.position,
                                TrackId = touch.fingerId,
                                StartTime = Time.time,
                                StartPosition = touch.position,
                                Pressure = touch.pressure,
                                Phase = touch.phase,
                                DeltaTime = touch.deltaTime,
                            });

                            CheckPressure(_fingers[_fingers.Count - 1]);
                        }
                    }
                        break;
                    case TouchPhase.Moved: {
                        var finger = _fingers.Find(x => x.TrackId == touch.fingerId);
                        if (tracking && finger != null) {
                            // A zero StartedMovingTime means not yet set, so only the first Moved
                            // frame records it.
                            finger.StartedMovingTime =
                                (finger.StartedMovingTime != 0) ? finger.StartedMovingTime : Time.time;

                            var delta = touch.position - finger.LastPosition;
                            finger.InputDelta = delta * dragMod;
                            finger.LastPosition = touch.position;
                            finger.Pressure = touch.pressure;
                            finger.Phase = touch.phase;
                            finger.DeltaTime = touch.deltaTime;
                            CheckPressure(finger);
                        }
                    }
                        break;
                    case TouchPhase.Stationary: {
                        var finger = _fingers.Find(x => x.TrackId == touch.fingerId);
                        if (tracking && finger != null) {
                            var delta = touch.position - finger.LastPosition;
                            // Stationary still refreshes InputDelta, so a held finger reports a
                            // small or zero delta instead of repeating its last movement.
                            finger.InputDelta = delta * dragMod;
                            finger.LastPosition = touch.position;
                            finger.Pressure = touch.pressure;
                            finger.Phase = touch.phase;
                            finger.DeltaTime = touch.deltaTime;
                            CheckPressure(finger);
                        }
                    }
                        break;
                    case TouchPhase.Canceled:
                    case TouchPhase.Ended: {
                        var finger = _fingers.Find(x => x.TrackId == touch.fingerId);
                        if (finger != null) {
                            // Tracking turns off only when the last finger lifts. The count is
                            // read before removal, so 1 here means this finger is the final one.
                            if (_fingers.Count == 1) {
                                tracking = false;
                            }

                            CheckTap(finger);
                            _fingers.Remove(finger);
                        }
                    }
                        break;
                    default:
                        break;
                }
            }
        }

        void ProcessMouse() {
            if (Input.GetMouseButton(0)) {
                var position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                var isClickOnUi = UIClick(position);

                // we should be firstClick only until we don't click the UI
                if (FirstClick && !isClickOnUi) {
                    // Mouse input always uses a single Finger with TrackId 0, which the release
                    // branch looks up.
                    FirstClick = false;
                    tracking = true;
                    _fingers.Add(new Finger {
                        LastPosition = Input.mousePosition,
                        StartPosition = Input.mousePosition,
                        StartTime = Time.time,
                        TrackId = 0,
                    });
                } else if (!FirstClick) // if we dragging
                {
                    // _fingers[0] exists here because FirstClick becomes false only in the branch
                    // that adds it. The delta is measured from the previous frame, so InputDelta
                    // is zero on frames without movement.
                    var delta = (Vector2)Input.mousePosition - _fingers[0].LastPosition;
                    _fingers[0].InputDelta = delta * dragMod;
                    _fingers[0].LastPosition = Input.mousePosition;
                    _fingers[0].StartedMovingTime = (_fingers[0].StartedMovingTime != 0)
                        ? _fingers[0].StartedMovingTime
                        : Time.time;
                }
            } else {
                // These resets run on every frame the button is up. CheckTap runs only if a drag
                // had started, and the list is emptied either way.
                FirstClick = true;
                tracking = false;
                var finger = _fingers.Find(x => x.TrackId == 0);
                if (finger != null) {
                    CheckTap(finger);
                }

                _fingers.Clear();
            }
        }

        void CheckTap(Finger finger) {
            // A tap needs movement under tapTolerance, a duration under 0.2 seconds and no
            // UI-layer hit at the release point, tagged or not. With the default 0.1 tolerance, a
            // release one pixel from the start is not a tap.
            if (Vector2.Distance(finger.LastPosition, finger.StartPosition) < tapTolerance &&
                Time.time - finger.StartTime < 0.2f &&
                !UIClick(finger.LastPosition, false) &&
                TapHappened != null) {
                TapHappened(finger.LastPosition);
            }
        }

        void CheckPressure(Finger finger) {
            // Fires only when pressure strictly exceeds the threshold and the point is not over
            // UI. Because it is called from Began, Moved and Stationary, it can fire on every
            // frame of a hard press.
            if (finger.Pressure <= minimumPressureToFire || UIClick(finger.LastPosition, false) ||
                PressureHappened == null) return;

            PressureHappened();
        }

        /// <summary>
        /// Per-touch record. Pressure, Phase and DeltaTime are filled only on the touch path.
        /// </summary>
        public class Finger {
            public Vector2 LastPosition;
            public Vector2 InputDelta;
            public int TrackId;
            public float StartTime;
            public float StartedMovingTime;
            public Vector2 StartPosition;
            public float Pressure;
            public TouchPhase Phase;
            public float DeltaTime;
        }
    }
}
