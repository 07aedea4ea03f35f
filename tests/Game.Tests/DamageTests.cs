/*
 * Crash and repair tests for the truck. Crash spawns a box wall just ahead of a chosen point and
 * runs physics until the truck or trailer hits it. The tests then read the damage dial, the saved
 * damage values, the wreck and warning overlays and the money. Each test starts through
 * DashboardTests.Drive, so every money check counts down from 5000. Stations are reached by moving
 * the truck into their trigger areas, and the rescue menu by tapping the tow button.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static DashboardTests;

public class DamageTests : GameTest
{
    const string D = "UI/DashBoard/";
    /// <summary>
    /// Wall left by the last Crash call, kept so that the next call can remove it first.
    /// </summary>
    GameObject wall;

    static Transform Trailer => GameObject.FindWithTag("Trailer").transform;
    /// <summary>
    /// Reads or writes the fill of the truck-damage dial. Tests write it to fake wear without a
    /// crash, as with 0.04 below, so the next hit starts from that level.
    /// </summary>
    static float Gauge { get => Get<Image>(D + "TruckDamage/Radial").fillAmount; set => Get<Image>(D + "TruckDamage/Radial").fillAmount = value; }

    // Drives the truck at speed m/s along dir, through the physics step, into a new wall (a plain
    // BoxCollider) 0.5 m beyond face, and stops it there.
    void Crash(Vector3 face, Vector3 dir, float speed, string layer = "Default")
    {
        // Removing the previous wall means a second crash in the same test meets only the new
        // wall.
        Object.Destroy(wall);
        // The layer lets a test aim a crash at a "Road" collider. The off-road test expects such a
        // hit to do no damage.
        wall = new GameObject("Wall") { layer = LayerMask.NameToLayer(layer) };
        // dir is a unit vector, so the wall's centre lies 1 m past face and the near side of its 1
        // m deep box lies 0.5 m past it.
        wall.transform.position = face + dir;
        // At 8 m wide and 6 m tall, the wall covers the whole front or rear it is aimed at.
        wall.AddComponent<BoxCollider>().size = new Vector3(8, 6, 1);
        var body = Truck.GetComponent<Rigidbody>();
        body.velocity = dir * speed;
        // Runs just long enough to cover the 0.5 m gap, plus 0.05 s. At 50 m/s that is 0.01 + 0.05
        // = 0.06 s.
        Host.Run(0.5f / speed + 0.05f);
        // Stopping the body keeps the truck from carrying speed into the next step or the next
        // Crash.
        body.velocity = Vector3.zero;
    }

    /// <summary>
    /// Aims at a point 1.6 m up and 3.25 m ahead in truck space, moving along the truck's forward
    /// axis.
    /// </summary>
    void Front(float speed, string layer = "Default") =>
        Crash(Truck.transform.TransformPoint(new Vector3(0, 1.6f, 3.25f)), Truck.transform.forward, speed, layer);

    // Drives the truck into the station's trigger from 40 m off.
    static void Enter(string station)
    {
        Vector3 at = Obj("Areas/Stations/" + station).transform.position;
        // Starting 40 m north puts the truck outside the trigger for one frame, so the move onto
        // the station on the next frame registers as an entry.
        Truck.transform.position = at + new Vector3(0, 0, 40);
        Host.Frame(0.02f);
        Truck.transform.position = at;
        Host.Frame(0.02f);
    }

    [Fact]
    public void AHardHitWrecksTheTruckThePaidRepairRestoresItAndItCanWreckAgain()
    {
        // Starts at 10 %, so one hit at 50 m/s empties it and both the dial and the saved value
        // read 0.
        Prefs.TruckDamage = 0.1f;
        Drive();
        Front(50);
        Assert.Equal((0f, 0f), (Gauge, Prefs.TruckDamage));
        Assert.True(On(D + "TruckDamage/Wreck"));
        Assert.False(On(D + "TruckDamage/Message") || Truck.engineRunning);
        // Opens the extra button group so StartEngine can be tapped.
        Tap("UI/OtherButtons");
        Tap("UI/OtherButtons/StartEngine"); // no restart while wrecked
        Assert.False(Truck.engineRunning);

        Tap(D + "TruckDamage/Wreck");
        // Repairing a wreck costs 1000. The Pay tap takes it from the 5000 bank, leaving 4000.
        Assert.Equal("支付 " + TsTools.MoneyStr(1000), TextOf("UI/RepairGas/Bg/Pay/Text"));
        Tap("UI/RepairGas/Bg/Pay");
        Assert.Equal(4000, Prefs.Money);
        Assert.Equal((1f, 1f), (Gauge, Prefs.TruckDamage));
        Assert.True(Truck.engineRunning);
        Assert.False(On(D + "TruckDamage/Wreck") || On("UI/RepairGas"));

        // Waits out the 3 s gap between counted hits, so the next crash is not ignored.
        Host.Run(3);
        Gauge = 0.04f; // worn again: the next hit wrecks it again
        Front(50);
        Assert.True(On(D + "TruckDamage/Wreck") && !Truck.engineRunning);
    }

    [Fact]
    public void HitsOffTheRoadLowerTheGaugeOncePer3sAndWarnOnEachDropUnder30()
    {
        // From 0.4, a hit at 40 m/s costs 0.05, down to 0.35. The later hit at 60 m/s costs 0.075,
        // from 0.35 to 0.275, which falls below 30 % and raises the warning.
        Prefs.TruckDamage = 0.4f;
        Drive();
        Front(40);
        Assert.Equal(0.35f, Gauge, 4);
        Front(40); // within 3 s
        Host.Run(3);
        Front(40, "Road");
        Assert.Equal(0.35f, Gauge, 4);
        Host.Run(3);
        Front(60);
        Assert.Equal(0.275f, Prefs.TruckDamage, 4);
        Assert.True(On(D + "TruckDamage/Message"));
        Assert.Equal("发动机需要修理！", TextOf(D + "TruckDamage/Message/Image/Text"));
        // The warning hides itself within 10 s.
        Host.Run(10);
        Assert.False(On(D + "TruckDamage/Message"));

        Gauge = 0.32f; // repaired above 30 %: the next drop warns again
        // 0.32 minus the 0.05 of a 40 m/s hit gives 0.27, again a drop from above 30 % to below
        // it.
        Front(40);
        Assert.True(On(D + "TruckDamage/Message"));
    }

    [Fact]
    public void TrailerHitsOver3DamageTheCargoAndShowTheLabel()
    {
        Hitched();
        Drive();
        // The truck backs into the wall, so the trailer's rear takes the blow, 6.1 m behind the
        // trailer's origin.
        Vector3 back = -Truck.transform.forward;
        Crash(Trailer.TransformPoint(new Vector3(0, 0.5f, -6.1f)), back, 10);
        // Only the trailer loses value, 1 % at 10 m/s, while the truck's damage stays at 1.
        Assert.Equal((0.99f, 1f), (Prefs.TrailerDamage, Prefs.TruckDamage));
        Assert.True(On(D + "BottomBg/CargoDamage") && !On(D + "BottomBg/CurrentJob"));
        // The cargo label takes the job label's place and is gone again after 3.1 s.
        Host.Run(3.1f);
        Assert.True(!On(D + "BottomBg/CargoDamage") && On(D + "BottomBg/CurrentJob"));
        // This hit comes after the 3.1 s wait, so it is the low speed of 2 m/s, not the spacing of
        // hits, that leaves the cargo at 0.99.
        Crash(Trailer.TransformPoint(new Vector3(0, 0.5f, -6.1f)), back, 2);
        Assert.Equal(0.99f, Prefs.TrailerDamage);
    }

    [Fact]
    public void CrashCountIsKeptAcrossRunsForTheAchievements()
    {
        Hitched(); // the trailer has a TruckDamage too
        PlayerPrefs.SetInt("asdasakazaasdasdk3tim", 48);
        Drive();
        // One slow hit completes carelessdriver at 100 but not recklessdriver. After Restart, one
        // more hit completes recklessdriver but not clumsydriver.
        Front(10);
        Assert.Equal(100, Host.Achievements["carelessdriver"]);
        Assert.False(Host.Achievements.ContainsKey("recklessdriver"));
        Restart();
        Front(10);
        Assert.Equal(100, Host.Achievements["recklessdriver"]);
        Assert.False(Host.Achievements.ContainsKey("clumsydriver"));
        Assert.Equal(1, PlayerPrefs.GetInt("ahgjh33d4xgjgr4f211"));
    }

    [Fact]
    public void StationsRepairForPayRefuelForAnAdAndCloseOnLeaving()
    {
        Prefs.TruckDamage = 0.5f;
        Drive();
        Enter("Repair");
        // At 50 % damage the repair costs 250, so Money drops to 4750 and MoneySpent records 250.
        Assert.Equal("支付 " + 250.MoneyStr(), TextOf("UI/RepairGas/Bg/Pay/Text"));
        Tap("UI/RepairGas/Bg/Pay");
        Assert.Equal((4750f, 250f), (Prefs.Money, Prefs.MoneySpent));
        Assert.Equal((1f, 1f), (Gauge, Prefs.TruckDamage));
        Assert.False(On("UI/RepairGas"));
        Assert.Equal("卡车\r\n修复！", TextOf(D + "TruckDamage/Message/Image/Text"));
        Host.Run(3.1f);
        Assert.False(On(D + "TruckDamage/Message"));

        // A quarter-full tank gives a price of 600 and 600 L in the offer text.
        Get<Image>(D + "Fuel/Radial").fillAmount = 0.25f;
        Enter("Gas");
        Assert.Equal("支付 " + 600.MoneyStr(), TextOf("UI/RepairGas/Bg/Pay/Text"));
        Assert.Contains(" 600 L", TextOf("UI/RepairGas/Bg/Text"));
        // Watch fills the tank without charging, so Money stays at 4750.
        Tap("UI/RepairGas/Bg/Watch");
        Assert.Equal((1f, 1f), (Get<Image>(D + "Fuel/Radial").fillAmount, Prefs.Fuel));
        Assert.Equal(4750f, Prefs.Money);
        Assert.False(On("UI/RepairGas"));

        // Entering the station and then moving 40 m away closes the open panel after one frame.
        Enter("Gas");
        Truck.transform.position += new Vector3(0, 0, 40);
        Host.Frame(0.02f);
        Assert.False(On("UI/RepairGas"));

        // Short of the price, Pay is off.
        Prefs.Money = 100;
        Get<Image>(D + "Fuel/Radial").fillAmount = 0.25f;
        Enter("Gas");
        Assert.False(Get<Button>("UI/RepairGas/Bg/Pay").interactable);
    }

    [Fact]
    public void RescueTakesTheTruckToTheNearestCityForPayOrAd()
    {
        Drive();
        Vector3 leipzig = Obj("Areas/SpawnPoints/Leipzig/TruckSpawn").transform.position;
        // About 360 m from Leipzig's spawn, so Leipzig is the city the menu names.
        Truck.transform.position = leipzig + new Vector3(300, 0, 200);
        Tap(D + "Tow Button");
        // While the menu is open, time is frozen: timeScale and fixedDeltaTime are both 0. Yes
        // restores them to 1 and 0.02.
        Assert.Equal((0f, 0f), (Time.timeScale, Time.fixedDeltaTime));
        Assert.Contains("Leipzig", TextOf("UI/RescueMenu/Window/Text"));
        Assert.Equal("支付 " + 500f.MoneyStr(), TextOf("UI/RescueMenu/Window/Yes/Text"));
        Tap("UI/RescueMenu/Window/Yes");
        // Paying moves the truck exactly onto the spawn point and charges 500.
        Assert.Equal((leipzig, 4500f), (Truck.transform.position, Prefs.Money));
        Assert.Equal((1f, 0.02f), (Time.timeScale, Time.fixedDeltaTime));
        Assert.False(On("UI/RescueMenu"));

        Truck.transform.position = leipzig + new Vector3(300, 0, 200);
        Tap(D + "Tow Button");
        // Video rescues without charging, so Money stays at the 4500 left by the first rescue.
        Tap("UI/RescueMenu/Window/Video");
        Assert.Equal((leipzig, 4500f), (Truck.transform.position, Prefs.Money));
    }

    [Fact]
    public void RescueWithATrailerPutsBothOnTheNearestRoutePoint()
    {
        Hitched();
        Drive();
        Transform point = Obj("NavigationPath/BerlinToLeipzig(Clone)/CP1").transform;
        // 3 m below CP1 and about 22 m off it to the side.
        Truck.transform.position = point.position + new Vector3(20, -3, 10);
        Tap(D + "Tow Button");
        Assert.Contains("road", TextOf("UI/RescueMenu/Window/Text"));
        Tap("UI/RescueMenu/Window/Yes");
        Host.Frame();
        // The truck lands on CP1 lowered by 3 m, within three decimals.
        Assert.Equal(0f, Vector3.Distance(point.position - new Vector3(0, 3, 0), Truck.transform.position), 3);
        Vector3 ahead = Obj("NavigationPath/BerlinToLeipzig(Clone)/CP2").transform.position - point.position;
        // The truck faces CP2 within 1 degree. The trailer gets the same rotation, and its hitch
        // point coincides with the truck's.
        Assert.Equal(0f, Vector3.Angle(ahead, Truck.transform.forward), 1);
        Assert.Equal(Truck.transform.rotation.eulerAngles, Trailer.rotation.eulerAngles);
        Assert.Equal(0f, Vector3.Distance(Truck.transform.Find("Static/ConnectPoint").position, Trailer.Find("Static/ConnectPoint").position), 3);
        // The trailer's joint is reattached to the truck's body, and the rescue costs 500.
        Assert.Same(Truck.GetComponent<Rigidbody>(), Trailer.GetComponent<ConfigurableJoint>().connectedBody);
        Assert.Equal(4500, Prefs.Money);
    }
}
