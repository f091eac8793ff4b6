// The engine's part of the start: loads the boot scene (its object with AppDelegate and AssetsConfig,
// built from scene data) and runs the player loop until KART_RUN_SECONDS have passed or Ctrl-C.
// Enter stands for a tap on the open popup's button (its Button's wiring is in the prefab, not shipped).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using BRIBEVEL.Kart.App;
using BRIBEVEL.Kart.Client.UI.GenericPopup;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static class Program
{
    const float FrameSeconds = 1f / 30f;

    public static void Main()
    {
        var stop = false;
        Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop = true; };
        var seconds = Environment.GetEnvironmentVariable("KART_RUN_SECONDS");
        var runFor = string.IsNullOrEmpty(seconds) ? TimeSpan.MaxValue : TimeSpan.FromSeconds(double.Parse(seconds));

        var taps = 0;
        new Thread(() => { while (Console.ReadLine() != null) Interlocked.Increment(ref taps); }) { IsBackground = true }.Start();

        EngineLoop.Boot();
        BuildBootScene();
        var clock = Stopwatch.StartNew();
        for (var frame = 1; !stop && clock.Elapsed < runFor; frame++)
        {
            if (Interlocked.Exchange(ref taps, 0) > 0)
                Object.FindObjectOfType<GenericPopupView>()?.OnSingleButtonClick();
            EngineLoop.Step(FrameSeconds);
            var wait = TimeSpan.FromSeconds(frame * FrameSeconds) - clock.Elapsed;
            if (wait > TimeSpan.Zero) Thread.Sleep(wait);
        }
        Application.Quit();
    }

    /// <summary>
    /// Loads the boot scene "GameScene", whose content builds the AppDelegate object.
    /// </summary>
    public static AppDelegate BuildBootScene()
    {
        SceneManager.sceneLoaded -= BuildSceneContent;
        SceneManager.sceneLoaded += BuildSceneContent;
        SceneManager.LoadScene("GameScene");
        EngineLoop.Step(0f);
        return Object.FindObjectOfType<AppDelegate>();
    }

    /// <summary>
    /// Builds a loaded scene's objects from assets/Scenes/&lt;scene&gt;.json:
    /// {"objects": [{"name", "tag", "components": {"&lt;class&gt;": {fields}}}]}. Each object is a blank
    /// placeholder, so a component's references not given are blank children; fields are read with
    /// JsonUtility's rules, and a string for a GameObject field names a blank prefab. Components are
    /// added and their fields set while the object is inactive; then it is activated.
    /// </summary>
    static void BuildSceneContent(Scene scene, LoadSceneMode mode)
    {
        var file = Path.Combine(Path.GetDirectoryName(Application.streamingAssetsPath), "Scenes", scene.name + ".json");
        if (!File.Exists(file)) return;
        var active = SceneManager.GetActiveScene();
        SceneManager.SetActiveScene(scene);
        using (var data = JsonDocument.Parse(File.ReadAllText(file)))
        {
            foreach (var entry in data.RootElement.GetProperty("objects").EnumerateArray())
            {
                var prefab = Placeholder.Create(entry.GetProperty("name").GetString());
                prefab.SetActive(false);
                var go = Object.Instantiate(prefab);
                go.name = prefab.name;
                if (entry.TryGetProperty("tag", out var tag)) go.tag = tag.GetString();
                foreach (var components in entry.GetProperty("components").EnumerateObject())
                {
                    var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(components.Name)).First(t => t != null);
                    var component = go.GetComponent(type);
                    JsonUtility.FromJsonOverwrite(components.Value.GetRawText(), component);
                    foreach (var field in components.Value.EnumerateObject().Where(f => f.Value.ValueKind == JsonValueKind.String))
                    {
                        var info = type.GetField(field.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                        if (info.FieldType == typeof(GameObject)) info.SetValue(component, Placeholder.Create(field.Value.GetString()));
                    }
                }
                go.SetActive(true);
            }
        }
        SceneManager.SetActiveScene(active);
    }
}
