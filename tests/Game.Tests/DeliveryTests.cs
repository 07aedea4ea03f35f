/*
 * Job delivery tests on a Berlin to Bremen route. TakeJob picks the job from the menu list, Place
 * moves the truck (and a hitched trailer 7 m behind it) to map coordinates, and Wait advances time
 * in 0.1 s frames so the periodic route checks run. Assertions read the navigation statics on Init
 * (finished length, total length and percentage), the dashboard and menu labels, and the prefs
 * written by the job-done screen. Expected distances come from the route's counted pieces: two 150
 * m ends and two road halves.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Utility;
using FluffyUnderware.Curvy;
using FluffyUnderware.Curvy.Generator.Modules;
using Xunit;

// Hitch, follow the route, deliver. The job runs from Berlin to Bremen (403 km): BerlinExit (150 m north),
// a junction (not counted), the road BerlinToBremen (2 × RoadHalf) and BremenEnter (150 m).
public class DeliveryTests : GameTest
{
    const string Nav = "UI/Menu/Navigation/";
    /// <summary>
    /// A 2000 m run with a 50 m sideways shift, about 2000.62 m. The counted route therefore totals
    /// 300 + 4001.25 ≈ 4301.25 m.
    /// </summary>
    static readonly float RoadHalf = Mathf.Sqrt(2000 * 2000 + 50 * 50);

    /// <summary>
    /// Looked up by tag on each use, so it reads null once the finished job's trailer is removed.
    /// </summary>
    static GameObject Trailer => GameObject.FindWithTag("Trailer");

    // Takes the job to Bremen from the board; the trailer waits at Berlin's depot (1010, 3515) facing north.
    static void TakeJob()
    {
        StartGame();
        Host.Frame(0.05f);
        Tap("UI/Pause");
        Host.Frame();
        // The job row is matched by its header text: "到 " plus Bremen's display name from JobList.
        var to = "到 " + Get<JobList>("UI/Menu/Navigation").DisplayName("Bremen");
        // First throws if no row matches, so a missing Bremen job fails here.
        Obj(Nav + "Jobs/ScrollView/Viewport/Content").transform.Cast<Transform>()
            .First(r => r.Find("Header/Text").GetComponent<Text>().text == to).GetComponent<Button>().onClick.Invoke();
        // Takes the job, then confirms the warning dialog.
        Tap(Nav + "Jobs/GetJob/Button");
        Tap(Nav + "Jobs/Warn/Sure/Yes");
    }

    // Puts the truck (and the hitched trailer behind it) at x, z facing yaw, then runs physics steps.
    static void Place(float x, float z, float yaw = 0)
    {
        var rot = Quaternion.Euler(0, yaw, 0);
        Truck.transform.position = new Vector3(x, 0, z);
        Truck.transform.rotation = rot;
        // Without a hitched trailer, only the truck moves.
        if (Prefs.IsTrailerContacted)
        {
            // 7 m behind along the yaw; at yaw 0 the trailer lands 7 m south of the truck.
            Trailer.transform.position = Truck.transform.position + rot * new Vector3(0, 0, -7);
            Trailer.transform.rotation = rot;
        }
        // One 0.05 s frame lets the triggers react to the new position.
        Host.Frame(0.05f);
    }

    // Puts the truck's hitch on the trailer's ConnectCollider and taps the button it shows.
    static void Hitch() { Place(1010, 3522); Tap("UI/Controls/ConnectTrailer"); }

    // Hitches and drives off the depot (a jump from the depot into another area would leave the depot after arriving).
    static void HitchAndLeave() { Hitch(); Place(0, 3000); }

    /// <summary>
    /// Float steps round up to whole 0.1 s frames: Wait(4.05) runs 41 frames, or 4.1 s.
    /// </summary>
    static void Wait(float seconds) { for (float t = 0; t < seconds; t += 0.1f) Host.Frame(0.1f); }

    /// <summary>
    /// The 403 km job minus its done percentage, floored. For 60 m of about 4301 m, that is 1.395
    /// %, and 403 − 5.62 = 397.38, shown as "397 KM".
    /// </summary>
    static string KmLeft() => Mathf.Floor(403 - 403 / 100f * Init._navYuzde) + " KM";

    [Fact]
    public void HitchButtonShowsAtTheTrailerAndTappingJoinsIt()
    {
        TakeJob();
        // 7 m north of the trailer at 3515 shows the hitch button, but 15 m north does not.
        Place(1010, 3522);
        Assert.True(On("UI/Controls/ConnectTrailer"));
        Place(1010, 3530);
        Assert.False(On("UI/Controls/ConnectTrailer"));
        Hitch();

        var joint = Trailer.GetComponent<ConfigurableJoint>();
        Assert.Same(Truck.GetComponent<Rigidbody>(), joint.connectedBody);
        // The joint anchors 1.5 m behind the truck's origin, and the trailer stays on its depot
        // spot.
        Assert.Equal((new Vector3(0, 0, -1.5f), new Vector3(1010, 0, 3515)), (joint.connectedAnchor, Trailer.transform.position));
        Assert.True(Prefs.IsTrailerContacted && Trailer.GetComponent<RCC_TruckTrailer>().isTrailerConnected && !Trailer.GetComponent<Rigidbody>().isKinematic);
        Assert.False(On("UI/Controls/ConnectTrailer") || Truck.transform.Find("Static").gameObject.activeSelf);
        // After hitching, the camera orbit distance is 8.
        Assert.Equal(8, Camera.main.GetComponent<VehicleCameraController>().mouseOrbit._distance); // the camera re-read
        Assert.True(Init._navPath.gameObject.activeSelf);
        Wait(1.1f);
        // After 1.1 s the route length counts both 150 m ends and both road halves, but not the
        // junction.
        Assert.Equal(300 + 2 * RoadHalf, Init._navPercTotalLength, 2);
        Assert.True(On("UI/DashBoard/NavPercentage"));
    }

    [Fact]
    public void LeavingThePickUpWithoutTheTrailerPointsTheArrowAtIt()
    {
        TakeJob(); // the truck starts inside the depot, so no arrow yet
        Assert.False(On("Truck/Arrow"));
        // Outside the depot without the trailer, the arrow appears, follows the truck's head and
        // points at the trailer within 1 degree.
        Place(990, 3400);
        Assert.True(On("Truck/Arrow"));
        Assert.Equal(Truck.transform.Find("Chassis/Head"), Get<FollowTarget>("Truck/Arrow").target);
        Host.Run(0.05f);
        var arrow = Obj("Truck/Arrow").transform;
        Assert.True(Vector3.Angle(arrow.forward, Trailer.transform.position - arrow.position) < 1);

        HitchAndLeave(); // leaving with the trailer: no arrow
        Assert.False(On("Truck/Arrow"));
    }

    [Fact]
    public void RouteProgressCountsThePiecesNearTheTruckEveryThreeSeconds()
    {
        TakeJob();
        Hitch();
        Place(1000, 3560); // 60 m up the exit
        Wait(4.05f);
        // 60 m up the exit counts as 60 m after the 3 s check. The percentage, the km label and
        // the dial fill all derive from that value.
        Assert.Equal(60, Init._navPercFinishedLength, 2);
        Assert.Equal(60 / Init._navPercTotalLength * 100, Init._navYuzde, 3);
        Assert.Equal(KmLeft(), TextOf("UI/DashBoard/Nav/Text/KmLeft"));
        Assert.Equal(Init._navYuzde / 100, Get<Image>("UI/DashBoard/NavPercentage").fillAmount, 5);

        // Mid-road without having come near its start: only the exit, now passed, counts.
        Place(-1000, 3800);
        Wait(3);
        // 150 is the whole exit. The road half is not counted, because the truck never came near
        // its start.
        Assert.Equal(150, Init._navPercFinishedLength, 2);
        // Now near the road's start, so the next jump to mid-road adds one road half.
        Place(1000, 3760);
        Wait(3);
        Tap("UI/DashBoard/Change Camera Button"); // the inside view shows the inside label
        Place(-1000, 3800);
        Wait(3);
        Assert.Equal(150 + RoadHalf, Init._navPercFinishedLength, 1);
        // With the inside camera on, the InCam label carries the same km text.
        Assert.Equal(KmLeft(), TextOf("UI/DashBoard/InCam/KmLeft"));
    }

    [Fact]
    public void TheCurrentTabShowsTheRouteProgressInPercent()
    {
        TakeJob();
        Hitch();
        Place(1000, 3560); // 60 m up the exit
        Wait(4.05f);
        Tap("UI/Pause");
        Tap(Nav + "Jobs/Tabs/Current");
        // The Current tab's slider holds the same percentage.
        Assert.Equal(Init._navYuzde, Get<Slider>(Nav + "Panel/CurrentJob/Perc").value, 3);
    }

    [Fact]
    public void AnEntryPieceCountsFromItsFarEndInward()
    {
        TakeJob();
        Hitch();
        Place(-3000, 3870); // 20 m into Bremen's entry, which runs from 150 m south of the centre to the centre
        Wait(4.05f);
        // Counted from the entry's far end, so 20 m in gives 20.
        Assert.Equal(20, Init._navPercFinishedLength, 1);
    }

    [Fact]
    public void RouteArrowsAreCopiedUnderEachPieceAndTurnedOnReversedOnes()
    {
        TakeJob();
        Wait(0.5f);
        // Each child of the navigation path is one route piece.
        foreach (Transform piece in Init._navPath)
        {
            var gen = piece.Find("Generator");
            Assert.True(gen.gameObject.activeSelf);
            Assert.Same(piece.GetComponent<CurvySpline>(), gen.Find("Spline Path").GetComponent<InputSplinePath>().Spline);
            // Only Bremen's entry runs reversed, so only its arrows turn 180 degrees on z.
            float turn = piece.name.StartsWith("BremenEnter") ? 180 : 0;
            Assert.All(gen.Find("Create GameObject").Cast<Transform>(), a => Assert.Equal(turn, a.localEulerAngles.z, 3));
        }
    }

    [Fact]
    public void ArrivingWithTheTrailerOffersAutoparkUntilLeaving()
    {
        TakeJob();
        HitchAndLeave();
        Place(-3000, 4000);
        // At Bremen's centre with the trailer, the park button shows and the wrong-way note does
        // not.
        Assert.True(On("UI/Autopark") && On("UI/Autopark/Bg/Button") && !On("UI/Autopark/Bg/Wrong"));
        // 100 m south of the centre, the offer closes.
        Place(-3000, 3900);
        Assert.False(On("UI/Autopark"));
        Place(-3000, 4000);
        // Tapping the park button ends the job and opens the job-done screen.
        Tap("UI/Autopark/Bg/Button");
        Assert.Equal(0, Prefs.Job.JobID);
        Assert.True(On("UI/JobDone"));
    }

    [Fact]
    public void AutoParkPaysTheJobAndTheRingCountsThroughTheNewLevel()
    {
        TakeJob();
        HitchAndLeave();
        Prefs.Money = 1000;
        Prefs.Xp = 900;
        Prefs.TrailerDamage = 0.5f;
        float reward = Prefs.Job.Reward;
        long taken = Prefs.Job.Time;
        Place(-3000, 4000);
        Tap("UI/Autopark/Bg/Button");

        var sky = Object.FindObjectOfType<TOD_Sky>();
        var trip = new System.TimeSpan(sky.Cycle.Ticks - taken);
        // The damage penalty is the lost half times a fifth of the reward; for a reward of 6000 it
        // is −600. XP is reward/6 + penalty/3 = 1000 − 200 = 800.
        float damage = -(1 - 0.5f) * (reward / 5), xp = reward / 6 + damage / 3;
        string Panel(string p) => TextOf("UI/JobDone/Panel/" + p);
        Assert.Equal(new[] { TsTools.MoneyStr(reward), "-", TsTools.MoneyStr(damage), TsTools.MoneyStr(reward + damage) },
            new[] { "Reward", "Park", "Damage", "Total" }.Select(p => Panel("Content/" + p)));
        // A zero XP entry prints "-"; every other entry prints the number followed by " 经验".
        Assert.Equal(new[] { reward / 6, 0, damage / 3, xp }.Select(v => v == 0 ? "-" : TsTools.NumberStr(v) + " 经验"),
            new[] { "RewardXP", "ParkXP", "DamageXP", "TotalXP" }.Select(p => Panel("Content/" + p)));
        // Distance driven must be close to the 403 km route, within 393 to 412.
        Assert.InRange(Prefs.DistanceDriven, 393, 412);
        Assert.Equal((Prefs.DistanceDriven + " 千米", trip.Days + "d " + trip.Hours + "h " + trip.Minutes + "m"), (Panel("Top/Dist/Text"), Panel("Top/Time/Text")));
        Assert.Equal(1000 + reward + damage, Prefs.Money, 2);
        // With the example values, 900 + 800 = 1700 crosses level 1's 1000, leaving level 2 with
        // 700.
        Assert.Equal((2, (900 + (int)xp) % 1000), (Prefs.Level, Prefs.Xp)); // one threshold: level 1's 1000
        Assert.Equal((1, reward + damage, 1f), (Prefs.CompetedJobs, Prefs.MoneyEarnt, Prefs.TrailerDamage));
        // The job is cleared, the trailer is unhitched and the saved progress is empty.
        Assert.Equal((0, false, ""), (Prefs.Job.JobID, Prefs.IsTrailerContacted, Prefs.NavPercentage));
        Assert.Equal(Truck.transform.position, Prefs.LastPosition); // saved

        Host.Run(0.4f);
        // Within 0.4 s the screen slows time to 0.02 and the physics step to 0.02 × 0.02 = 0.0004.
        Assert.Equal((0.02f, 0.0004f), (Time.timeScale, Time.fixedDeltaTime));
        var song = Get<AudioSource>("UI/JobDone");
        // The menu song loops on the job-done source while the weather sound is muted.
        Assert.True(song.clip == Get<MenuEnable>("UI/Pause").song && song.loop && song.isPlaying && Get<AudioSource>("Assets/Weather").mute);
        var seen = new System.Collections.Generic.List<string>();
        // Samples the level ring for 300 frames. It fills level 1 to 1000/1000, then counts level
        // 2 up from 0 to the saved XP.
        for (int i = 0; i < 300; i++, Host.Frame())
            seen.Add(Panel("Top/Lvl") + " " + Panel("Top/XP"));
        Assert.Contains("Lvl 1 1000 / 1000", seen);
        Assert.Equal("Lvl 2 " + Prefs.Xp + " / 1200", seen.Last());
        Assert.All(seen.Where(s => s.StartsWith("Lvl 2") && s.EndsWith("/ 1200")), s => Assert.InRange(int.Parse(s.Split(' ')[2]), 0, Prefs.Xp)); // counts up from 0

        // Continue removes the trailer, closes the screen, and restores time and the weather
        // sound.
        Tap("UI/JobDone/Panel/Continue");
        Host.Frame();
        Assert.True(Trailer == null && !On("UI/JobDone") && Time.timeScale == 1 && !Get<AudioSource>("Assets/Weather").mute);
    }

    [Fact]
    public void ParkSpotFinishesTheJobAtRestFacingItsWayAndWarnsTheOtherWay()
    {
        TakeJob();
        HitchAndLeave();
        // The spot lies at Bremen's ParkPoint (-3010, 4015), facing north.
        Place(-3010, 4008, 180);
        Assert.True(On("UI/Autopark/Bg/Wrong") && !On("UI/Autopark/Bg/Button"));
        // Rolling at 1 m/s over the spot does not finish the job; at rest it does, adding a park
        // bonus of 100 in money and XP.
        Truck.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 1);
        Place(-3010, 4022);
        Assert.NotEqual(0, Prefs.Job.JobID);
        Truck.GetComponent<Rigidbody>().velocity = Vector3.zero;
        Place(-3010, 4022);
        Assert.Equal(0, Prefs.Job.JobID);
        Assert.Equal(("€ 100", "100 经验"), (TextOf("UI/JobDone/Panel/Content/Park"), TextOf("UI/JobDone/Panel/Content/ParkXP")));
    }

    [Fact]
    public void RestartMidRouteCountsTheSavedProgress()
    {
        TakeJob();
        Hitch();
        Place(1000, 3560);
        Wait(4.05f);
        // Passing the exit's end counts the full 150 m before the truck leaves the route and the
        // game restarts.
        Place(1000, 3650); // the exit's end: passed
        Wait(3);
        Place(0, 3000); // off the route, far from every piece
        Restart();

        Assert.True(Prefs.IsTrailerContacted);
        Wait(4.1f);
        // After the restart the trailer is still hitched and the saved 150 m is counted again.
        Assert.Equal(150, Init._navPercFinishedLength, 2);
        Assert.Equal(KmLeft(), TextOf("UI/DashBoard/Nav/Text/KmLeft"));
    }
}
