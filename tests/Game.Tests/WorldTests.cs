/*
 * Exercises the world systems around the truck. That covers the rain cycle and its effect on sky,
 * fog, road gloss and wiper; traffic switching detail by distance, steering, braking, signalling
 * and crashing; ground splats swapping materials under the truck; terrain texture lookups; the
 * looping audio fade; two spline generator helpers; and the TsTools formatters. Most tests start
 * the game scene, then shorten timers or move objects directly so that each change shows within a
 * few seconds of Host.Run. Others build their own GameObjects.
 */
using System.Linq;
using UnityEngine;
using DigitalRuby.RainMaker;
using FluffyUnderware.Curvy.Generator;
using LostPolygon.SwiftShadows;
using Xunit;

// Weather, traffic and the small parts.
public class WorldTests : GameTest
{
    /// <summary>
    /// Reads the child's own active flag. A child under an inactive parent still counts as shown.
    /// </summary>
    static bool Active(Transform t, string path) => t.Find(path).gameObject.activeSelf;
    static TSSimpleCar2 Traffic(string name) => Get<TSSimpleCar2>("TrafficCarsContainer/" + name);

    [Fact]
    public void RainStartsFadesInLastsFadesOutAndDrawsTheNextSpell()
    {
        StartGame();
        var w = Get<WeatherTs>("Assets/Weather");
        var sky = Get<TOD_Sky>("Assets/Sky Dome");
        var rain = Obj("Assets/Rain").GetComponent<RainScript>();
        var road = w.RoadMaterials[0];
        Transform wiper = Truck.transform.Find("Chassis/Head/Interior/Wiper");
        // These are the four visible signs of rain: the rain object, its lightning child, and the
        // wiper's two rain overlays.
        bool[] Shown() => new[] { rain.gameObject.activeSelf, Active(rain.transform, "Ligtning"), Active(wiper, "Rain"), Active(wiper, "Rain2") };
        float coverage = sky.Clouds.Coverage;
        w.rainMinute = 0.05f; // 3 s
        w.rainMinuteMin = w.rainMinuteMax = 0.6f;
        // Min and max are equal, so every later spell waits 0.6 min and lasts 0.1 min.
        w.durationMin = w.durationMax = 0.1f;

        Host.Run(2);
        Assert.False(rain.gameObject.activeSelf);
        Host.Run(2);
        Assert.All(Shown(), Assert.True);
        Host.Run(10);
        float v = rain.RainIntensity;
        // After ten seconds of fade-in, the intensity has settled between 0.2 and 0.7, and each
        // effect follows it.
        Assert.InRange(v, 0.2f, 0.7f);
        Assert.Equal((v, v, v), (Obj("Assets/Rain/Ligtning").GetComponent<Ligtning>().rainIntensity, sky.Atmosphere.Fogginess, wiper.Find("Rain").GetComponent<MeshRenderer>().sharedMaterial.color.a));
        // For example, at v = 0.5 the coverage rises by 0.25, the fog end drops from 1000 to 700,
        // and the road gloss goes from 0.7 to 0.8.
        Assert.Equal(coverage + v * 0.5f, sky.Clouds.Coverage, 4);
        Assert.Equal(1000 - v * 600, RenderSettings.fogEndDistance, 2);
        Assert.Equal(0.7f + v * 0.2f, road.GetFloat("_GlossMapScale"), 4);

        w.timer = 600; // past the first spell's duration (2 to 5 minutes)
        Host.Run(2);
        Assert.True(rain.RainIntensity < v && rain.gameObject.activeSelf);
        Assert.Equal(0.6f, w.rainMinute); // the next spell's times are drawn
        // The 28 s fade-out brings every effect back to its dry value: fog end 1000, the starting
        // coverage and gloss 0.7.
        Host.Run(28);
        Assert.All(Shown(), Assert.False);
        Assert.Equal((1000f, coverage, 0.7f), (RenderSettings.fogEndDistance, sky.Clouds.Coverage, road.GetFloat("_GlossMapScale")));

        // The next spell: dry for 0.6 min, rain for 0.1 min, then it fades out.
        Host.Run(8);
        Assert.All(Shown(), Assert.True);
        Host.Run(8);
        float peak = rain.RainIntensity;
        Host.Run(2);
        Assert.True(rain.RainIntensity < peak);
    }

    [Fact]
    public void TrafficTruckDrivesWithATrailerSwitchesNearAndFarBlinksAndCrashes()
    {
        Random.InitState(1); // the traffic truck draws a trailer
        StartGame();
        var lorry = Traffic("Lorry");
        Transform t = lorry.transform, trailer = lorry.trailer.transform;
        var ai = lorry.GetComponent<TSTrafficAI>();
        var body = lorry.GetComponent<Rigidbody>();
        Assert.Equal(("Container(Clone)", t, 4, trailer), (trailer.name, trailer.parent, lorry.trailerWheels.Length, ai.trailer));

        // 190 m from the player: far, and the AI drives it north.
        float z = t.position.z;
        Host.Run(2);
        Assert.True(t.position.z > z + 10);
        Assert.False(Active(t, "Wheels") || Active(t, "Lights") || Active(t, "Player Sensor") || Active(trailer, "Wheel") || t.Find("Shadow").GetComponent<SwiftShadow>().enabled);
        // While far, the player sensor keeps a fixed length. Once near, staticPlayerSensorLenght
        // turns false.
        Assert.True(ai.staticPlayerSensorLenght);

        // At night the player pulls up beside it: near, with night lights.
        Get<TOD_Sky>("Assets/Sky Dome").Cycle.Hour = 22;
        Truck.transform.position = t.position + new Vector3(-10, 0, 0);
        Host.Run(1);
        Assert.True(Active(t, "Wheels") && Active(t, "Lights") && Active(t, "Player Sensor") && Active(t, "Lights/Night") && t.Find("Shadow").GetComponent<SwiftShadow>().enabled);
        Assert.True(Active(trailer, "Wheel") && Active(trailer, "Lights/Night") && !ai.staticPlayerSensorLenght);

        // The test makes the AI's calls: steering turns the truck, swings the trailer, turns the wheels.
        ai.enabled = false;
        ai.OnUpdateAI(0.5f, 0, 1, false);
        float yaw = t.eulerAngles.y, spin = lorry.rearWheels[0].localEulerAngles.x;
        Host.Run(0.5f);
        Assert.InRange(t.eulerAngles.y, yaw + 5, yaw + 180);
        // A yaw of 300 to 359 means the trailer has swung between -60 and -1 degrees relative to
        // the truck.
        Assert.InRange(trailer.localEulerAngles.y, 300, 359);
        Assert.Equal(27.5f, Vector3.Angle(lorry.frontWheels[0].localRotation * Vector3.right, Vector3.right), 1); // 55 * steering
        Assert.NotEqual(spin, lorry.rearWheels[0].localEulerAngles.x);
        ai.OnUpdateAI(0, 1, 0, false); // brake, no throttle
        float speed = body.velocity.magnitude;
        Host.Run(0.5f);
        // Braking with no throttle must shed more than 0.3 m/s within half a second.
        Assert.True(body.velocity.magnitude < speed - 0.3f);

        // A turn blinks the indicator and the trailer's signal; its end stops both.
        ai.OnTurnLeft(true);
        // Four samples 0.2 s apart must catch both states, which shows the lights blink instead of
        // staying on.
        bool[] seen = Enumerable.Range(0, 4).Select(_ => { Host.Run(0.2f); return lorry.turnLeftLight.activeSelf && Active(trailer, "Lights/Signal/SignalLeft"); }).ToArray();
        Assert.Contains(true, seen);
        Assert.Contains(false, seen);
        ai.OnTurnLeft(false);
        Host.Run(0.5f);
        Assert.False(lorry.turnLeftLight.activeSelf || Active(trailer, "Lights/Signal/SignalLeft"));

        // Enabled a third time, it draws a new trailer whose signal blinks with the indicator.
        for (int i = 0; i < 2; i++) { lorry.gameObject.SetActive(false); lorry.gameObject.SetActive(true); }
        Host.Frame();
        // The assignment inside NotSame compares the old trailer with the new one and keeps the
        // new one for the signal check.
        Assert.NotSame(trailer, trailer = lorry.trailer.transform);
        ai.OnTurnLeft(true);
        Assert.Contains(true, Enumerable.Range(0, 4).Select(_ => { Host.Run(0.2f); return Active(trailer, "Lights/Signal/SignalLeft"); }).ToArray());
        ai.OnTurnLeft(false);

        // A hard hit on props crashes the near truck; the far car hitting the world does not crash.
        ai.enabled = true;
        Truck.transform.position = t.position + new Vector3(-10, 0, 0);
        Host.Run(1);
        var car = Traffic("Car");
        // The far car keeps over 11 m/s with its wheels hidden, so it is still in far mode when it
        // meets its wall.
        Assert.True(car.GetComponent<Rigidbody>().velocity.magnitude > 11 && !Active(car.transform, "Wheels"));
        // One wall is tagged Props, 8 m ahead of the near truck. The other is tagged World, 6 m
        // along z from the far car. Both are 8 by 4 by 1.
        foreach (var (tag, at) in new[] { ("Props", t.position + t.forward * 8), ("World", car.transform.position + new Vector3(0, 0, 6)) })
        {
            var wall = new GameObject("Wall", typeof(BoxCollider)) { tag = tag };
            wall.transform.position = at;
            wall.GetComponent<BoxCollider>().size = new Vector3(8, 4, 1);
        }
        Host.Run(1);
        Assert.Equal((true, true, false), (lorry.crashed, ai.crashed, car.crashed));
    }

    [Fact]
    public void DrivingOverAGroundSplatShowsItsMaterialsAndLeavingItShowsGrass()
    {
        StartGame();
        var splat = Obj("Ground/Splat1");
        Truck.transform.position = splat.transform.position;
        Host.Frame(0.05f);
        // While the truck stands on the splat, its renderer takes the SplatChange materials. After
        // the truck moves 30 m on, the first material is the grass one from the truck's
        // CheckSplat.
        Assert.Equal(splat.GetComponent<SplatChange>().materials, splat.GetComponent<MeshRenderer>().sharedMaterials);
        Truck.transform.position += new Vector3(0, 0, 30);
        Host.Frame(0.05f);
        Assert.Same(Truck.GetComponentInChildren<CheckSplat>().grass, splat.GetComponent<MeshRenderer>().sharedMaterial);
    }

    [Fact]
    public void TrafficBrakeLightsShowWhileTheAIBrakes()
    {
        StartGame();
        var car = Traffic("Car");
        // The AI brakes to shed the extra speed. Once the car is back down, within three seconds,
        // the brake lights go off.
        car.GetComponent<Rigidbody>().velocity = car.transform.forward * 20; // over its cruising speed
        Host.Run(0.1f);
        Assert.True(car.brakeLigths.activeSelf);
        Host.Run(3);
        Assert.False(car.brakeLigths.activeSelf);
    }

    [Fact]
    public void TrafficFollowsTheNewTruckAfterASwapInTheGarage()
    {
        Prefs.SetTruckBought("Daf");
        Prefs.Level = 3;
        StartGame();
        var car = Traffic("Car");
        Tap("UI/Menu/Navigation/Jobs/Tabs/Garage");
        Tap("UI/Menu/Garage/Garage/ScrollView/Viewport/Content/Daf");
        Tap("UI/Menu/Garage/Garage/Detail/Panel/DriveButton");
        Host.Frame();
        // After the garage swap, the traffic car's player reference is the new truck's transform.
        // Moving that truck near the car switches the car's wheels on.
        Assert.Equal(("Daf", Truck.transform), (Truck.name, car.player));
        Truck.transform.position = car.transform.position + new Vector3(10, 0, 0);
        Host.Run(1);
        Assert.True(Active(car.transform, "Wheels"));
    }

    [Fact]
    public void CheckSplatGivesLayer10SplatsTheirMaterialsOnEntryAndGrassOnExit()
    {
        StartGame();
        Material grass = new Material(Shader.Find("Standard")), wet = new Material(Shader.Find("Standard"));
        // Unity sends trigger events only when one side has a Rigidbody, so the probe carries one
        // to touch the static splat colliders.
        var probe = new GameObject("Probe", typeof(Rigidbody), typeof(BoxCollider), typeof(CheckSplat));
        probe.GetComponent<BoxCollider>().isTrigger = true;
        probe.GetComponent<CheckSplat>().grass = grass;
        MeshRenderer Splat(int layer, float x)
        {
            var go = new GameObject("Splat", typeof(BoxCollider), typeof(SplatChange), typeof(MeshRenderer)) { layer = layer };
            // The splats sit at y -500, at x 20 and 40, away from the scene so that only the probe
            // reaches them.
            go.transform.position = new Vector3(x, -500, 0);
            go.GetComponent<SplatChange>().materials = new[] { wet, wet };
            return go.GetComponent<MeshRenderer>();
        }
        MeshRenderer splat = Splat(10, 20), other = Splat(0, 40);

        probe.transform.position = splat.transform.position;
        Host.Frame();
        Assert.Equal(new[] { wet, wet }, splat.sharedMaterials);
        probe.transform.position = other.transform.position;
        Host.Frame();
        Assert.Same(grass, splat.sharedMaterial);
        // The layer 0 splat is entered too but keeps its empty material list, so CheckSplat acts
        // on layer 10 only.
        Assert.Empty(other.sharedMaterials); // not on layer 10
    }

    [Fact]
    public void TerrainSurfaceReadsTheActiveTerrainsAlphamapAtAWorldPosition()
    {
        // With no active terrain, the mix is null and the main texture falls back to index 0.
        Assert.Null(TerrainSurface.GetTextureMix(Vector3.zero)); // no terrain
        Assert.Equal(0, TerrainSurface.GetMainTexture(Vector3.zero));
        var data = new TerrainData { size = new Vector3(1000, 100, 1000), alphamapResolution = 4 };
        var map = new float[4, 4, 3];
        map[3, 1, 2] = 0.7f; map[3, 1, 0] = 0.3f; // cell x 1, z 3
        map[0, 0, 0] = map[0, 0, 1] = 0.5f;       // a tie keeps the lower index
        data.SetAlphamaps(0, 0, map);
        var terrain = new GameObject("Terrain").AddComponent<Terrain>();
        terrain.terrainData = data;
        terrain.transform.position = new Vector3(100, 0, 100);

        // Take (360, 860) minus the terrain origin (100, 100) to get (260, 760), which is 0.26 and
        // 0.76 of the 1000 side. On the 4-cell map that is x 1, z 3, the cell set above.
        Assert.Equal(new[] { 0.3f, 0, 0.7f }, TerrainSurface.GetTextureMix(new Vector3(360, 5, 860)));
        // Point (110, 110) falls in cell 0,0, where the 0.5 tie gives 0. Point (700, 300) falls in
        // cell x 2, z 0, which is all zeros and also gives 0.
        Assert.Equal(new[] { 2, 0, 0 }, new[] { new Vector3(360, 5, 860), new Vector3(110, 0, 110), new Vector3(700, 0, 300) }.Select(TerrainSurface.GetMainTexture));
    }

    /// <summary>
    /// LoopingAudioSource is built with new, not added as a component. This component calls its
    /// Update every frame so the fades advance.
    /// </summary>
    public class AudioDriver : MonoBehaviour
    {
        public LoopingAudioSource Source;
        void Update() => Source.Update();
    }

    [Fact]
    public void LoopingAudioSourceFadesInToItsTargetAndOutUntilItStops()
    {
        var driver = new GameObject("Rain sound").AddComponent<AudioDriver>();
        var sound = driver.Source = new LoopingAudioSource(driver, new AudioClip());
        sound.Play(0.5f);
        Host.Run(1);
        // Fading toward 0.5, after one second the volume is between a half and four-fifths of the
        // target; by six seconds it has arrived.
        Assert.InRange(sound.AudioSource.volume, 0.25f, 0.4f);
        Host.Run(5);
        Assert.Equal(0.5f, sound.AudioSource.volume, 2);
        sound.Stop();
        Host.Run(1);
        // Stop fades rather than cuts: one second later it still plays below 0.25, and within ten
        // more seconds playback has stopped.
        Assert.True(sound.AudioSource.isPlaying && sound.AudioSource.volume < 0.25f);
        Host.Run(10);
        Assert.False(sound.AudioSource.isPlaying);
    }

    [Fact]
    public void CGSpotMatrixAndTransformAndSamplePointsPatch()
    {
        var spot = new CGSpot(3, new Vector3(1, 0, 0), Quaternion.Euler(0, 90, 0), new Vector3(2, 2, 2));
        // The point (1, 0, 0) is scaled by 2 to (2, 0, 0), turned 90 degrees about y to (0, 0,
        // -2), then moved by (1, 0, 0) to (1, 0, -2).
        Assert.True(new Vector3(1, 0, -2) == spot.Matrix.MultiplyPoint3x4(new Vector3(1, 0, 0))); // scale, turn, move
        var parent = new GameObject("Parent").transform;
        parent.position = new Vector3(10, 0, 0);
        var child = new GameObject("Child").transform;
        child.SetParent(parent, false);
        spot.ToTransform(child);
        // The child's local position (1, 0, 0) under a parent at x 10 gives world (11, 0, 0).
        Assert.True(new Vector3(11, 0, 0) == child.position && new Vector3(2, 2, 2) == child.localScale); // local values

        var patch = new SamplePointsPatch(4) { End = 9 };
        // Start 4 to End 9, both included, is 5 points. The text also reports 10 triangles for
        // this patch.
        Assert.Equal((5, "Size=5 (4-9, 10 Tris)"), (patch.Count, patch.ToString()));
        patch.End = 2;
        // An End before the start gives a count of 0, not a negative one.
        Assert.Equal(0, patch.Count);
    }

    [Fact]
    public void DebugShowsItsTextAndTsToolsRules()
    {
        StartGame();
        Custom.Debug("hello");
        Assert.Equal((true, "hello"), (Obj("UI/debug").activeSelf, TextOf("UI/debug")));

        // Invariant culture fixes the number separators, so the expected strings do not depend on
        // the machine's locale.
        System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
        Assert.Equal(new[] { "€ 0,00", "€ 1,235", "€ 1,235", "€ 1,234.50", "0,00", "12,346" }, new[] { TsTools.MoneyStr(0),
            TsTools.MoneyStr(1234.5f), TsTools.MoneyStr(1234.5f, false), TsTools.MoneyStr(1234.5f, true),
            TsTools.NumberStr(0), TsTools.NumberStr(12345.6f) });
        // Levels 1 and 5 need 1000 and 1800 XP, 800 apart over four levels.
        Assert.Equal((1000, 1800), (TsTools.XpToLevelUp(1), TsTools.XpToLevelUp(5)));
    }
}
