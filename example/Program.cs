// The start: the host's part of a Unity player. It registers the scenes, shows the Welcome screen,
// taps Play, starts the engine, drives the player loop for a few seconds, prints what the screen
// shows and quits, which saves the game (the next run continues from that save).
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        Screen.SetResolution(1920, 1080, true);
        Scenes.Register();

        Host.Load(Scenes.Welcome);
        Host.Run(0.5f);
        Console.WriteLine("== Welcome ==");
        Console.WriteLine("Player: " + Texts("UI/Header/Profile/Name") + "   Level: " + Texts("UI/Header/Profile/LvlVal"));

        // Tap Play: the scene changes at the end of the frame.
        Tap("UI/Play");
        Host.Frame();
        Host.Run(1f);

        // Tap the start-engine button of the intro, then drive the loop.
        Tap("UI/StartEngine");
        Host.Run(8f);

        Console.WriteLine("== Game ==");
        foreach (var text in GameObject.Find("UI").GetComponentsInChildren<Text>(false))
            Console.WriteLine(Path(text.transform) + ": \"" + text.text.Replace("\r", "").Replace("\n", " | ") + "\"");

        Host.Quit();
        if (Host.Errors.Count > 0)
        {
            Console.WriteLine(Host.Errors.Count + " script error(s), see above");
            Environment.ExitCode = 1;
        }
    }

    static string Texts(string path) => GameObject.Find(path).GetComponent<Text>().text;

    static void Tap(string path)
    {
        var go = GameObject.Find("UI").transform.Find(path.Substring(3));
        if (go == null || !go.gameObject.activeInHierarchy)
            throw new InvalidOperationException(path + " is not on screen");
        go.GetComponent<Button>().onClick.Invoke();
    }

    static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
}
