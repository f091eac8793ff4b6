// Stand-in for UnityEngine.SceneManagement: scenes load and unload by name with no content (blank placeholders), completing on a later frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal int handle;

        public string name => SceneManager.NameOf(handle);
        public bool isLoaded => SceneManager.loaded.ContainsKey(handle);

        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return EngineLoop.gameObjects.Where(g => g.transform.m_Parent == null && !g.prefab && g.sceneHandle == h).ToArray();
        }

        public override bool Equals(object other) { return other is Scene s && s.handle == handle; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        internal const int dontDestroyOnLoadHandle = -1;
        // The first scene, the one the program starts in.
        internal static readonly Dictionary<int, string> loaded = new Dictionary<int, string> { { 1, "Boot" } };
        internal static int activeHandle = 1;
        static int nextHandle = 2;
        // Scenes loaded by name and not being unloaded, oldest first: their content isn't written (Placeholder.InScene).
        internal static readonly List<int> placeholders = new List<int>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;

        internal static string NameOf(int handle)
        {
            return handle == dontDestroyOnLoadHandle ? "DontDestroyOnLoad" : loaded.TryGetValue(handle, out string n) ? n : null;
        }

        public static Scene GetActiveScene() { return new Scene { handle = activeHandle }; }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            activeHandle = scene.handle;
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene { handle = loaded.FirstOrDefault(p => p.Value == name).Key };
        }

        // An empty scene made at run time, not loaded by name.
        public static Scene CreateScene(string sceneName)
        {
            var scene = new Scene { handle = nextHandle++ };
            loaded[scene.handle] = sceneName;
            return scene;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            // Any name loads here, as an empty scene; Unity returns null for a scene that is not
            // in the build.
            return op.Schedule(() => op.allowSceneActivation, () => Load(sceneName, mode));
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            Scene scene = GetSceneByName(sceneName);
            // Unity refuses to unload the last loaded scene, but here the only loaded scene can be
            // unloaded, which leaves activeHandle at 0.
            if (!scene.isLoaded) throw new ArgumentException("Scene to unload is invalid");
            placeholders.Remove(scene.handle);
            return new AsyncOperation().Schedule(() => true, () => Unload(scene));
        }

        // Single mode unloads every other scene first; DontDestroyOnLoad objects stay.
        static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (int h in loaded.Keys.ToList()) Unload(new Scene { handle = h });
            var scene = new Scene { handle = nextHandle++ };
            loaded[scene.handle] = sceneName;
            placeholders.Add(scene.handle);
            if (mode == LoadSceneMode.Single) activeHandle = scene.handle;
            sceneLoaded?.Invoke(scene, mode);
        }

        static void Unload(Scene scene)
        {
            foreach (GameObject go in scene.GetRootGameObjects()) EngineLoop.DestroyNow(go);
            loaded.Remove(scene.handle);
            placeholders.Remove(scene.handle);
            if (activeHandle == scene.handle) activeHandle = loaded.Keys.FirstOrDefault();
            sceneUnloaded?.Invoke(scene);
        }
    }
}
