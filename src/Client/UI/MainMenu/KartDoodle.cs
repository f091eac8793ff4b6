/*
 * Lays out kart models on a circle around this object, turns them toward a reference camera, and
 * uses the object's Y rotation as the kart selector. Init parents and places the karts, then snaps
 * to the current kart. Each Update reads the Y angle and picks the kart whose slot it lies near.
 * It shows only that kart while easing it to full target size, and reports each new selection
 * through NotifySelectedKartCallback, using the object name as the id. Init must run before the
 * public snap methods, because they index kartGameObjects.
 */
using System;
using System.Collections.Generic;
using BRIBEVEL.Kart.Utils;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.MainMenu {
    public class KartDoodle : MonoBehaviour {

        [SerializeField]
        private Camera refCamera;

        [SerializeField]
        private ParticleSystem upgradeFx;

        /// <summary>
        /// Sentinel starting value. The first index computed from the angle is never negative, so
        /// it always differs from this value and triggers a notification.
        /// </summary>
        private const int invalidKartIndex = -1;

        private int selectedKartIndex = invalidKartIndex;
        /// <summary>
        /// Index of the kart actually shown. It starts at 0 and is updated together with
        /// selectedKartIndex.
        /// </summary>
        private int lastValidKartIndex;

        private readonly float speed = 10f;
        private readonly Vector3 targetScale = Vector3.one * 0.7f;

        private List<GameObject> kartGameObjects;

        [SerializeField]
        private GameObject kartPanel;

        /// <summary>
        /// Integer degrees per slot: 4 karts give 90, and 7 karts give 51 (360/7 truncated).
        /// KartCountMin keeps the divisor at least 1 for an empty list.
        /// </summary>
        private int DegreesPerKart => 360 / KartCountMin;
        private float DegreesPerKartF => DegreesPerKart;

        private float Radius => 4.25f;

        private int KartCountMin => Math.Max(1, kartGameObjects.Count);

        public event Action<string> NotifySelectedKartCallback;

        private void OnDestroy() {
            NotifySelectedKartCallback = null;
        }

        /// <summary>
        /// The object names in kartGos serve as ids, both for matching currentKartId and for
        /// notifications. If no name matches, the selector starts at index 0; if several names
        /// match, the last one wins.
        /// </summary>
        public void Init(Action<string> kartSelectAction, List<GameObject> kartGos, string currentKartId) {
            NotifySelectedKartCallback += kartSelectAction;
            kartGameObjects = kartGos;

            float radius = Radius;

            int count = kartGameObjects.Count;
            int currentKartIndex = 0;

            for (int i = 0; i < count; i++) {
                var kartGameObject = kartGameObjects[i];
                if (kartGameObject.name == currentKartId) {
                    currentKartIndex = i;
                }

                kartGameObject.transform.SetParent(transform);
                // Cos and Sin take radians, so slots are spaced 2π/count apart, starting from an
                // offset of 15.
                float angle = 15f + (i * Mathf.PI * 2f / kartGameObjects.Count);
                kartGameObject.transform.position =
                    new Vector3(transform.position.x + Mathf.Cos(angle) * radius,
                        transform.position.y + 0.25f, transform.position.z + Mathf.Sin(angle) * radius);
                kartGameObject.AddComponent<CameraFacingBillboard>().Setup(refCamera);
                // Karts start at half the target scale; UpdateKartScales later grows the selected
                // kart toward targetScale.
                kartGameObject.transform.localScale = targetScale / 2f;
            }

            InstantSnapToKart(currentKartIndex);
        }

        private void Update() {
            // There is nothing to select or scale until Init has supplied a non-empty list.
            if (kartGameObjects == null || kartGameObjects.Count <= 0) {
                return;
            }

            UpdateSelectedKart();
            UpdateKartScales();
        }

        private void InstantSnapToKart(int kartIndex) {
            // Sets the Y angle straight to the requested kart's slot, whatever the current rotation.
            transform.localEulerAngles = new Vector3(transform.localEulerAngles.x,
                kartIndex * DegreesPerKartF,
                transform.localEulerAngles.z);
        }

        /// <summary>
        /// Searches by object name. An unknown id leaves the rotation unchanged.
        /// </summary>
        public void InstantSnapToKart(string kartId) {
            bool found = false;
            int index = 0;
            for (index = 0; index < kartGameObjects.Count; index++) {
                if (kartGameObjects[index].name == kartId) {
                    found = true;
                    break;
                }
            }

            if (found) {
                InstantSnapToKart(index);
            }
        }

        public void InstantSnapToKartLeft() {
            InstantSnapToKart((selectedKartIndex - 1) % kartGameObjects.Count);
        }

        /// <summary>
        /// Steps one slot past the last selection and wraps with the modulo: with 3 karts, index 2
        /// goes to 0.
        /// </summary>
        public void InstantSnapToKartRight() {
            InstantSnapToKart((selectedKartIndex + 1) % kartGameObjects.Count);
        }

        private void UpdateSelectedKart() {
            // Converts the Y angle into a fractional slot position. With 90 degrees per kart, 100
            // degrees gives 1.11; its fraction 0.11 is inside the 0.15 threshold, so a slot is
            // selected. 135 degrees gives 1.5, which hides the panel and keeps the previous
            // selection.
            float divOp = transform.localEulerAngles.y / DegreesPerKart;
            var remainder = divOp - Math.Truncate(divOp);
            float threshold = 0.15f;
            if (remainder > threshold && remainder < 1f - threshold) {
                if (kartPanel != null) {
                    kartPanel.gameObject.SetActive(false);
                }
            } else {
                if (kartPanel != null) {
                    kartPanel.gameObject.SetActive(true);
                }

                // Rounds to the nearest slot, and the modulo folds a full turn back to slot 0. For
                // example, 355 degrees with 4 karts gives 3.94, which rounds to 4 and becomes 0.
                int newIndex = Mathf.RoundToInt(divOp) % kartGameObjects.Count;
                SetSelectedKartIndex(newIndex);
            }
        }

        private void UpdateKartScales() {
            int n = kartGameObjects.Count;
            for (int i = 0; i < n; i++) {
                // Only the last selected kart stays active. The others are hidden but still eased
                // back toward half scale.
                kartGameObjects[i].SetActive(i == lastValidKartIndex);

                if (i != lastValidKartIndex) {
                    var lerpZoom = Vector3.Slerp(kartGameObjects[i].transform.localScale, targetScale / 2f,
                        speed * Time.deltaTime);
                    kartGameObjects[i].transform.localScale = lerpZoom;
                }
            }

            var lerpZoomSelected = Vector3.Slerp(kartGameObjects[lastValidKartIndex].transform.localScale,
                targetScale, speed * Time.deltaTime);
            kartGameObjects[lastValidKartIndex].transform.localScale = lerpZoomSelected;
        }

        private void SetSelectedKartIndex(int newIndex) {
            // The callback fires only when the index actually changes, so resting on one slot does
            // not repeat notifications.
            bool hasIndexChanged = selectedKartIndex != newIndex;
            selectedKartIndex = newIndex;
            lastValidKartIndex = newIndex;
            if (hasIndexChanged) {
                string newKartId = kartGameObjects[newIndex].name;
                NotifySelectedKartCallback?.Invoke(newKartId);
            }
        }

        public void PlayUpgradeEffect() {
            // The effect's object is activated before Play. Nothing here deactivates it again, so
            // later calls simply replay it.
            upgradeFx.gameObject.SetActive(true);
            upgradeFx.Play();
        }
    }
}
