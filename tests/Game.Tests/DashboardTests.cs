/*
 * Dashboard and control tests, plus helpers that DamageTests imports through using static. Hitched
 * prepares a saved job with a trailer, Drive loads the game and starts the engine, and On reports
 * whether a UI path is visible. Speed sets the truck's velocity from a km/h value for one frame.
 * The light checks read each object's own active flag on the truck and the trailer. Most tests tap
 * a button, advance simulated time with Host.Run or Host.Frame, and then compare labels, colours,
 * light objects and saved prefs.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DashboardTests : GameTest
{
    const string D = "UI/DashBoard/";

    // A saved game with a CurtainSide hitched on a Berlin -> Leipzig job.
    internal static void Hitched()
    {
        // Job 1 with a CurtainSide trailer from Berlin to Leipzig. The rescue test relies on this
        // route's BerlinToLeipzig points.
        Prefs.Job.JobID = 1; Prefs.Job.Name = "CurtainSide"; Prefs.Job.From = "Berlin"; Prefs.Job.To = "Leipzig";
        // Marks the trailer as attached, so the game loads it already hitched.
        Prefs.IsTrailerContacted = true;
    }

    // Loads the game with 5000 in the bank and taps the intro's start-engine button.
    internal static void Drive()
    {
        // Prefs are set before StartGame so that the game loads with these values.
        Prefs.Money = 5000;
        StartGame();
        Tap("UI/StartEngine");
        // Gives the start-up 3 s of simulated time to play out before the test acts.
        Host.Run(3);
    }

    static void Speed(float kmh)
    {
        // Velocity is in m/s, so km/h is divided by 3.6: 36 km/h gives 10 m/s. One frame lets the
        // dashboard read the new speed.
        Truck.GetComponent<Rigidbody>().velocity = Truck.transform.forward * (kmh / 3.6f);
        Host.Frame();
    }

    /// <summary>
    /// Alpha 200 of 255 is the alpha the compared button colours are expected to have.
    /// </summary>
    static Color C(byte r, byte g, byte b) => new Color32(r, g, b, 200);
    /// <summary>
    /// Uses activeInHierarchy, so a child under a hidden parent counts as off.
    /// </summary>
    internal static bool On(string path) => Obj(path).activeInHierarchy;
    /// <summary>
    /// Uses activeSelf, which reads only the object's own flag and ignores its parents' state.
    /// </summary>
    static bool TruckOn(string path) => Truck.transform.Find(path).gameObject.activeSelf;
    static bool TrailerOn(string path) => GameObject.FindWithTag("Trailer").transform.Find(path).gameObject.activeSelf;
    /// <summary>
    /// True only if the light is on for both truck and trailer; each trailer check finds the
    /// trailer by its tag.
    /// </summary>
    static bool Both(string path) => TruckOn(path) && TrailerOn(path);
    static bool Others() => On("UI/OtherButtons/Wiper") && On("UI/OtherButtons/Hazard") && On("UI/OtherButtons/StartEngine");

    // Runs up to one blink (0.6 s) until the truck's light is lit.
    static bool Lit(string path)
    {
        // Stops as soon as the light is on. If 36 frames pass without it, the final check returns
        // false.
        for (int i = 0; i < 36 && !TruckOn(path); i++)
            Host.Frame();
        return TruckOn(path);
    }

    [Fact]
    public void CameraCyclesModesAndTheInsideViewUsesTheInsideLabels()
    {
        Drive();
        // At 36 km/h the inside labels should read "36" and gear D5.
        Speed(36);
        Tap(D + "Change Camera Button");
        Host.Run(0.2f);
        // The first tap selects mode 1, saves it in Prefs.Camera and switches to the inside view.
        Assert.Equal(("1/3", 1), (TextOf(D + "Change Camera Button/Text"), Prefs.Camera));
        Assert.Equal(("36", "D5"), (TextOf(D + "InCam/Speed"), TextOf(D + "InCam/Gear")));
        Assert.True(Camera.main.GetComponent<Init>().isInside);

        Tap(D + "Change Camera Button");
        Assert.Equal("2/3", TextOf(D + "Change Camera Button/Text"));
        // The third tap reaches mode 3 before the truck speeds up to 54.
        Tap(D + "Change Camera Button");
        Speed(54);
        Host.Run(0.2f);
        Assert.Equal(("3/3", 3), (TextOf(D + "Change Camera Button/Text"), Prefs.Camera));
        // In mode 3 the RPM label follows the new 54, while the InCam label keeps its last inside
        // reading of 36.
        Assert.Equal(("54", "36"), (TextOf(D + "RPM/Speed"), TextOf(D + "InCam/Speed")));
    }

    [Fact]
    public void HeadlightsGoLowHighOffOnTruckTrailerAndTopItem()
    {
        Hitched();
        // Fits top item 1, so its light under Chassis/Head/Upgrade/Top joins the checks in lit.
        Prefs.TruckTopItem = 1;
        Drive();
        const string H = "Chassis/Lights/HeadLight", B = "Chassis/Lights/Brake";
        var projector = Truck.transform.Find(H + "/Projector").GetComponent<Projector>();
        var glass = Truck.transform.Find(H + "/Head").GetComponent<MeshRenderer>().sharedMaterial;
        var button = Get<Image>(D + "Headlights Button");
        // Lit requires the headlight, the brake lights on truck and trailer, and the top item's
        // light to be on together.
        bool lit() => TruckOn(H) && Both(B) && Truck.transform.Find("Chassis/Head/Upgrade/Top/1(Clone)/Light").gameObject.activeSelf;

        Tap(D + "Headlights Button");
        // Low beam: projector reach 50, a 70 degree field, glass at alpha 0.3 and a green button.
        Assert.Equal((50f, 70f, 0.3f), (projector.farClipPlane, projector.fieldOfView, glass.color.a));
        Assert.True(lit());
        Assert.Equal(Color.green, button.color);

        Tap(D + "Headlights Button");
        // High beam raises these to 90 and 80 degrees with opaque glass and a cyan button.
        Assert.Equal((90f, 80f, 1f), (projector.farClipPlane, projector.fieldOfView, glass.color.a));
        Assert.True(lit() && Truck.highBeamHeadLightsOn);
        Assert.Equal(Color.cyan, button.color);

        // The third tap turns off the headlights and the brake lights on both vehicles, and
        // whitens the button.
        Tap(D + "Headlights Button");
        Assert.False(TruckOn(H) || TruckOn(B) || TrailerOn(B));
        Assert.False(Truck.lowBeamHeadLightsOn || Truck.highBeamHeadLightsOn);
        Assert.Equal(Color.white, button.color);
    }

    [Fact]
    public void IndicatorsBlinkOnTruckAndTrailerAndCancel()
    {
        const string L = "Chassis/Lights/IndicatorLeft", R = "Chassis/Lights/IndicatorRight";
        Hitched();
        Drive();
        var blinker = Truck.transform.Find("Sounds/Blinker");
        Tap(D + "LeftIndicator");
        // The blinker sound starts together with the first lit phase.
        Assert.True(Both(L) && blinker.gameObject.activeSelf && blinker.GetComponent<AudioSource>().isPlaying);
        // At 0.55 s the light is in its dark phase on both vehicles.
        Host.Run(0.55f);
        Assert.False(TruckOn(L) || TrailerOn(L));
        // By 5.05 s a single indicator has cancelled itself: the sound object is off and the
        // button is plain white again.
        Host.Run(4.5f);
        Assert.False(blinker.gameObject.activeSelf || TruckOn(L));
        Assert.Equal(C(255, 255, 255), Get<Image>(D + "LeftIndicator").color);

        // Another button switches side, the same again cancels; the hazard lights keep blinking.
        Tap(D + "LeftIndicator");
        // Right replaces left. After 1.2 s the right side blinks on both vehicles and the left
        // stays dark.
        Tap(D + "RightIndicator");
        Host.Run(1.2f);
        Assert.True(Both(R) && !TruckOn(L));
        Tap(D + "RightIndicator");
        Host.Run(1);
        Assert.False(blinker.gameObject.activeSelf || TruckOn(R));
        Tap("UI/OtherButtons");
        Tap("UI/OtherButtons/Hazard");
        // The hazards keep blinking past the 5 s point where a single indicator stopped. Lit waits
        // out a dark phase before checking.
        Host.Run(6);
        Assert.True(Lit(L) && TruckOn(R) && blinker.gameObject.activeSelf);
    }

    [Fact]
    public void WipersCycleSpeedsAndHideAtTheEndOfASweep()
    {
        Drive();
        var wiper = Truck.transform.Find("Chassis/Head/Interior/Wiper/Wiper1");
        // The wiper sound plays on the weather audio source, and its pitch follows the wiper
        // speed.
        var sound = Get<AudioSource>("Assets/Weather");
        Tap("UI/OtherButtons");
        Tap("UI/OtherButtons/Wiper");
        Host.Run(1);
        Assert.True(wiper.gameObject.activeSelf && sound.isPlaying);
        // Speed 1 runs both the animation and the sound at 0.7 and tints the button green.
        Assert.Equal((0.7f, 0.7f), (wiper.GetComponent<Animator>().speed, sound.pitch));
        Assert.Equal(C(102, 255, 41), Get<Image>("UI/OtherButtons/Wiper").color);
        Tap("UI/OtherButtons/Wiper");
        Host.Run(1);
        // The second tap gives full speed, 1 for both.
        Assert.Equal((1f, 1f), (wiper.GetComponent<Animator>().speed, sound.pitch));

        // The third tap switches off: the button turns white and the sound stops at once, but the
        // blade stays until its sweep ends.
        Tap("UI/OtherButtons/Wiper");
        Host.Run(1);
        Assert.Equal(C(255, 255, 255), Get<Image>("UI/OtherButtons/Wiper").color);
        Assert.False(sound.isPlaying);
        Host.Run(1); // the sweep's end hides it
        Assert.False(wiper.gameObject.activeSelf);

        // Two taps within one tick go straight to speed 2; the next tap still switches them off.
        Tap("UI/OtherButtons/Wiper");
        Tap("UI/OtherButtons/Wiper");
        Host.Run(1);
        // A pitch of 1 means speed 2 was reached from off within one tick.
        Assert.Equal(1f, sound.pitch);
        Tap("UI/OtherButtons/Wiper");
        // One more tap from speed 2 turns the wipers off, and 2 s lets the last sweep finish.
        Host.Run(2);
        Assert.False(sound.isPlaying || wiper.gameObject.activeSelf);
    }

    [Fact]
    public void OtherButtonsShowAndHideAndStartStopTogglesTheEngine()
    {
        Drive();
        Tap("UI/OtherButtons");
        Assert.True(Others());
        // StartEngine toggles: the first tap stops the engine and the second starts it.
        Tap("UI/OtherButtons/StartEngine");
        Assert.False(Truck.engineRunning);
        Tap("UI/OtherButtons/StartEngine");
        Assert.True(Truck.engineRunning);
        // Tapping the group button again hides all three buttons.
        Tap("UI/OtherButtons");
        Assert.False(On("UI/OtherButtons/Wiper") || On("UI/OtherButtons/Hazard") || On("UI/OtherButtons/StartEngine"));
    }

    [Fact]
    public void GearFlipsReverseAndDriveAndManualGearsShift()
    {
        const string Rev = "Chassis/Lights/Reverse";
        Hitched();
        Drive();
        // The Gear button flips D to R. The reverse sound and the reverse lights on both vehicles
        // come on immediately.
        Tap("UI/Controls/Gear");
        Assert.Equal("R", TextOf("UI/Controls/Gear/Text"));
        Assert.True(TruckOn("Sounds/Reverse") && Both(Rev));
        Host.Run(0.1f);
        // The dashboard shows N briefly before R, and direction is -1 by 0.6 s.
        Assert.Equal("N", TextOf(D + "RPM/Gear"));
        Host.Run(0.5f);
        Assert.Equal((-1, "R"), (Truck.direction, TextOf(D + "RPM/Gear")));
        Tap("UI/Controls/Gear");
        Host.Run(0.5f);
        // Back in drive, the dashboard shows D2 and the reverse sound and lights go off.
        Assert.Equal(("D", "D2"), (TextOf("UI/Controls/Gear/Text"), TextOf(D + "RPM/Gear")));
        Assert.False(TruckOn("Sounds/Reverse") || TruckOn(Rev) || TrailerOn(Rev));

        // Selects the manual gearbox; Restart reloads the game so the setting takes effect.
        Prefs.Gear = "Manual";
        Restart();
        Tap("UI/Controls/ManualGear/Up");
        Host.Run(0.5f);
        Assert.Equal("D5", TextOf(D + "RPM/Gear"));
        Tap("UI/Controls/ManualGear/Down");
        Host.Run(0.5f);
        // The second Down reaches reverse.
        Tap("UI/Controls/ManualGear/Down");
        Assert.True(TruckOn("Sounds/Reverse") && Both(Rev));
        Host.Run(0.5f);
        Assert.Equal((-1, "R"), (Truck.direction, TextOf(D + "RPM/Gear")));
        // Up from reverse gives direction 1 and turns off the reverse lights and sound.
        Tap("UI/Controls/ManualGear/Up");
        Host.Run(0.5f);
        Assert.Equal(1, Truck.direction);
        Assert.False(TruckOn("Sounds/Reverse") || TruckOn(Rev) || TrailerOn(Rev));
    }

    [Fact]
    public void CruiseControlHoldsAbove60AndFlashesRedOtherwise()
    {
        Drive();
        var cc = Get<Image>("UI/Controls/CC/CC");
        var controls = Get<RCC_MobileButtons>("UI/Controls");
        // At 50 km/h the tap is refused and the icon flashes red, returning to white within 0.6 s.
        Speed(50);
        Tap("UI/Controls/CC/CC");
        Assert.False(Truck.isCCOn);
        Assert.Equal(C(255, 0, 0), cc.color);
        Host.Run(0.6f);
        Assert.Equal(C(255, 255, 255), cc.color);

        Speed(91);
        Tap("UI/Controls/CC/CC");
        Assert.True(Truck.isCCOn);
        Assert.Equal(C(102, 255, 41), cc.color);
        // The held input is speed over 130: 91/130 = 0.7.
        Assert.Equal(91 / 130f, controls.ccInput, 3);
        Speed(72);
        Host.Run(3.1f);
        // After 3.1 s at 72 km/h the input reads 72/130 ≈ 0.554.
        Assert.Equal(72 / 130f, controls.ccInput, 3);

        // Off and on again: still one nudge of 0.03 per 3 s.
        Tap("UI/Controls/CC/CC");
        Assert.False(Truck.isCCOn);
        Assert.Equal(C(255, 0, 0), cc.color);
        Host.Run(1);
        Tap("UI/Controls/CC/CC");
        Speed(76);
        Host.Run(3.1f);
        // After 3.1 s at 76 km/h the expected input is 72/130 − 0.03 ≈ 0.524.
        Assert.Equal(72 / 130f - 0.03f, controls.ccInput, 3);
    }

    [Fact]
    public void DisplayShowsSpeedGearNeedlesClockFuelAndRescuesOver250()
    {
        Drive();
        // 85 km/h shows gear D10 and puts the km/h needle at 0 degrees.
        Speed(85);
        Host.Run(0.2f);
        Assert.Equal(("85", "D10"), (TextOf(D + "RPM/Speed"), TextOf(D + "RPM/Gear")));
        Assert.Equal(0f, Obj(D + "RPM/KmhNeedle").transform.eulerAngles.z, 1);
        // The RPM needle angle is 100 − rpm/70, wrapped into 0..360. At 1400 rpm that is 80
        // degrees; at 8400 rpm it is −20, read as 340.
        Assert.Equal(Mathf.Repeat(100 - Truck.engineRPM / 70, 360), Obj(D + "RPM/Needle").transform.eulerAngles.z, 1);
        // 280 km/h is over 250, which sets off the rescue checked below.
        Speed(280);
        Host.Run(5);
        var sky = Object.FindObjectOfType<TOD_Sky>();
        // The clock label is the sky cycle's hour followed by a colon and two minute digits.
        Assert.Matches("^" + (int)sky.Cycle.Hour + @":\d\d$", TextOf(D + "BottomBg/Hour"));
        Assert.True(Get<Image>(D + "Fuel/Radial").fillAmount < 1);
        // the free rescue took the truck back to Berlin
        Assert.Equal(Obj("Areas/SpawnPoints/Berlin/TruckSpawn").transform.position, Truck.transform.position);
        // Money is untouched because this rescue charged nothing.
        Assert.Equal(5000, Prefs.Money);

        // In miles per hour the label reads past 199 too.
        RCC_Settings.Instance.units = RCC_Settings.Units.MPH;
        Restart();
        Speed(330);
        Host.Run(0.2f);
        Assert.Equal("204", TextOf(D + "RPM/Speed"));
    }

    [Fact]
    public void LowFuelWarnsThenRunsOutAndThePaidRefuelRestartsUntilTheNextEmptyTank()
    {
        Drive();
        var gauge = Get<Image>(D + "Fuel/Radial");
        gauge.fillAmount = 0.2f; // as if burnt
        Host.Run(3);
        // A tank at 20 % raises the low-fuel warning within 3 s.
        Assert.Equal("低燃油！", TextOf(D + "Fuel/Message/Image/Text"));

        // Near empty, the run-out overlay replaces the warning, the engine stops and StartEngine
        // cannot restart it.
        gauge.fillAmount = 0.005f;
        Host.Run(6);
        Assert.True(On(D + "Fuel/FuelRunOut"));
        Assert.False(On(D + "Fuel/Message") || Truck.engineRunning);
        Tap("UI/OtherButtons");
        Tap("UI/OtherButtons/StartEngine"); // no restart while out of fuel
        Assert.False(Truck.engineRunning);

        Tap(D + "Fuel/FuelRunOut");
        // The price is the missing fraction times 1080, truncated, plus 500. At a fill of 0.005
        // that is 1074 + 500 = 1574.
        int cost = (int)((1 - gauge.fillAmount) * 1080d) + 500;
        Assert.Equal("支付 " + TsTools.MoneyStr(cost), TextOf("UI/RepairGas/Bg/Pay/Text"));
        Tap("UI/RepairGas/Bg/Pay");
        // Paying refills both the dial and the saved Fuel and restarts the engine.
        Assert.Equal(5000 - cost, Prefs.Money);
        Assert.Equal((1f, 1f), (gauge.fillAmount, Prefs.Fuel));
        Assert.True(Truck.engineRunning);
        Assert.False(On("UI/RepairGas") || On(D + "Fuel/FuelRunOut"));

        Host.Run(6); // the gauge is read every 70 ticks (about 5.6 s here); the next empty tank warns and runs out again
        gauge.fillAmount = 0.2f;
        Host.Run(6);
        Assert.True(On(D + "Fuel/Message"));
        gauge.fillAmount = 0.005f;
        Host.Run(6);
        Assert.True(On(D + "Fuel/FuelRunOut") && !Truck.engineRunning);
    }

    [Fact]
    public void QuitSavesTurnsTheAdOffAndLoadsWelcome()
    {
        Drive();
        Speed(36);
        Host.Run(1);
        Tap("UI/Pause");
        Tap("UI/Menu/Navigation/Jobs/Tabs/Settings");
        // Quit turns the settings ad off, saves the truck position and loads the welcome scene,
        // whose Play object exists one frame later.
        Tap("UI/SettingsPanel/Quit");
        Assert.False(Get<OnSettingsEnable>("UI/SettingsPanel").showAd);
        Assert.Equal(Truck.transform.position, Prefs.LastPosition);
        Host.Frame();
        Assert.NotNull(Obj("UI/Play"));
    }
}
