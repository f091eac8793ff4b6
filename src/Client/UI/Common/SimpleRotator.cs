/*
 * Turns the local rotation about _axis at _rotationSpeed degrees per second between Start and
 * Stop. Stop puts back the rotation saved when turning began.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Common
{
    public class SimpleRotator : MonoBehaviour
    {
        [SerializeField] private Vector3 _axis;
        [SerializeField] private float _rotationSpeed;
        
        private bool _running;
        private Quaternion _orignalRotation;

        public void Start()
        {
            // Unity also calls Start as its first-frame message, so turning begins on its own. The
            // guard keeps a second call from saving a pose that is already rotated.
            if (_running)
                return;
            _running = true;
            _orignalRotation = transform.localRotation;
        }

        public void Stop()
        {
            if (!_running)
                return;
            _running = false;
            transform.localRotation = _orignalRotation;
        }

        private void Update()
        {
            if (!_running)
                return;
            transform.localRotation *= Quaternion.AngleAxis(_rotationSpeed * Time.deltaTime, _axis);
        }
    }
}
