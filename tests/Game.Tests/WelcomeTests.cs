/*
 * Loads the welcome scene and checks what it builds from the save. That covers a still preview of
 * the truck and trailer, the render texture size, a one-time quality choice from a device score,
 * the distance leaderboard views, and the achievements and scores sent when a job is delivered.
 * LoadWelcome runs one frame after loading, so start-up code has run before the asserts. The tests
 * reload several times after editing PlayerPrefs. This shows which values are written only on the
 * first launch and which are read back on later ones.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using Xunit;

public class WelcomeTests : GameTest
{
    /// <summary>
    /// This leaderboard holds the driven distance. The leaderboard test fills it with scores, and
    /// ScoreOf reads the player's entry from it.
    /// </summary>
    const string Board = "LEADERBOARD_ID_DISTANCE_DRIVEN";

    static WelcomeInit Welcome => Get<WelcomeInit>("Main Camera");

    static void LoadWelcome()
    {
        Host.Load(Scenes.Welcome);
        Host.Frame();
    }

    static Transform Copy(string name) => Obj("Bg").transform.Find(name + "(Clone)");

    /// <summary>
    /// A wheel counts as spinning when its Animator uses the welcome script's spin controller. A
    /// wheel with no Animator yields null, which does not match a set controller.
    /// </summary>
    static bool Spins(Transform copy, string wheel) =>
        copy.Find("Wheel Models/" + wheel).GetComponent<Animator>()?.runtimeAnimatorController == Welcome.spin;

    /// <summary>
    /// Only children named User(Clone) count as rows, so any other child under Users is skipped.
    /// </summary>
    static Transform[] Rows() =>
        Obj("UI/LeaderBoard/Users").transform.Cast<Transform>().Where(t => t.name == "User(Clone)").ToArray();

    [Fact]
    public void WelcomeShowsAStillCopyOfTheTruckAndTrailerWithTheSavedUpgrades()
    {
        Prefs.Level = 4;
        Prefs.TruckMiddleItem = 2;
        // A slowed time scale is set before loading, to show that the welcome scene puts back 1
        // and 0.02.
        Time.timeScale = 0.02f;
        Time.fixedDeltaTime = 0.0004f;
        LoadWelcome();

        Transform truck = Copy("Renault"), trailer = Copy("Container");
        Assert.Null(Object.FindObjectOfType<RCC_CarControllerV3>());
        // The copies are for display only: they have no car controller and no rigidbody. Only the
        // left wheels are animated, on both the truck and the trailer.
        Assert.True(truck.GetComponent<Rigidbody>() == null && trailer.GetComponent<Rigidbody>() == null);
        Assert.True(Spins(truck, "FL") && Spins(truck, "RL") && !Spins(truck, "FR"));
        Assert.True(Spins(trailer, "LF") && Spins(trailer, "LM") && Spins(trailer, "LR") && !Spins(trailer, "RF"));
        // the trailer's kingpin sits on the truck's hitch
        Assert.True(Vector3.Distance(truck.Find("Static/ConnectPoint").position, trailer.Find("Static/ConnectPoint").position) < 0.01f);
        // first launch: the screen size and each truck's colours
        Assert.Equal((1920, "Orange", "Blue"), (PlayerPrefs.GetInt("width"), PlayerPrefs.GetString("sdm33433clrmrikelbmDaf", ""), PlayerPrefs.GetString("sdm33433clrmrikelmScania", "")));
        Assert.Equal("Yellow", truck.Find("Chassis/Head").GetComponent<MeshRenderer>().sharedMaterial.GetTexture("_DetailAlbedoMap").name);
        Assert.Equal("2(Clone)", truck.Find("Chassis/Upgrade/Middle").GetChild(0).name);
        Assert.Equal(("玩家", "4"), (TextOf("UI/Header/Profile/Name"), TextOf("UI/Header/Profile/LvlVal")));
        // The render texture is half the saved screen width: 1920 gives 960, and later 1280 gives
        // 640.
        Assert.Equal((960, 420, 1f, 0.02f), (Welcome.rt.width, Welcome.rt.height, Time.timeScale, Time.fixedDeltaTime));

        // later launches keep the saved size and colours; the trailer is the job's
        PlayerPrefs.SetInt("width", 1280);
        PlayerPrefs.SetInt("height", 720);
        Prefs.TruckTopColor = "Red";
        Prefs.Job.Name = "FoodTank";
        LoadWelcome();
        Assert.NotNull(Copy("FoodTank"));
        Assert.Equal(("Red", 1280), (Prefs.TruckTopColor, Screen.width));
        Assert.Equal((640, 240), (Welcome.rt.width, Welcome.rt.height));
    }

    [Fact]
    public void DeviceScoreSetsTheQualityOnceForANamedPlayer()
    {
        LoadWelcome();
        Assert.Equal(0, PlayerPrefs.GetInt("IsQualitySet"));

        PlayerPrefs.SetString("Player", "Tom");
        LoadWelcome();
        float score = Get<eageramoeba.DeviceRating.DeviceRating>("Main Camera").totalScore;
        // The test maps the rating the same way: up to 12 is Low, up to 15 is Medium, and anything
        // above is High. For example, a score of 14 gives Medium, with shadows Off and both bloom
        // and colour grading on.
        string q = score <= 12 ? "Low" : score <= 15 ? "Medium" : "High";
        var post = Get<PostProcessingBehaviour>("Main Camera");
        Assert.Equal((q, q == "High" ? "On" : "Off"), (Prefs.Quality, Prefs.Shadows));
        Assert.Equal(q != "Low", Prefs.Bloom && Prefs.ColorGrading && post.enabled && post.profile.bloom.enabled && post.profile.colorGrading.enabled);
        Assert.True(Obj("UI/Quality/Bg/" + q + "/Green").activeSelf);
        Assert.Contains(q == "Low" ? "低" : q == "Medium" ? "中" : "高", TextOf("UI/Quality/Bg/Text"));
        Assert.Equal((2, 1), (PlayerPrefs.GetInt("qlty"), PlayerPrefs.GetInt("IsQualitySet1"))); // qlty: not Android

        // the second pass (a save from before IsQualitySet1) only sets qlty, and bloom with colour grading
        PlayerPrefs.SetInt("IsQualitySet1", 0);
        Prefs.Quality = "Medium";
        Prefs.ColorGrading = true;
        Prefs.Bloom = false;
        LoadWelcome();
        Assert.Equal((score <= 12 ? 0 : score <= 15 ? 1 : 2, "Medium"), (PlayerPrefs.GetInt("qlty"), Prefs.Quality));
        Assert.True(Prefs.Bloom && Get<PostProcessingBehaviour>("Main Camera").profile.bloom.enabled);
        Assert.False(Obj("UI").transform.Find("Quality").gameObject.activeSelf);

        // IsQualitySet1 is now stored, so a third load leaves a hand-set qlty of 5 alone.
        PlayerPrefs.SetInt("qlty", 5);
        LoadWelcome();
        Assert.Equal(5, PlayerPrefs.GetInt("qlty"));
    }

    [Fact]
    public void LeaderboardShowsMeAroundThePlayerAndTopFromRankOneSwitchingOnce()
    {
        // Eleven drivers with 10,000 to 110,000 km, plus the player with 500, put the player at
        // rank 12.
        for (int i = 1; i <= 11; i++)
            Host.AddScore(Board, "p" + i, "Driver" + i, 10000 * i);
        Host.AddScore(Board, Social.localUser.id, Social.localUser.userName, 500); // rank 12 of 12
        LoadWelcome(); // the Me toggle is on at start

        string[] Ranks() { Host.Frame(); return Rows().Select(r => r.Find("Rank/Text").GetComponent<Text>().text).ToArray(); }
        Text Cell(int row, string path) => Rows()[row].Find(path).GetComponent<Text>();
        // The Me view shows the player and the three ranks above: 9 to 12.
        Assert.Equal(new[] { "9", "10", "11", "12" }, Ranks());
        Assert.Equal((Social.localUser.userName, Color.white), (Cell(3, "UserName").text, Cell(3, "UserName").color)); // the player's own row
        Assert.Same(Welcome.selected, Rows()[3].GetComponent<Image>().sprite);
        Assert.NotSame(Welcome.selected, Rows()[2].GetComponent<Image>().sprite);
        Assert.False(Obj("UI/LeaderBoard").transform.Find("Loading").gameObject.activeSelf);

        var toggle = Get<Toggle>("UI/LeaderBoard/Show/Me");
        // The new leader pushes the player to rank 13. Selecting the view already shown reloads
        // nothing, though, so rank 9 stays first.
        Host.AddScore(Board, "q1", "Fast", 200000);
        Welcome.ChangeLeaderBoard("Me"); // already shown
        Assert.Equal("9", Ranks()[0]);
        toggle.isOn = false; // its event shows Top: the first 7, one under the other
        Assert.Equal(new[] { "1", "2", "3", "4", "5", "6", "7" }, Ranks());
        var rects = Rows().Select(r => r.GetComponent<RectTransform>()).ToArray();
        // Each row sits at least its own height below the row before it, so no two rows overlap.
        Assert.All(rects.Zip(rects.Skip(1)), p => Assert.True(p.First.sizeDelta.y > 0 && p.Second.anchoredPosition.y <= p.First.anchoredPosition.y - p.First.sizeDelta.y));
        Assert.Equal("Fast", Cell(0, "UserName").text);
        Assert.Contains("200,000 KM", Cell(0, "Distance").text);
        Host.AddScore(Board, "q2", "Faster", 300000);
        Welcome.ChangeLeaderBoard("Top"); // already shown
        Assert.Equal("Fast", Cell(0, "UserName").text);
        // Switching back reloads the Me view. After two new leaders the player is at 14, shown
        // with ranks 11 to 13.
        toggle.isOn = true;
        Assert.Equal(new[] { "11", "12", "13", "14" }, Ranks());
    }

    static void DeliverHitchedJob(string from, string to)
    {
        (Prefs.Job.JobID, Prefs.Job.Name, Prefs.Job.From, Prefs.Job.To, Prefs.Job.Km, Prefs.Job.Reward) = (1, "Container", from, to, 300, 1200);
        Prefs.IsTrailerContacted = true;
    }

    static void DriveInto(Custom.Cities city)
    {
        Host.Run(1);
        // The truck first leaves the depot, then jumps into the destination, and the autopark tap
        // finishes the delivery. The short runs give each move at least one update.
        Truck.transform.position = new Vector3(500, 0, 800); // out of the depot
        Host.Run(0.1f);
        Truck.transform.position = Scenes.Pos(city);
        Host.Run(0.1f);
        Tap("UI/Autopark/Bg/Button");
    }

    static long ScoreOf(string board)
    {
        long value = -1;
        // ScoreOf returns -1 unless the callback has already run when LoadScores returns.
        Social.LoadScores(board, s => value = s.Single(x => x.userID == Social.localUser.id).value);
        return value;
    }

    [Fact]
    public void FinishedJobsReportEachAchievementOnceAndBothLeaderboards()
    {
        Prefs.FirstRun = false;
        // One delivery moves 19 completed jobs to 20, and the completed-jobs board is expected to
        // show 20.
        Prefs.CompetedJobs = 19;
        Prefs.DistanceDriven = 4800;
        Prefs.Level = 6;
        Prefs.Xp = 1900;
        Prefs.MoneyEarnt = 199000;
        DeliverHitchedJob("Berlin", "Leipzig");
        StartGame();
        DriveInto(Custom.Cities.Leipzig);

        Assert.Equal(new[] { "beginner", "businessman", "enthusiastic", "newbiedriver", "ontheroad", "traveler2", "trucker2" },
            Host.Achievements.Keys.OrderBy(k => k));
        Assert.Equal((20, Prefs.DistanceDriven), (ScoreOf("LEADERBOARD_ID_COMPLETED_JOBS"), ScoreOf(Board)));
        Assert.Equal(1, PlayerPrefs.GetInt("ondsad3k3kk3xylcn"));

        // the next job reports only what it newly reaches
        Prefs.CompetedJobs = 49;
        DeliverHitchedJob("Leipzig", "Berlin");
        Restart();
        DriveInto(Custom.Cities.Berlin);
        // Going from 49 to 50 jobs makes workaholic the only new achievement; those already
        // reported are not sent again.
        Assert.Equal(new[] { "workaholic" }, Host.Achievements.Keys);
        Assert.Equal(50, ScoreOf("LEADERBOARD_ID_COMPLETED_JOBS"));
    }
}
