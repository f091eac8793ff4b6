// Stand-in for UnityEngine.QualitySettings, LightmapSettings, LightmapsMode, LightProbeGroup and Gizmos (Unity 2018/2019): nothing is drawn; settings are held.
namespace UnityEngine
{
    public sealed class QualitySettings
    {
        public static float shadowDistance { get; set; } = 150f;

        // Nothing is drawn, so the level changes nothing here.
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { }
    }

    public sealed class LightmapSettings
    {
        public static LightmapsMode lightmapsMode { get; set; } = LightmapsMode.CombinedDirectional;
    }

    public enum LightmapsMode
    {
        NonDirectional = 0,
        CombinedDirectional = 1
    }

    public sealed class LightProbeGroup : Behaviour
    {
    }

    public sealed class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}
