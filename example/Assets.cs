// The Resources folder: truck and trailer prefabs, colour textures, upgrade items, the tutorial,
// the parking marker, the route pieces ("Navigation"), the post-processing profile and the cubemap.
// Each is built with Host.Asset, so none of it is in a scene until it is instantiated.
using System.Linq;
using UnityEngine;
using UnityEngine.PostProcessing;
using FluffyUnderware.Curvy;

public static partial class Scenes
{
    static void RegisterAssets()
    {
        foreach (var t in TruckData())
            Host.AddAsset("Truck/" + t.Name, TruckPrefab(t.Name));
        foreach (var t in TrailerData())
            Host.AddAsset("Trailer/" + t.Name, TrailerPrefab(t.Name));
        foreach (var c in new[] { "Black", "Blue", "Green", "Orange", "Red", "Yellow" })
            Host.AddAsset("Truck/Colors/" + c, new Texture { name = c });
        foreach (var (slot, count) in new[] { ("Top", 2), ("Middle", 3), ("Bottom", 3) })
            for (int i = 1; i <= count; i++)
            {
                int item = i;
                Host.AddAsset("Truck/Upgrade/" + slot + "/" + i, Host.Asset(() =>
                {
                    var go = new GameObject(item.ToString());
                    go.AddComponent<MeshRenderer>().sharedMaterial = Mat();
                    if (slot == "Top" && item == 1)
                        Off(Obj(go.transform, "Light", typeof(Light))); // a roof light bar, lit with the headlights
                    return go;
                }));
            }
        Host.AddAsset("Tutorial", Host.Asset(() =>
        {
            var go = new GameObject("Tutorial", typeof(RectTransform));
            Txt(go.transform, "Start/Page1/Shadow/Welcome");
            return go;
        }));
        Host.AddAsset("ParkSpot", Host.Asset(() =>
        {
            var go = new GameObject("ParkSpot");
            Box(go, new Vector3(0, 2, 0), new Vector3(4, 4, 16), true);
            go.AddComponent<ParkSpot>();
            return go;
        }));
        Host.AddAsset("Navigation", Host.Asset(NavigationPrefab));
        Host.AddAsset("PostProfile", new PostProcessingProfile());
        Host.AddAsset("Cubemap", new Cubemap());
    }

    /// <summary>The wipers' placeholder animation: a 1 s sweep with the WiperAnim events at its start and end.</summary>
    static readonly RuntimeAnimatorController WiperSweep = new RuntimeAnimatorController
    {
        animationClips = new[] { new AnimationClip { length = 1, events = new[] {
            new AnimationEvent { functionName = "StartFrame", time = 0 }, new AnimationEvent { functionName = "EndFrame", time = 1 } } } }
    };

    /// <summary>The player truck: RCC car with cab (Head), body, lights, wipers, upgrade slots and hitch.</summary>
    static GameObject TruckPrefab(string name) => Host.Asset(() =>
    {
        var go = new GameObject(name) { tag = "Player" };
        var t = go.transform;
        var rb = go.AddComponent<Rigidbody>();
        rb.mass = 8000;
        go.AddComponent<RCC_CarControllerV3>();
        go.AddComponent<TruckDamage>();
        Obj(t, "Chassis", typeof(RCC_Chassis));
        var body = Mesh(t, "Chassis/Body", Mat());
        body.tag = "Player";
        Box(body, new Vector3(0, 1.6f, 0), new Vector3(2.5f, 3.2f, 6.5f), false);
        // The cab rests as RescueTruck puts it back: these models are turned -90 on X.
        var head = At(Mesh(t, "Chassis/Head", Mat()), new Vector3(0, 1.85f, 1.7f));
        if (name != "Volvo" && name != "Mercedes")
            head.transform.localRotation = Quaternion.Euler(-90, 0, 0);
        head.AddComponent<Rigidbody>().isKinematic = true;
        head.AddComponent<ConfigurableJoint>().connectedBody = rb;
        var h = head.transform;
        Mesh(h, "Interior/Interior", Mat());
        Mesh(h, "Interior/Wheel", Mat());
        Off(Mesh(h, "Interior/Wiper/Rain", Mat()));
        Off(Obj(h, "Interior/Wiper/Rain2"));
        foreach (var w in new[] { "Wiper1", "Wiper2" })
            Off(Obj(h, "Interior/Wiper/" + w, typeof(Animator), typeof(WiperAnim))).GetComponent<Animator>().runtimeAnimatorController = WiperSweep;
        Obj(h, "Upgrade/Top");
        Obj(t, "Chassis/Upgrade/Middle");
        Obj(t, "Chassis/Upgrade/Bottom");
        Obj(t, "Chassis/Lights/HeadLight/Projector", typeof(Projector));
        Mesh(t, "Chassis/Lights/HeadLight/Head", Mat());
        foreach (var l in new[] { "HeadLight", "Brake", "Reverse", "IndicatorLeft", "IndicatorRight" })
            Off(Obj(t, "Chassis/Lights/" + l));
        Obj(t, "Chassis/Shadow");
        // Ground splat check: a trigger just under the wheels that reaches the ground pieces (layer 10) below the road.
        var splat = Obj(t, "Chassis/Splat", typeof(CheckSplat));
        Box(splat, new Vector3(0, -0.3f, 0), new Vector3(2.5f, 0.5f, 6.5f), true);
        splat.GetComponent<CheckSplat>().grass = Mat();
        Wheels(t, new[] { "FL", "FR", "RL", "RR" }, 1.5f, 4);
        // Hitch (fifth wheel): a trigger that shows the connect button near a trailer's "ConnectCollider".
        var hitch = Obj(t, "Static/ConnectPoint", typeof(ConnectCollider));
        At(hitch, new Vector3(0, 0, -1.5f));
        Box(hitch, new Vector3(0, 1, 0), new Vector3(1, 2, 1), true);
        Off(Obj(t, "Static")); // shown while a job's trailer waits to be hitched (TruckList.Drive shows it only then)
        Obj(t, "Sounds/Stick", typeof(AudioSource));
        Off(Obj(t, "Sounds/Reverse", typeof(AudioSource)));
        Off(Obj(t, "Sounds/Blinker", typeof(AudioSource)));
        var traffic = Obj(t, "PlayerTraffic");
        traffic.tag = "PlayerTraffic";
        Box(traffic, new Vector3(0, 1.5f, 0), new Vector3(2.6f, 3, 7), true);
        Obj(t, "All Contact Particles");
        Obj(t, "All Audio Sources");
        At(Obj(t, "CameraPos"), new Vector3(0, 4, -12));
        At(Obj(t, "COM"), new Vector3(0, 0.8f, 0.3f));
        return go;
    });

    /// <summary>A semi-trailer: jointed to the truck at Static/ConnectPoint, kingpin 5.5 m ahead of its origin.</summary>
    static GameObject TrailerPrefab(string name) => Host.Asset(() =>
    {
        var go = new GameObject(name) { tag = "Trailer" };
        var t = go.transform;
        go.AddComponent<Rigidbody>().mass = 6000;
        var joint = go.AddComponent<ConfigurableJoint>();
        go.AddComponent<RCC_TruckTrailer>();
        Mesh(t, "Chassis/Body", Mat());
        Mesh(t, "Chassis/Body/Load", Mat());
        Obj(t, "Chassis/Shadow");
        foreach (var l in new[] { "Brake", "Reverse", "IndicatorLeft", "IndicatorRight" })
            Off(Obj(t, "Chassis/Lights/" + l));
        var kingpin = At(Obj(t, "Static/ConnectPoint"), new Vector3(0, 0, 5.5f));
        joint.anchor = kingpin.transform.localPosition;
        Box(At(Obj(t, "Static/ConnectCollider"), new Vector3(0, 0, 5.5f)), new Vector3(0, 1, 0), new Vector3(1.5f, 2, 1.5f), true);
        Off(Obj(t, "Static"));
        Wheels(t, new[] { "LF", "LM", "LR", "RF", "RM", "RR" }, -3, 1.3f);
        return go;
    });

    /// <summary>Wheel models and colliders: trucks FL FR RL RR (rows 4 m apart), trailers LF LM LR RF RM RR (1.3 m apart).</summary>
    static void Wheels(Transform t, string[] names, float z, float gap)
    {
        bool four = names.Length == 4;
        for (int i = 0; i < names.Length; i++)
        {
            var p = new Vector3((four ? i % 2 == 0 : i < 3) ? -1 : 1, 0.5f, z - gap * (four ? i / 2 : i % 3));
            At(Obj(t, "Wheel Models/" + names[i]), p);
            At(Obj(t, "Wheel Colliders/" + names[i], typeof(WheelCollider), typeof(RCC_WheelCollider)), p);
        }
    }

    /// <summary>
    /// Route pieces, cloned under the runtime "NavigationPath" (at (0,-2,0), turned 180 on X), which keeps
    /// each piece's local transform: a piece whose first control point is at world (X,Y,Z) sits at local
    /// (X,-(Y+2),-Z), turned 180 on X, so its world transform is (X,Y,Z) unturned and its control points
    /// keep their world offsets. Per city: Exit (centre to 150 m north), Enter (centre to 150 m south,
    /// driven inward), a junction (its "-" keeps it out of the route length) to each road; one road per job.
    /// </summary>
    static GameObject NavigationPrefab()
    {
        var go = new GameObject("Navigation");
        var t = go.transform;
        Vector3 north = new Vector3(0, 0, 150), junction = new Vector3(0, 0, 250);
        foreach (var c in Cities)
        {
            Vector3 p = Pos(c);
            Piece(t, "City/" + c + "Exit", null, p, p + north);
            Piece(t, "City/" + c + "Enter", null, p, p - north);
            Piece(t, "Junction/" + c + "-Junction", new[] { Navigate(c, Destinations(c).ToArray()) }, p + north, p + junction);
            foreach (var d in Destinations(c))
                Piece(t, "Roads/" + c + "To" + d, new[] { Navigate(c, d) }, p + junction, (p + junction + Pos(d) - north) / 2, Pos(d) - north);
        }
        return go;
    }

    static NavigationPath.Navigate Navigate(Custom.Cities from, params Custom.Cities[] to) =>
        new NavigationPath.Navigate { From = from, To = to };

    static void Piece(Transform root, string path, NavigationPath.Navigate[] navigateTo, params Vector3[] points)
    {
        var go = Obj(root, path, typeof(CurvySpline));
        // Route points hover 3 m above the road: RescueTruck sets the truck down 3 m below the nearest one.
        points = points.Select(p => p + new Vector3(0, 3, 0)).ToArray();
        Vector3 p0 = points[0];
        go.transform.localPosition = new Vector3(p0.x, -(p0.y + 2), -p0.z);
        go.transform.localRotation = Quaternion.Euler(180, 0, 0);
        if (navigateTo != null)
        {
            var np = go.AddComponent<NavigationPath>();
            np.NavigateTo = navigateTo;
            np.IsArrowsStraight = true;
        }
        for (int i = 0; i < points.Length; i++)
            Obj(go.transform, "CP" + i, typeof(CurvySplineSegment)).transform.localPosition = points[i] - p0;
    }
}
