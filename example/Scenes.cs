// The project's scenes and Resources assets, built in code as the Unity editor would hold them:
// the objects and components the scripts reach, their start states, tags, layers, Inspector fields
// and button listeners. All art is blank (no meshes, empty sprites and textures).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public static partial class Scenes
{
    public const string Welcome = "Welcome";
    public const string Game = "Game";

    /// <summary>Registers the layer table, both scenes and every Resources asset with the engine.</summary>
    public static void Register()
    {
        // The project's layer settings: 8 is what traffic cars crash on, 10 holds the ground
        // splats (CheckSplat) and 12 the traffic cars' player sensors.
        string[] layers = { "Obstacle", "Road", "Ground", "PlayerBlock", "PlayerSensor", "World", "Props", "Buildings", "Tree", "FarPlane", "Upgrade" };
        for (int i = 0; i < layers.Length; i++)
            Host.SetLayer(8 + i, layers[i]);
        Host.AddScene(Welcome, BuildWelcome);
        Host.AddScene(Game, BuildGame);
        RegisterAssets();
    }

    // ---- game data (placeholders: the plainest values that work, not the shipped ones) ----

    /// <summary>Placeholder map: city centres on the ground plane (metres), a few km apart, in Custom.Cities order.</summary>
    static readonly Vector3[] CityPos =
    {
        new Vector3(1000, 0, 3500), new Vector3(-3000, 0, 4000), new Vector3(0, 0, 1500),
        new Vector3(-4000, 0, 0), new Vector3(2500, 0, 0), new Vector3(-1000, 0, -3000),
        new Vector3(-4000, 0, -6000), new Vector3(0, 0, -6000), new Vector3(4000, 0, -2500),
    };

    /// <summary>Placeholder jobs: the destinations offered in each city (Custom.Cities order).</summary>
    static readonly string[] JobsTo =
    {
        "Leipzig Bremen Prague", "Berlin Frankfurt", "Berlin Munich Prague", "Bremen Munich Leipzig",
        "Berlin Vienna Leipzig", "Frankfurt Milan Vienna", "Munich Venice", "Milan Vienna", "Prague Venice Munich",
    };

    public static IEnumerable<Custom.Cities> Cities => System.Enum.GetValues(typeof(Custom.Cities)).Cast<Custom.Cities>();

    public static Vector3 Pos(Custom.Cities c) => CityPos[(int)c];

    public static IEnumerable<Custom.Cities> Destinations(Custom.Cities c) =>
        JobsTo[(int)c].Split(' ').Select(s => (Custom.Cities)System.Enum.Parse(typeof(Custom.Cities), s));

    /// <summary>Placeholder job length: the straight distance in metres / 10 (a 3 km drive is a 300 km job).</summary>
    public static int Km(Custom.Cities a, Custom.Cities b) => (int)System.Math.Round(Vector3.Distance(Pos(a), Pos(b)) / 10f);

    /// <summary>Placeholder garage: name, price, HP, level.</summary>
    public static TruckList.Truck[] TruckData() =>
        new[] { "Renault", "Daf", "Iveco", "Volvo", "Ford", "Mercedes", "Scania" }
            .Select((n, i) => new TruckList.Truck { Name = n, Price = 50000 + 25000 * i, Hp = 400 + 50 * i, Level = 1 + 2 * i, Image = new Sprite() }).ToArray();

    /// <summary>Placeholder trailers, sorted by level (CurtainSide level 1, then one level each).</summary>
    public static TruckList.Truck[] TrailerData() =>
        new[] { "CurtainSide", "Container", "FoodTank", "CementTank", "Refrigerated", "Woods", "FlatBed", "CarTransporter", "OpenTop", "Gooseneck", "Tipper", "Overweight" }
            .Select((n, i) => new TruckList.Truck { Name = n, Price = 10000 + 5000 * i, Hp = 0, Level = 1 + i, Image = new Sprite() }).ToArray();

    // ---- builder helpers ----

    static readonly Dictionary<string, Transform> roots = new Dictionary<string, Transform>();

    /// <summary>Starts a scene root (a UI root gets a RectTransform, and so does everything below it).</summary>
    static Transform Root(string name, bool ui = false)
    {
        var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        roots[name] = go.transform;
        return go.transform;
    }

    /// <summary>Creates (or reuses) each element of a slash path under root and adds the components to the last one.</summary>
    static GameObject Obj(Transform root, string path, params System.Type[] components)
    {
        Transform t = root;
        foreach (string part in path.Split('/'))
        {
            Transform next = t != null ? t.Find(part) : roots.TryGetValue(part, out var r) ? r : null;
            if (next == null)
            {
                var go = t is RectTransform ? new GameObject(part, typeof(RectTransform)) : new GameObject(part);
                if (t != null)
                    go.transform.SetParent(t, false);
                next = go.transform;
            }
            t = next;
        }
        foreach (var c in components)
            if (!t.gameObject.GetComponents<Component>().Any(c.IsInstanceOfType))
                t.gameObject.AddComponent(c);
        return t.gameObject;
    }

    static T Add<T>(Transform root, string path) where T : Component
    {
        var go = Obj(root, path);
        var c = go.GetComponent<T>();
        return c != null ? c : go.AddComponent<T>();
    }

    static Text Txt(Transform root, string path, string text = "")
    {
        var t = Add<Text>(root, path);
        t.text = text;
        return t;
    }

    static Image Img(Transform root, string path) => Add<Image>(root, path);

    /// <summary>A button (with its Image) whose onClick calls the listener, as set in the Inspector.</summary>
    static Button Btn(Transform root, string path, UnityAction onClick = null)
    {
        Img(root, path);
        var b = Add<Button>(root, path);
        if (onClick != null)
            b.onClick.AddListener(onClick);
        return b;
    }

    static GameObject Off(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    static GameObject Off(Component c) => Off(c.gameObject);

    static GameObject At(GameObject go, Vector3 localPos)
    {
        go.transform.localPosition = localPos;
        return go;
    }

    static Material Mat() => new Material(Shader.Find("Standard"));

    static GameObject Mesh(Transform root, string path, Material m)
    {
        var go = Obj(root, path);
        go.AddComponent<MeshRenderer>().sharedMaterial = m;
        return go;
    }

    static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger)
    {
        var b = go.AddComponent<BoxCollider>();
        b.center = center;
        b.size = size;
        b.isTrigger = trigger;
        return b;
    }
}
