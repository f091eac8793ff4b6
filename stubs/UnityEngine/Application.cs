// Stand-in for UnityEngine.Application, RuntimePlatform, SystemInfo and Screen: an Android phone, paths under the data folder.
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }

    public static class Application
    {
        static string Folder(string name)
        {
            string dir = Path.Combine(KartSettings.DataDir, name);
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string temporaryCachePath => Folder("cache");
        // Where the shipped bundles are: <asset folder>/AssetBundles (AssetBundle.LoadFromFile takes the bundle folder's name).
        public static string streamingAssetsPath => Path.Combine(KartSettings.AssetsDir, "AssetBundles");
        public static string version => "1.0";
        // A device, not the editor: the Android bindings talk to the AndroidJavaObject stand-in.
        public static bool isEditor => false;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static int targetFrameRate { get; set; } = -1;

        public static void Quit() { EngineLoop.QuitRequested = true; }
    }

    public static class SystemInfo
    {
        public static string deviceName => System.Environment.MachineName;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi { get; set; } = 160f;
        public static Rect safeArea => new Rect(0f, 0f, width, height);
    }
}
