using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine is one process-wide state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a fresh engine and an empty save file, with the example's scenes registered;
/// it fails if a script threw inside an engine callback.</summary>
public abstract class GameTest : IDisposable
{
    readonly string save = Path.GetTempFileName();

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", save);
        Host.Reset();
        RCC_Settings.instance = new RCC_Settings();
        UnityEngine.Random.InitState(7);
        Scenes.Register();
    }

    /// <summary>Loads the game scene and runs its first frame (Start).</summary>
    protected static void StartGame()
    {
        Host.Load(Scenes.Game);
        Host.Frame();
    }

    /// <summary>Quits (the game saves) and starts the game scene again from that save.</summary>
    protected static void Restart()
    {
        Host.Quit();
        Assert.Empty(Host.Errors);
        Host.Reset();
        Scenes.Register();
        StartGame();
    }

    protected static GameObject Obj(string path) => GameObject.Find(path);
    protected static T Get<T>(string path) => GameObject.Find(path).GetComponent<T>();
    protected static string TextOf(string path) => Get<Text>(path).text;
    protected static void Tap(string path) => Get<Button>(path).onClick.Invoke();
    protected static bool On(string path) => Obj(path).activeSelf;
    protected static Init Init => Camera.main.GetComponent<Init>();
    protected static RCC_CarControllerV3 Truck => UnityEngine.Object.FindObjectOfType<RCC_CarControllerV3>();
    protected static DashboardButtons Dashboard => Get<DashboardButtons>("UI/DashBoard");

    public void Dispose()
    {
        File.Delete(save);
        Assert.Empty(Host.Errors);
    }
}
