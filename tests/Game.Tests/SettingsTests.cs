/*
 * Tests the settings panel. Click and Slide change a control's Toggle or Slider the way a tap
 * does, and the control's SettingMenuButtons then updates both the engine and Prefs. Checks cover
 * the quality level and shaders, the screen size, listener volume, the sun's shadows, the camera's
 * post-processing profile, the sky, the driving controls and the gear mode. The last test confirms
 * that saved choices come back after Restart.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.PostProcessing;
using Xunit;

// The settings controls, each calling its SettingMenuButtons.OnClicked through its Toggle/Slider event;
// each choice set is one toggle group.
public class SettingsTests : GameTest
{
    static SettingMenuButtons Setting(string b) => Get<SettingMenuButtons>("UI/SettingsPanel/" + b);
    // Switches the toggle on, as a tap does; its group switches the set's other toggles off.
    static void Click(string b) => Setting(b).GetComponent<Toggle>().isOn = true;
    /// <summary>
    /// Sets the slider value, which raises its value-changed event.
    /// </summary>
    static void Slide(string b, float v) => Setting(b).GetComponent<Slider>().value = v;
    /// <summary>
    /// The driven truck's body material, whose shader and keywords follow the quality setting.
    /// </summary>
    static Material Body => Truck.transform.Find("Chassis/Body").GetComponent<MeshRenderer>().sharedMaterial;
    static TOD_Sky Sky => Get<TOD_Sky>("Assets/Sky Dome");
    /// <summary>
    /// The main camera has no PostProcessingBehaviour until colour grading or bloom is switched on,
    /// so this throws before that.
    /// </summary>
    static PostProcessingProfile Profile => Camera.main.GetComponent<PostProcessingBehaviour>().profile;
    static float Exposure => Profile.colorGrading.settings.basic.postExposure;
    static LightShadows Shadows => Get<Light>("Assets/Sky Dome/Light").shadows;

    // Traffic car, traffic truck, its trailer's part, the job trailer's load, the road.
    static string[] Shaders() => new[] { "TrafficCarsContainer/Car/Chassis", "TrafficCarsContainer/Lorry/Chassis",
        "TrafficCarsContainer/Lorry/Container(Clone)/Chassis/Box", "Truck/Container/Chassis/Body/Load" }
        .Select(p => Get<MeshRenderer>(p).sharedMaterial.shader.name).Append(Get<WeatherTs>("Assets/Weather").RoadMaterials[0].shader.name).ToArray();

    [Fact]
    public void QualityLowMediumHighSetLevelShadersKeywordsAndPrefs()
    {
        Random.InitState(1); // the traffic truck draws a trailer
        // Seeds an active Container job so the load material listed by Shaders exists.
        Prefs.Job.JobID = 1; Prefs.Job.Name = "Container"; Prefs.Job.From = "Berlin"; Prefs.Job.To = "Leipzig";
        StartGame();

        Click("QualityLow");
        Assert.Equal((0, "Standard (Specular setup)", true, 0f, "Low"), (QualitySettings.GetQualityLevel(), Body.shader.name,
            Body.IsKeywordEnabled("_SPECULARHIGHLIGHTS_OFF"), Body.GetFloat("_SpecularHighlights"), Prefs.Quality));
        // Low sets level 0, a specular body shader with highlights off, and cheaper traffic and
        // road shaders. The traffic trailer part stays Standard.
        Assert.Equal(new[] { "Legacy Shaders/Diffuse", "Standard", "Legacy Shaders/Diffuse", "Mobile/Diffuse", "Mobile/Diffuse" }, Shaders());
        Click("QualityMedium");
        // Medium sets level 3, turns the highlights back on and uses Standard shaders, with the
        // specular shader on the road.
        Assert.Equal((3, false, 1f, "Medium"), (QualitySettings.GetQualityLevel(), Body.IsKeywordEnabled("_SPECULARHIGHLIGHTS_OFF"), Body.GetFloat("_SpecularHighlights"), Prefs.Quality));
        Assert.Equal(new[] { "Standard", "Standard", "Standard", "Standard", "Standard (Specular setup)" }, Shaders());
        Click("QualityLow");
        // Choosing Low again switches the Medium toggle off through its group.
        Assert.Equal((0, "Low", false), (QualitySettings.GetQualityLevel(), Prefs.Quality, Setting("QualityMedium").GetComponent<Toggle>().isOn));
        Click("QualityHigh");
        // High sets level 6 with the same shaders as Medium.
        Assert.Equal((6, false, 1f, "High"), (QualitySettings.GetQualityLevel(), Body.IsKeywordEnabled("_SPECULARHIGHLIGHTS_OFF"), Body.GetFloat("_SpecularHighlights"), Prefs.Quality));
        Assert.Equal(new[] { "Standard", "Standard", "Standard", "Standard", "Standard (Specular setup)" }, Shaders());
    }

    [Fact]
    public void ResolutionScalesTheStoredNativeSizeOrbitSpeedsAndSteeringWheel()
    {
        StartGame();
        var orbit = Camera.main.GetComponent<VehicleCameraController>().mouseOrbit;
        var wheel = Obj("UI/Controls/SteeeringWheel/Steering Wheel").transform;
        // The wheel's native x is stored as 320 before any resolution change.
        Assert.Equal(320, PlayerPrefs.GetFloat("steerx", 0));
        Click("Res50");
        // Res50 halves 1920×1080 to 960×540 and doubles the orbit speed ratio. The wheel's x
        // becomes 320 × 0.5 = 160, and 2 is saved.
        Assert.Equal((960, 540, 2f, 2f, 160f, 2f), (Screen.width, Screen.height, orbit._horizontalSpeed / orbit.horizontalSpeed, orbit._verticalSpeed / orbit.verticalSpeed, wheel.position.x, Prefs.Resolution));
        Click("Res100");
        // Res100 restores the sizes, with the wheel scaled from the stored 320 and not from 160.
        Assert.Equal((1920, 1080, 1f, 320f), (Screen.width, Screen.height, orbit._horizontalSpeed / orbit.horizontalSpeed, wheel.position.x));
    }

    [Fact]
    public void SoundAndShadowsSetListenerVolumeSunShadowsAndPrefs()
    {
        StartGame();
        Slide("Sound", 0.3f);
        Assert.Equal((0.3f, 0.3f), (AudioListener.volume, Prefs.Audio));
        Click("ShadowOff");
        Assert.Equal((LightShadows.None, "Off"), (Shadows, Prefs.Shadows));
        Click("ShadowOn");
        // ShadowOn gives hard shadows. Turning shadows off again returns them to None.
        Assert.Equal((LightShadows.Hard, "On"), (Shadows, Prefs.Shadows));
        Click("ShadowOff");
        Assert.Equal((LightShadows.None, "Off"), (Shadows, Prefs.Shadows));
    }

    [Fact]
    public void ColourGradingAndBloomAddThePostEffectsAndFollowDayAndNight()
    {
        StartGame();
        Assert.Null(Camera.main.GetComponent<PostProcessingBehaviour>());
        Click("ColorOn");
        Click("BloomOn");
        // With both effects on, exposure starts at 0 and the sky switches to HDR.
        Assert.Equal((true, true, true, true, 0f, TOD_ColorRangeType.HDR), (Prefs.ColorGrading, Prefs.Bloom, Profile.colorGrading.enabled, Profile.bloom.enabled, Exposure, Sky.ColorRange));

        // Dusk: exposure follows the sky's blend value; night: 1.5, bloom and the sun off; day again: 0, both on.
        Sky.Cycle.Hour = 17.75f;
        // Runs just over a second so the sky-following update applies.
        Host.Run(1.1f);
        // Exposure is 1.5 − 1.5 × LerpValue. For example, LerpValue 0.8 gives 0.3, inside the
        // 0.2..0.6 range.
        Assert.Equal(1.5f - 1.5f * Sky.LerpValue, Exposure, 2);
        Assert.InRange(Exposure, 0.2f, 0.6f);
        Sky.Cycle.Hour = 21;
        Host.Run(1.1f);
        Assert.Equal((1.5f, false, false), (Exposure, Profile.bloom.enabled, Sky.Components.LightSource.enabled));
        Sky.Cycle.Hour = 12;
        Host.Run(1.1f);
        Assert.Equal((0f, true, true), (Exposure, Profile.bloom.enabled, Sky.Components.LightSource.enabled));

        Click("ColorOff");
        // Turning colour grading off returns the sky to LDR.
        Assert.Equal((false, TOD_ColorRangeType.LDR), (Profile.colorGrading.enabled, Sky.ColorRange));
        Click("BloomOff");
        // The component is removed once both effects are off. The check follows a frame.
        Host.Frame();
        Assert.False(Prefs.ColorGrading || Prefs.Bloom);
        Assert.Null(Camera.main.GetComponent<PostProcessingBehaviour>());

        // A camera that already carries the component gets the effects on it.
        Camera.main.gameObject.AddComponent<PostProcessingBehaviour>();
        Click("BloomOn");
        Assert.True(Profile.bloom.enabled);
    }

    [Fact]
    public void ControllerSensitivityGearAndTimeControls()
    {
        StartGame();
        Click("ControllerSteer");
        // Steer saves 2 and shows the steering wheel. Tilt saves 1, and Button saves 0 and hides
        // the wheel.
        Assert.Equal((2, true), (Prefs.Controller, Obj("UI/Controls/SteeeringWheel").activeSelf));
        Click("ControllerTilt");
        Assert.Equal(1, Prefs.Controller);
        Click("ControllerButton");
        Assert.Equal((0, false), (Prefs.Controller, Obj("UI/Controls/SteeeringWheel").activeSelf));
        Slide("Sensitivity", 0.4f);
        // Sensitivity goes to the mobile buttons, Prefs and the steering wheel.
        Assert.Equal((0.4f, 0.4f, 0.4f), (Get<RCC_MobileButtons>("UI/Controls").sensitivity, Prefs.Sensitivity, Get<SteeringWheel>("UI/Controls/SteeeringWheel/Steering Wheel").sensitivity));

        Click("GearManual");
        // Manual turns off automatic gears and swaps the Gear control for ManualGear. Automatic
        // reverses both.
        Assert.Equal((false, false, true, "Manual"), (Truck.automaticGear, Obj("UI/Controls/Gear").activeSelf, Obj("UI/Controls/ManualGear").activeSelf, Prefs.Gear));
        Click("GearAutomatic");
        Assert.Equal((true, true, false, "Auto"), (Truck.automaticGear, Obj("UI/Controls/Gear").activeSelf, Obj("UI/Controls/ManualGear").activeSelf, Prefs.Gear));

        float hour = Sky.Cycle.Hour;
        Tap("UI/SettingsPanel/Time");
        // The Time button moves the sky's hour forward by one, compared to three decimals.
        Assert.Equal(hour + 1, Sky.Cycle.Hour, 3);
    }

    [Fact]
    public void ToggleOffOrNoTriggerChangesNothingAndTheNextStartLoadsWhatWasSaved()
    {
        StartGame();
        foreach (var b in new[] { "QualityLow", "ShadowOff", "GearManual" })
        {
            // With triggerChange off, switching a toggle on changes nothing. With it back on,
            // switching the toggle off changes nothing either.
            Setting(b).triggerChange = false;
            Click(b);
            Setting(b).triggerChange = true;
            Setting(b).GetComponent<Toggle>().isOn = false;
        }
        Setting("Sound").triggerChange = false;
        Slide("Sound", 0.2f);
        // Neither path wrote Prefs, so quality and shadows stay empty, gear stays Auto and the
        // volume stays 1.
        Assert.Equal(("", "", "Auto", 1f), (Prefs.Quality, Prefs.Shadows, Prefs.Gear, AudioListener.volume));

        foreach (var b in new[] { "QualityLow", "Res50", "ShadowOff", "ColorOn", "ControllerTilt", "GearManual" })
            Click(b);
        Slide("Sensitivity", 0.6f);
        Setting("Sound").triggerChange = true;
        Slide("Sound", 0.5f);
        // The quality level is forced to 6 before Restart, so after the restart a level of 0 can
        // only come from the saved choice.
        QualitySettings.SetQualityLevel(6);
        Restart();

        Assert.Equal((0, 960, "Mobile/Diffuse", LightShadows.None, true), (QualitySettings.GetQualityLevel(), Screen.width,
            Get<WeatherTs>("Assets/Weather").RoadMaterials[0].shader.name, Shadows, Profile.colorGrading.enabled));
        // The saved manual gear restores manual driving, the ManualGear control and its Down
        // button's position.
        Assert.Equal((false, true, new Vector2(-119.1f, 121.2f)), (Truck.automaticGear, Obj("UI/Controls/ManualGear").activeSelf, Get<RectTransform>("UI/Controls/ManualGear/Down").anchoredPosition));
        Assert.Equal((0.5f, 0.6f), (AudioListener.volume, Get<RCC_MobileButtons>("UI/Controls").sensitivity));
    }
}
