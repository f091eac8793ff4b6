// The engine's part of the start: builds the boot scene (its object with AppDelegate and AssetsConfig)
// and runs the player loop until the game quits, KART_RUN_SECONDS have passed or Ctrl-C.
// Enter stands for a tap on the open popup's button (its Button's wiring is in the prefab, not shipped).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using BRIBEVEL.Kart.App;
using BRIBEVEL.Kart.Client.Metagame;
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
        for (var frame = 1; !stop && !EngineLoop.QuitRequested && clock.Elapsed < runFor; frame++)
        {
            if (Interlocked.Exchange(ref taps, 0) > 0)
                ((GenericPopupView)Object.FindObjectOfType(typeof(GenericPopupView)))?.OnSingleButtonClick();
            EngineLoop.Step(FrameSeconds);
            var wait = TimeSpan.FromSeconds(frame * FrameSeconds) - clock.Elapsed;
            if (wait > TimeSpan.Zero) Thread.Sleep(wait);
        }
        EngineLoop.Quit();
    }

    /// <summary>
    /// Builds the boot scene "GameScene" as its file would: the object carrying AppDelegate and AssetsConfig, its
    /// components set while it is inactive (AssetsConfig's engine data from assets/BootScene/AssetsConfig.json,
    /// AppDelegate's prefabs blank placeholders), then activated.
    /// </summary>
    public static AppDelegate BuildBootScene()
    {
        SceneManager.SetActiveScene(SceneManager.CreateScene("GameScene"));
        var go = new GameObject("AppDelegate");
        go.SetActive(false);
        var configPath = Path.Combine(Path.GetDirectoryName(Application.streamingAssetsPath), "BootScene", "AssetsConfig.json");
        JsonUtility.FromJsonOverwrite(File.ReadAllText(configPath), go.AddComponent<AssetsConfig>());
        var appDelegate = go.AddComponent<AppDelegate>();
        foreach (var field in typeof(AppDelegate).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.IsDefined(typeof(SerializeField))))
            field.SetValue(appDelegate, Placeholder.Create(field.Name));
        go.SetActive(true);
        return appDelegate;
    }
}
