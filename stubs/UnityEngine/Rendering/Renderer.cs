// Stand-in for UnityEngine.Renderer, MeshRenderer, Material and Skybox (Unity 2018/2019): nothing is drawn; they hold their state.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Material : Object
    {
    }

    public class Skybox : Behaviour
    {
        public Material material { get; set; }
    }
}
