/*
 * Garage camera where this object acts as a pivot rotated about its up axis while Camera.main
 * moves between viewpoint objects. InitCamera must run first; StopCamera clears the camera, which
 * halts both updates. A one-finger drag queues rotation that decays over frames, and a two-finger
 * pinch changes field of view. After more than 5 s idle, the pivot turns on its own. Viewpoints
 * are kept on a stack, so returning to an earlier one drops the later ones.
 */
using System;
using System.Collections.Generic;
using BRIBEVEL.Kart.Client.UI.Common;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Metagame
{
    public class GarageCamera : MonoBehaviour
    {
        [SerializeField] private float rotationSpeed;
        [SerializeField] private float cameraAngle;
        [SerializeField] private float cameraHeight;
        [SerializeField] private float distanceFromTarget;
        [SerializeField] private List<Material> skyboxList;
        [SerializeField] private Skybox portalSkybox;
        [SerializeField] private AnimationCurve animationCurve;
        [SerializeField] private GameObject standardCameraViewPoint;
        [SerializeField] private GameObject upgradeCameraViewPoint;
        [SerializeField] private GameObject cupCameraViewPoint;
        [SerializeField] private GameObject gachaCameraViewPoint;
        [SerializeField] private float transitionTime = 1f;
        [SerializeField] private float fovMin;
        [SerializeField] private float fovMax;
        [SerializeField] private float deltaTimeToTransition;


        /// <summary>
        /// Seconds without drag rotation. It starts at 3, so auto-rotation begins after about 2
        /// idle seconds.
        /// </summary>
        private float idleTimer = 3f;
        private TouchDrag touchDrag;
        /// <summary>
        /// Degrees of drag rotation still to be applied.
        /// </summary>
        private float camRotationX;
        private float fov;
        private float fovDelta;
        private Camera cam;
        private int currentSkybox;
        private float initialAngle;
        private bool triggerPortal;
        private bool lockCamera;
        private bool onTranslation;
        private Stack<GameObject> cameraPositionStack;


        public void InitCamera(TouchDrag touch)
        {
            cam = Camera.main;
            touchDrag = touch;
            cameraPositionStack = new Stack<GameObject>();
            RandomizeSkybox();
            fov = cam.fieldOfView;
            fovDelta = fovMax - fovMin;
            initialAngle = -45;
            transform.Rotate(transform.up, initialAngle);
            ChangeFocusTo(standardCameraViewPoint);
        }

        public void StopCamera()
        {
            cam = null;
            touchDrag = null;
            StopAllCoroutines();
        }

        /// <summary>
        /// Auto-rotation is suppressed during viewpoint transitions. While active, it also resets
        /// the camera to a fixed local offset and pitch behind the pivot.
        /// </summary>
        private void Update()
        {
            if (!cam)
                return;

            if (!lockCamera && idleTimer > 5 && !onTranslation)
            {
                transform.Rotate(transform.up, Time.deltaTime * rotationSpeed);
                cam.transform.localPosition = new Vector3(0, cameraHeight, -distanceFromTarget);
                cam.transform.localRotation = Quaternion.Euler(cameraAngle, 0, 0);
            }
        }

        private void RandomizeSkybox()
        {
            // The integer Random.Range excludes its maximum, so the index stays within the list.
            currentSkybox = UnityEngine.Random.Range(0, skyboxList.Count);
            portalSkybox.material = skyboxList[currentSkybox];
        }

        public void SetRotationEnabled(bool rotationEnabled)
        {
            lockCamera = !rotationEnabled;
        }

        public void ChangeFocusToUpgrade()
        {
            ChangeFocusTo(upgradeCameraViewPoint);
        }

        public void ChangeFocusToStandard()
        {
            ChangeFocusTo(standardCameraViewPoint);
        }

        public void ChangeFocusToCup()
        {
            ChangeFocusTo(cupCameraViewPoint);
        }

        public void ChangeFocusToGacha()
        {
            ChangeFocusTo(gachaCameraViewPoint);
        }

        /// <summary>
        /// Focusing the top viewpoint does nothing. A viewpoint already in the stack pops back to
        /// it; for example, [standard, upgrade] focusing standard removes upgrade. A new one is
        /// pushed. StopAllCoroutines also cancels a running ResetFovCor.
        /// </summary>
        private void ChangeFocusTo(GameObject pov)
        {
            if (cameraPositionStack.Count > 0 && cameraPositionStack.Peek() == pov)
                return;

            StopAllCoroutines();

            if (cameraPositionStack.Contains(pov))
            {
                while (cameraPositionStack.Peek() != pov)
                {
                    cameraPositionStack.Pop();
                }
            }
            else
            {
                cameraPositionStack.Push(pov);
            }
            
            Transform t = cameraPositionStack.Peek().transform;
            Pose pose = new Pose(t.position,t.rotation);
            onTranslation = true;
            StartCoroutine(MoveCameraToPositionAndRotation(cam.transform, pose, () => {onTranslation = false;}));
        }
        
        /// <summary>
        /// Writes to cam.transform; from supplies only the starting pose and a null check. The
        /// curve is sampled at normalized time from 0 to 1.
        /// </summary>
        private IEnumerator<object> MoveCameraToPositionAndRotation(Transform from, Pose pose, Action finishCallback = null)
        {
            var positionFrom = from.position;
            var rotationFrom = from.rotation;

            var positionTo = pose.position;
            var rotationTo = pose.rotation;

            var initTime = Time.time;
            var finishTime = Time.time + transitionTime;

            while (Time.time < finishTime)
            {
                if (from != null && Camera.main != null)
                {
                    float timeEvaluation = animationCurve.Evaluate((Time.time - initTime) / transitionTime);
                    
                    cam.transform.position = Vector3.Lerp(positionFrom, positionTo, timeEvaluation);
                    cam.transform.rotation = Quaternion.Lerp(rotationFrom, rotationTo, timeEvaluation);
                }

                yield return null;
            }

            finishCallback?.Invoke();
        }


        protected void LateUpdate()
        {
            // Locking the camera also stops drag, pinch and idle counting.
            if (cam == null || touchDrag == null || lockCamera)
                return;


            if (touchDrag.IsDragging)
            {
            
                if (touchDrag.Fingers.Count > 1)
                {
                    Vector2 lastDelta = touchDrag.Fingers[0].LastPosition - touchDrag.Fingers[1].LastPosition;
                    float initDistance = lastDelta.magnitude;
                    Vector2 currentDelta = (touchDrag.Fingers[0].LastPosition + touchDrag.Fingers[0].InputDelta)
                                           - (touchDrag.Fingers[1].LastPosition + touchDrag.Fingers[1].InputDelta);
                    float currentDistance = currentDelta.magnitude;
                    float distanceDelta = initDistance - currentDistance;
                    // Pinching in makes distanceDelta positive and widens the view. For example,
                    // with fovMin 30, fovMax 60 and fov 50, the multiplier is |30 - 50| / 60 =
                    // 0.333, so a 30-pixel pinch adds 10.
                    float transitionMultiplier = Mathf.Abs(fovDelta - fov) / (fovDelta * 2);

                    fov += distanceDelta * transitionMultiplier;
                    fov = Mathf.Clamp(fov, fovMin, fovMax);
                    cam.fieldOfView = fov;
                
                } else if (touchDrag.Fingers.Count == 1)
                {
                    Vector2 delta = touchDrag.Fingers[0].InputDelta;
                    // The horizontal delta is doubled, then clamped to ±30 per frame; a 20-pixel
                    // drag gives 30.
                    camRotationX += Mathf.Clamp(delta.x * 2, -30, 30);

                    idleTimer = 0f;
                }
            
            }

            if (camRotationX < -0.01f || camRotationX > 0.01f)
            {
                // Applies rotationSpeed × deltaTime of the queued amount and subtracts it, so the
                // rest decays each frame; rotationSpeed 5 at 0.02 s uses 10%.
                float camDelta = camRotationX * Time.deltaTime * rotationSpeed;
                transform.Rotate(transform.up, camDelta);
                camRotationX -= camDelta;
            }
            else
            {
                camRotationX = 0f;
                idleTimer += Time.deltaTime;
            }
     
        }
        
        public void ResetFov()
        {
            // Skipped when there is no active camera.
            if (!cam || !cam.isActiveAndEnabled)
                return;
            
            StartCoroutine(ResetFovCor());
        }

        private IEnumerator<object> ResetFovCor()
        {
            float deltaT = deltaTimeToTransition;
            float timer = 0f;

            // The curve spans 0 to deltaT in time, matching the timer. The loop ends by setting
            // exactly fovMax.
            AnimationCurve curve = AnimationCurve.EaseInOut(0, 0, deltaT, 1);
            while (timer < deltaT)
            {
                timer += Time.deltaTime;
                fov = Mathf.Lerp(fov, fovMax, curve.Evaluate(timer));
                cam.fieldOfView = fov;
                yield return null;
            }

            fov = fovMax;
            cam.fieldOfView = fov;
        }
    }
}
