// Stand-in for UnityEngine.Camera (Unity 2018/2019): nothing is drawn; it holds its field of view, and main is the enabled camera tagged MainCamera; with none, a blank one in a placeholder scene.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        public static Camera main
        {
            get
            {
                foreach (var camera in FindObjectsOfType<Camera>())
                {
                    if (camera.isActiveAndEnabled && camera.CompareTag("MainCamera")) return camera;
                }
                return (Camera)Placeholder.InScene(typeof(Camera), "MainCamera");
            }
        }
    }
}
