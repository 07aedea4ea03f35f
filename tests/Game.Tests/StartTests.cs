/*
 * Starts the game scene from a prepared save and checks what the player sees and what gets written
 * back. Each test writes Prefs (and sometimes PlayerPrefs) first, calls StartGame, and then
 * advances play with Host.Run or Host.Frame before asserting. The order matters: a value written
 * after StartGame is not read by the start-up under test. TakeJob and Berlin give the job tests
 * one shared save and one reference point. Restart shows what a second start reads back from what
 * the first one stored.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void GameSceneStartsWithTheTruckFromResourcesAndTheDashboardSet()
    {
        StartGame();
        Host.Run(1);

        Assert.Equal("Renault", Truck.name);
        // The spawned truck is expected to sit under the scene's Truck object, which is why later
        // paths such as Truck/Arrow and Truck/Renault/TrafficSpawner go through it.
        Assert.Same(Obj("Truck").transform, Truck.transform.parent);
        Assert.True(Prefs.GetTruckBought("Renault") && Prefs.GetTruckBought("CurtainSide"));
        Assert.Equal(1f, Get<Image>("UI/DashBoard/Fuel/Radial").fillAmount);
        Assert.Equal("3/3", TextOf("UI/DashBoard/Change Camera Button/Text"));
        Assert.Equal("D2", TextOf("UI/DashBoard/RPM/Gear"));
    }

    /// <summary>
    /// This is Berlin's map position as Scenes.Pos gives it. The job tests place the truck at
    /// offsets from it: 200 m south keeps it off the trailer spot, and (10, 0, 15) puts it on the
    /// spot.
    /// </summary>
    static Vector3 Berlin => Scenes.Pos(Custom.Cities.Berlin);
    /// <summary>
    /// Two positions count as equal when they are closer than tol (1 cm by default), because they
    /// come out of float math. On failure, the message shows both vectors.
    /// </summary>
    static void Near(Vector3 a, Vector3 b, float tol = 0.01f) => Assert.True(Vector3.Distance(a, b) < tol, a + " != " + b);
    static void Near(Quaternion a, Quaternion b) => Assert.True(Quaternion.Angle(a, b) < 0.1f, a.eulerAngles + " != " + b.eulerAngles);

    /// <summary>Sets the save as JobList.GetJob leaves it for a CurtainSide job from Berlin to Prague.</summary>
    static void TakeJob(bool hitched)
    {
        Prefs.CurrentCity = "Berlin";
        Prefs.Job.JobID = 1;
        Prefs.Job.Name = "CurtainSide";
        Prefs.Job.From = "Berlin";
        Prefs.Job.To = "Prague";
        Prefs.Job.Km = 300;
        Prefs.Job.Reward = 1500;
        // hitched picks the start mode. False leaves the trailer waiting at the origin depot, and
        // true spawns it coupled behind the truck, as the job tests below expect.
        Prefs.IsTrailerContacted = hitched;
    }

    [Fact]
    public void FirstRunOwnsTheStarterTruckAndTrailerAndWelcomesThePlayerOnce()
    {
        PlayerPrefs.SetString("Player", "Ana");
        StartGame();

        Assert.True(Prefs.GetTruckBought("Renault") && Prefs.GetTruckBought("CurtainSide"));
        Assert.Equal("Welcome Ana", TextOf("UI/Tutorial(Clone)/Start/Page1/Shadow/Welcome"));
        Assert.False(Prefs.FirstRun);

        // The second start reads the FirstRun flag that the first start cleared, so no tutorial
        // clone is made.
        Restart();
        Assert.Null(Obj("UI/Tutorial(Clone)"));
    }

    [Fact]
    public void SpawnPlacesTheTruckWithItsUpgradesAndSetsSkyGaugesAndMap()
    {
        Prefs.TruckTopColor = "Red";
        Prefs.TruckBottomColor = "Blue";
        Prefs.TruckTopItem = 1;
        Prefs.TruckMiddleItem = 2;
        Prefs.Fuel = 0.4f;
        Prefs.TruckDamage = 0.7f;
        StartGame();

        var t = Truck.transform;
        var spawn = GameObject.FindWithTag("SpawnPoint").transform;
        Near(spawn.position, t.position);
        Assert.Equal("Red", t.Find("Chassis/Head").GetComponent<MeshRenderer>().sharedMaterial.GetTexture("_DetailAlbedoMap").name);
        Assert.Equal("Blue", t.Find("Chassis/Body").GetComponent<MeshRenderer>().material.GetTexture("_DetailAlbedoMap").name);
        var top = t.Find("Chassis/Head/Upgrade/Top").GetChild(0);
        // The expected placement of the top item comes from Custom.TopItemsPos, matched on truck
        // name and item number. The test therefore follows that table instead of fixed numbers.
        var pos = Custom.TopItemsPos.First(u => u.truck == "Renault" && u.item == 1);
        Assert.Equal("1(Clone)", top.name);
        Near(pos.pos, top.localPosition);
        Near(Quaternion.Euler(pos.rot), top.localRotation);
        Near(pos.scale, top.localScale);
        Assert.Equal("2(Clone)", t.Find("Chassis/Upgrade/Middle").GetChild(0).name);
        Assert.Equal(0, t.Find("Chassis/Upgrade/Bottom").childCount);

        Assert.Same(t, Obj("Truck/Renault/TrafficSpawner").transform.parent);
        Near(Vector3.zero, Obj("Truck/Renault/TrafficSpawner").transform.localPosition);
        // With no saved time in this test, the sky is expected to start at noon today. The
        // one-minute window covers the time that passes between the start and the check.
        var noon = DateTime.Today.AddHours(12).Ticks;
        Assert.InRange(Init.sky.Cycle.Ticks, noon, noon + TimeSpan.TicksPerMinute);
        Assert.Equal(0.4f, Get<Image>("UI/DashBoard/Fuel/Radial").fillAmount, 3);
        Assert.Equal(0.7f, Get<Image>("UI/DashBoard/TruckDamage/Radial").fillAmount, 3);
        Assert.All(Obj("Map/Cities").transform.Cast<Transform>(), c => Assert.False(c.gameObject.activeSelf));
        Assert.True(Obj("Map/Cities").activeSelf);
    }

    [Fact]
    public void SpawnTakesTheSavedPlaceAndTimeAndSharesOneMaterialForOneColour()
    {
        Prefs.LastPosition = new Vector3(100, 0, 200);
        Prefs.LastRotation = Quaternion.Euler(0, 90, 0);
        Prefs.Time = DateTime.Today.AddHours(21).Ticks;
        // Top and body get the same colour. The start is expected to give both renderers one
        // shared material instance, not one each.
        Prefs.TruckTopColor = Prefs.TruckBottomColor = "Green";
        StartGame();

        var t = Truck.transform;
        Near(new Vector3(100, 0, 200), t.position);
        Near(Quaternion.Euler(0, 90, 0), t.rotation);
        Assert.InRange(Init.sky.Cycle.Hour, 21f, 21.1f);
        var head = t.Find("Chassis/Head").GetComponent<MeshRenderer>().sharedMaterial;
        Assert.Same(head, t.Find("Chassis/Body").GetComponent<MeshRenderer>().sharedMaterial);
        Assert.Equal("Green", head.GetTexture("_DetailAlbedoMap").name);
    }

    [Fact]
    public void ActiveJobWaitsAtTheOriginWithTheArrowAndAHiddenRoute()
    {
        TakeJob(false);
        // Being 200 m south of Berlin keeps the truck off the trailer spot. The trailer is
        // therefore placed at the depot's TrailerSpawn and held kinematic until it is coupled.
        Prefs.LastPosition = Berlin + new Vector3(0, 0, -200);
        StartGame();

        var trailer = GameObject.FindWithTag("Trailer");
        var spawn = Obj("Areas/SpawnPoints/Berlin/TrailerSpawn").transform;
        Near(spawn.position, trailer.transform.position);
        Assert.True(trailer.GetComponent<Rigidbody>().isKinematic);
        Assert.True(trailer.transform.Find("Static").gameObject.activeSelf);
        Assert.True(Obj("Truck/Arrow").activeSelf);
        // The arrow is aimed during a frame update, so one frame runs before its direction is
        // compared. A dot product above 0.99 means it points within about 8 degrees of the
        // trailer.
        Host.Frame();
        var arrow = Obj("Truck/Arrow").transform;
        Assert.True(Vector3.Dot(arrow.forward, (trailer.transform.position - arrow.position).normalized) > 0.99f);
        Assert.Equal("到: 布拉格, " + TsTools.MoneyStr(1500), TextOf("UI/DashBoard/BottomBg/CurrentJob"));

        // The route is built at start but stays hidden while the trailer waits. Its pieces are
        // expected in the order exit, entry, road, junction.
        var route = Init._navPath;
        Assert.False(route.gameObject.activeSelf);
        Assert.Equal(new[] { "BerlinExit(Clone)", "PragueEnter(Clone)", "BerlinToPrague(Clone)", "Berlin-Junction(Clone)" },
            route.Cast<Transform>().Select(c => c.name));
        Assert.NotNull(Obj("Areas/DeliverAreas/Prague/ParkSpot(Clone)"));
    }

    [Fact]
    public void ARouteThatCannotBeBuiltStillLetsTheBlackTransitionFade()
    {
        TakeJob(true);
        ((GameObject)Resources.Load("Navigation")).transform.Find("City/PragueEnter").name = "Missing";
        StartGame();
        Host.Run(5);
        Assert.Null(Obj("UI/Transition"));
    }

    [Fact]
    public void ActiveJobWithTheTruckOnTheTrailerSpotMovesTheTruckToTheDepotAndShowsNoArrow()
    {
        TakeJob(false);
        // The saved spot is on the trailer spot. The start gives that place to the trailer and
        // moves the truck to the depot's TruckSpawn, so no arrow is needed.
        Prefs.LastPosition = Berlin + new Vector3(10, 0, 15);
        StartGame();

        Near(Obj("Areas/SpawnPoints/Berlin/TruckSpawn").transform.position, Truck.transform.position);
        Near(Berlin + new Vector3(10, 0, 15), GameObject.FindWithTag("Trailer").transform.position);
        Assert.False(Obj("Truck").transform.Find("Arrow").gameObject.activeSelf);
    }

    [Fact]
    public void HitchedJobStartsWithTheTrailerBehindTheTruckAndTheRouteMeasured()
    {
        TakeJob(true);
        Prefs.LastPosition = Berlin;
        Prefs.LastRotation = Quaternion.Euler(0, 0, 0);
        Prefs.LastTrailerRotation = Quaternion.Euler(0, 20, 0);
        StartGame();

        var trailer = GameObject.FindWithTag("Trailer").transform;
        Near(Quaternion.Euler(0, 20, 0), trailer.rotation);
        Near(Truck.transform.Find("Static/ConnectPoint").position, trailer.Find("Static/ConnectPoint").position, 0.05f);
        Assert.False(trailer.GetComponent<Rigidbody>().isKinematic);
        Assert.Same(Truck.GetComponent<Rigidbody>(), trailer.GetComponent<ConfigurableJoint>().connectedBody);
        Assert.True(Obj("NavigationPath").activeSelf);

        // The route length is measured after start-up, so 4.5 seconds run before the check. A
        // fresh 300 km job then shows 300 KM left.
        Host.Run(4.5f);
        Assert.True(Init._navPercTotalLength > 0);
        Assert.True(Obj("UI/DashBoard/NavPercentage").activeSelf);
        Assert.Equal("300 KM", TextOf("UI/DashBoard/Nav/Text/KmLeft"));
    }

    [Fact]
    public void IntroStartsTheEngineAndBringsTheDashboardInStages()
    {
        StartGame();
        var cam = Camera.main;
        Assert.Equal(20, cam.fieldOfView);
        Assert.True(Vector3.Dot(cam.transform.forward, Truck.transform.forward) < -0.9f); // in front, facing the cab
        Assert.Equal(new Vector2(0, -450), Get<RectTransform>("UI/Controls").anchoredPosition);
        Assert.True(Obj("UI/Transition").activeSelf);
        Assert.False(Camera.main.GetComponent<VehicleCameraController>().enabled);
        Assert.False(Truck.engineRunning);

        var head = Truck.transform.Find("Chassis/Head");
        var rest = head.localRotation;
        Tap("UI/StartEngine");
        Assert.True(Truck.engineRunning);
        Assert.False(Obj("UI/StartEngine").activeSelf);
        // The timeline after the tap is as follows. At 0.5 s the head still rocks from the engine
        // start. By 1.1 s it has settled and the RPM and Nav panels animate. By 1.7 s the fuel and
        // pause panels animate, and by 2.4 s the controls do.
        Host.Run(0.5f);
        Assert.True(Quaternion.Angle(rest, head.localRotation) > 0.01f);
        Assert.False(Get<Animation>("UI/DashBoard/RPM").isPlaying);
        Host.Run(0.6f);
        Assert.True(Get<Animation>("UI/DashBoard/RPM").isPlaying && Get<Animation>("UI/DashBoard/Nav").isPlaying);
        Assert.False(Get<Animation>("UI/DashBoard/BottomBg").isPlaying);
        Near(rest, head.localRotation);
        Host.Run(0.6f);
        Assert.True(Get<Animation>("UI/DashBoard/Fuel").isPlaying && Get<Animation>("UI/Pause").isPlaying);
        Assert.False(Get<Animation>("UI/Controls").isPlaying);
        Host.Run(0.7f);
        Assert.True(Get<Animation>("UI/Controls").isPlaying);

        Host.Run(5);
        Assert.True(cam.GetComponent<VehicleCameraController>().enabled);
        Assert.Equal(60, cam.fieldOfView);
        Assert.True(Obj("UI/Warn").activeSelf);
        Assert.Null(Obj("UI/Transition"));
        Assert.True(Vector3.Dot(cam.transform.forward, Truck.transform.forward) > 0.9f);

        // On the next start the Warn panel stays hidden even after the intro ends, so it is not
        // shown again.
        Restart();
        Tap("UI/StartEngine");
        Host.Run(8);
        Assert.True(Camera.main.GetComponent<VehicleCameraController>().enabled);
        Assert.False(Obj("UI").transform.Find("Warn").gameObject.activeSelf);
    }

    [Fact]
    public void PauseAndQuitSaveThePlaceTimeTrailerRouteAndFuelForTheNextStart()
    {
        TakeJob(true);
        Prefs.LastPosition = Berlin + new Vector3(0, 0, 100);
        StartGame();
        Host.Run(4.5f);
        // Drive out of the city: the exit piece is finished, then half the road is done.
        Truck.transform.position = Berlin + new Vector3(0, 0, 150);
        Host.Run(3);
        var place = new Vector3(1750, 0, 1800);
        Truck.transform.position = place;
        Truck.transform.rotation = Quaternion.Euler(0, 150, 0);
        Get<Image>("UI/DashBoard/Fuel/Radial").fillAmount = 0.6f;
        Host.Run(3);
        var km = TextOf("UI/DashBoard/Nav/Text/KmLeft");
        Assert.Equal("150 KM", km);

        Host.Pause();
        var ticks = Init.sky.Cycle.Ticks;
        var trailer = GameObject.FindWithTag("Trailer").transform.rotation; // dragged round behind the truck
        Assert.True(Quaternion.Angle(trailer, Quaternion.identity) > 10);
        Near(place, Prefs.LastPosition);
        Assert.Equal(0.6f, Prefs.Fuel, 3);
        // The saved progress starts with the exit piece's name, then True for finished, then the
        // 150 km left, with more entries after the bar.
        Assert.StartsWith("BerlinExit(Clone):True:150|", Prefs.NavPercentage);

        Restart();
        Near(place, Truck.transform.position);
        Near(Quaternion.Euler(0, 150, 0), Truck.transform.rotation);
        Near(trailer, GameObject.FindWithTag("Trailer").transform.rotation);
        Assert.InRange(Init.sky.Cycle.Ticks, ticks, ticks + TimeSpan.TicksPerMinute);
        Assert.Equal(0.6f, Get<Image>("UI/DashBoard/Fuel/Radial").fillAmount, 3);
        Host.Run(4.5f);
        Assert.Equal(km, TextOf("UI/DashBoard/Nav/Text/KmLeft"));
    }
}
