/*
 * Drives an IControllable with a scripted input sequence for testing: full throttle every physics
 * step, no steering change before 3 s, steer right and jump from 3 to 9 s, straight until 15 s,
 * left until 30 s, then straight without jumping. Pressing R puts the kart back at the world
 * origin and restarts the script.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class TestInputHandler : MonoBehaviour, IInputHandler
    {
        private float time;

        public IControllable Controllable { private get; set; }

        public void SetActive(bool active)
        {
            enabled = active;
        }

        private void FixedUpdate()
        {
            if (Controllable == null)
            {
                return;
            }

            Controllable.SetAccelerating(1);

            if (time > 30)
            {
                Controllable.SetJumping(0);
                Controllable.SetSteering(0);
            }
            else if (time > 15)
            {
                Controllable.SetSteering(-1);
            }
            else if (time > 9)
            {
                Controllable.SetSteering(0);
            }
            else if (time > 3)
            {
                Controllable.SetSteering(1);
                Controllable.SetJumping(1);
            }

            // Time advances only in FixedUpdate, and only while a Controllable is assigned.
            time += Time.fixedDeltaTime;
        }

        private void Update()
        {
            if (Input.GetKeyUp(KeyCode.R))
            {
                MonoBehaviour monoBehaviour = Controllable as MonoBehaviour;

                if (!monoBehaviour)
                {
                    return;
                }

                // Needs a Rigidbody and at least one child on the controllable's object; the first
                // child is also reset to the origin with zero rotation.
                monoBehaviour.transform.position = Vector3.zero;
                monoBehaviour.GetComponent<Rigidbody>().velocity = Vector3.zero;
                monoBehaviour.transform.GetChild(0).position = Vector3.zero;
                monoBehaviour.transform.GetChild(0).eulerAngles = Vector3.zero;
                time = 0;

                Controllable.SetSteering(0);
                Controllable.SetJumping(0);
            }
        }
    }
}
