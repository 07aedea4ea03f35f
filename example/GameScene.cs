// The game scene: sky, weather and menu map (Assets), map, trigger areas of the nine cities, ground splats,
// the UI (dashboard, controls, panels, job board, garage), the truck container with the main
// camera, traffic, and the minimap camera. Roots are made in this order so that the sky exists
// before Init.Awake reads it.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using FluffyUnderware.Curvy;
using FluffyUnderware.Curvy.Controllers;
using UnityStandardAssets.Cameras;
using UnityStandardAssets.Utility;

public static partial class Scenes
{
    static void BuildGame()
    {
        roots.Clear();
        BuildAssetsRoot();
        BuildWorld();
        BuildUI();

        var truck = Root("Truck");
        var cam = Obj(truck, "Camera", typeof(Camera), typeof(Init), typeof(VehicleCameraController));
        cam.tag = "MainCamera";
        var init = cam.GetComponent<Init>();
        init.setMobileButtons = false; // off the mobile platforms Init then plays the start animation
        init.startAnimate = false;
        init.RememberPosition = true;
        cam.GetComponent<VehicleCameraController>().enabled = false; // Init enables it after the intro
        Obj(truck, "Camera/TrafficSpawner");
        Off(Obj(truck, "Arrow", typeof(LookatTarget), typeof(FollowTarget)));

        // One traffic car and one traffic truck, 200 m beside Berlin's depot, heading north.
        var traffic = Root("TrafficCarsContainer");
        var container = ContainerPrefab();
        TrafficCar(traffic, "Car", false, Pos(Custom.Cities.Berlin) + new Vector3(200, 0, 0), null);
        TrafficCar(traffic, "Lorry", true, Pos(Custom.Cities.Berlin) + new Vector3(-200, 0, 0), container);

        // The minimap camera (its picture is UI/NavMask/Masked).
        var navCam = Root("NavCamera").gameObject;
        navCam.AddComponent<Camera>();
        navCam.AddComponent<NavigationCamera>();
    }

    static void BuildAssetsRoot()
    {
        var a = Root("Assets");
        var sky = Add<TOD_Sky>(a, "Sky Dome");
        sky.Components.LightSource = Add<Light>(a, "Sky Dome/Light");
        Off(Obj(a, "Sky Dome/Lightning"));
        Obj(a, "Rain", typeof(DigitalRuby.RainMaker.RainScript));
        Off(Add<Ligtning>(a, "Rain/Ligtning"));
        Off(Obj(a, "Rain"));
        var weather = Add<WeatherTs>(a, "Weather");
        RenderSettings.fogEndDistance = 1000; // the scene's fog, which rain brings up to 600 closer
        Add<AudioSource>(a, "Weather");
        weather.RoadMaterials = new[] { Mat() };
        weather.rainMinuteMin = 2; weather.rainMinuteMax = 4;
        weather.durationMin = 2; weather.durationMax = 5;

        // The job board's map: pins and routes at 1/50 scale, far from the world.
        var mn = Obj(a, "MenuNavigation");
        mn.transform.position = new Vector3(17000, -1000, 332);
        var tractor = Obj(mn.transform, "Tractor", typeof(SplineController));
        Obj(tractor.transform, "Shadow");
        Obj(mn.transform, "Camera", typeof(Camera)).GetComponent<Camera>().enabled = false;
        foreach (var c in Cities)
        {
            var pin = At(Obj(mn.transform, "Canvas/Pins/" + c), Pos(c) / 50f);
            Off(Obj(pin.transform, "To"));
            Img(pin.transform, "Image");
        }
        // One menu route per city pair; its name starts with one city and holds the other.
        foreach (var c in Cities)
            foreach (var d in Destinations(c).Where(d => mn.transform.Find("Navs/" + d + c) == null))
            {
                var nav = Obj(mn.transform, "Navs/" + c + d, typeof(CurvySpline));
                At(Obj(nav.transform, "CP0", typeof(CurvySplineSegment)), Pos(c) / 50f);
                At(Obj(nav.transform, "CP1", typeof(CurvySplineSegment)), Pos(d) / 50f);
                Off(nav);
            }

        var detail = Obj(a, "TruckDetail");
        Obj(detail.transform, "Camera", typeof(Camera), typeof(MouseOrbit)).layer = LayerMask.NameToLayer("Upgrade");
        Off(detail);
    }

    static void BuildWorld()
    {
        var map = Root("Map");
        foreach (var c in Cities)
            Obj(map, "Cities/" + c + "/" + c + "Repair/Jobs");

        var areas = Root("Areas");
        foreach (var c in Cities)
        {
            Vector3 p = Pos(c);
            // Depot: trucks start south-west of its centre, trailers wait north-east, and are delivered north-west.
            At(Obj(areas, "SpawnPoints/" + c + "/TruckSpawn"), p + new Vector3(-10, 0, -10));
            At(Obj(areas, "SpawnPoints/" + c + "/TrailerSpawn"), p + new Vector3(10, 0, 15));
            var deliver = At(Obj(areas, "DeliverAreas/" + c, typeof(DeliverArea)), p);
            Box(deliver, new Vector3(0, 5, 0), new Vector3(60, 10, 60), true);
            At(Obj(deliver.transform, "ParkPoint"), new Vector3(-10, 0, 15));
            var city = At(Obj(areas, "Cities/" + c), p);
            Box(city, new Vector3(0, 25, 0), new Vector3(800, 50, 800), true);
            city.AddComponent<SetCity>().jobs = Destinations(c).Select(d => new SetCity.Job { City = d, Km = Km(c, d) }).ToArray();
        }
        // The first run starts at Berlin's depot.
        areas.Find("SpawnPoints/Berlin/TruckSpawn").gameObject.tag = "SpawnPoint";

        // Two ground splats (layer 10) south of Berlin's depot, just below the road.
        var terrain = Root("Ground");
        for (int i = 1; i <= 2; i++)
        {
            var ground = At(Mesh(terrain, "Splat" + i, Mat()), Pos(Custom.Cities.Berlin) + new Vector3(-10, 0, -40 - 12 * i));
            ground.layer = LayerMask.NameToLayer("Ground");
            ground.AddComponent<SplatChange>().materials = new[] { Mat(), Mat() };
            Box(ground, new Vector3(0, -0.6f, 0), new Vector3(10, 1, 10), false);
        }

        // One repair shop and one fuel station, just outside Berlin's depot.
        foreach (var (type, dx) in new[] { ("Repair", 60f), ("Gas", -60f) })
        {
            var s = At(Obj(areas, "Stations/" + type), Pos(Custom.Cities.Berlin) + new Vector3(dx, 0, 60));
            Box(s, new Vector3(0, 2, 0), new Vector3(12, 4, 12), true);
            var rg = s.AddComponent<RepairAndGas>();
            rg.Type = type;
            rg.price = 1;
        }
    }

    static void TrafficCar(Transform parent, string name, bool isTruck, Vector3 pos, GameObject container)
    {
        var go = At(Obj(parent, name), pos);
        go.tag = "TrafficCar";
        var t = go.transform;
        go.AddComponent<Rigidbody>().mass = isTruck ? 8000 : 1200;
        go.AddComponent<TSTrafficAI>();
        Box(go, new Vector3(0, 1, 0), new Vector3(2.2f, 2, isTruck ? 7 : 4.5f), false);
        Box(Obj(t, "Player Sensor"), new Vector3(0, 1, 3), new Vector3(2.8f, 2, 7), true);
        Mesh(t, "Chassis", Mat());
        Obj(t, "Shadow", typeof(LostPolygon.SwiftShadows.SwiftShadow));
        var wheels = new[] { "FL", "FR", "RL", "RR" }.Select((w, i) => At(Obj(t, "Wheels/" + w), new Vector3(i % 2 == 0 ? -0.9f : 0.9f, 0.4f, i < 2 ? 1.4f : -1.4f)).transform).ToArray();
        Off(Obj(t, "Lights/Night"));
        var car = go.AddComponent<TSSimpleCar2>();
        car.CoM = At(Obj(t, "CoM"), new Vector3(0, 0.5f, 0)).transform;
        car.frontWheels = wheels.Take(2).ToArray();
        car.rearWheels = wheels.Skip(2).ToArray();
        car.trailerWheels = new Transform[0];
        car.colors = new Color[0];
        car.containers = isTruck ? new[] { container } : new GameObject[0];
        car.brakeLigths = Off(Obj(t, "Lights/Brake"));
        car.turnLeftLight = Obj(t, "Lights/Left");
        car.turnRightLight = Obj(t, "Lights/Right");
        car.IsTruck = isTruck;
        car.carCanCrash = true;
    }

    /// <summary>The traffic truck's load (TSSimpleCar2.containers).</summary>
    static GameObject ContainerPrefab() => Host.Asset(() =>
    {
        var go = new GameObject("Container");
        var t = go.transform;
        foreach (var w in new[] { "L1", "L2", "R1", "R2" })
            Obj(t, "Wheel/" + w);
        Obj(t, "Shadow", typeof(LostPolygon.SwiftShadows.SwiftShadow));
        Mesh(t, "Chassis", Mat());
        Mesh(t, "Chassis/Box", Mat());
        Off(Obj(t, "Lights/Signal/SignalLeft"));
        Off(Obj(t, "Lights/Signal/SignalRight"));
        Off(Obj(t, "Lights/Night"));
        return go;
    });
}
