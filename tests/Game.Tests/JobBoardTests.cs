/*
 * Tests city detection, the job board in the pause menu, taking a job, cancelling it and the
 * company stats. Begin starts with the truck inside Berlin's trigger. MoveTruck teleports the
 * truck and runs a short frame so trigger callbacks update Prefs.CurrentCity. The board is built
 * from that city when the menu opens. A job is taken through GetJob and a confirm dialog, and each
 * test checks the result in Prefs.Job, the spawned trailer, the park spot, the navigation path,
 * the menu panels and the dashboard.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Utility;
using Xunit;

// City triggers, the job board, select, take, cancel, company stats.
public class JobBoardTests : GameTest
{
    const string Nav = "UI/Menu/Navigation/";

    /// <summary>
    /// The board's JobList component. DisplayName gives the localized city name used in row
    /// headers.
    /// </summary>
    static JobList Board => Get<JobList>("UI/Menu/Navigation");
    /// <summary>
    /// Snapshot of the board's row Transforms. Comparing two snapshots tells whether the rows were
    /// rebuilt or kept.
    /// </summary>
    static Transform[] Rows() => Obj(Nav + "Jobs/ScrollView/Viewport/Content").transform.Cast<Transform>().ToArray();
    static string Of(Transform t, string path) => t.Find(path).GetComponent<Text>().text;
    /// <summary>
    /// The jobs marker at Berlin's repair icon. It is hidden while a job is active and shown again
    /// after a cancel.
    /// </summary>
    static bool Marker => Obj("Map").transform.Find("Cities/Berlin/BerlinRepair/Jobs").gameObject.activeSelf;

    // The truck starts at Berlin's depot, inside the city's trigger.
    static void Begin() { StartGame(); Host.Frame(0.05f); }

    /// <summary>
    /// Places the truck at ground height and runs a 0.05 s frame so city triggers react.
    /// </summary>
    static void MoveTruck(float x, float z) { Truck.transform.position = new Vector3(x, 0, z); Host.Frame(0.05f); }

    // The pause button opens the board; a player taps a row in a later frame.
    static void OpenBoard() { Tap("UI/Pause"); Host.Frame(); }

    /// <summary>
    /// Picks the row whose header is the localized prefix followed by the destination's display
    /// name, then fires its onClick the way a tap does.
    /// </summary>
    static Transform Select(string to)
    {
        OpenBoard();
        var row = Rows().First(r => Of(r, "Header/Text") == "到 " + Board.DisplayName(to));
        row.GetComponent<Button>().onClick.Invoke();
        return row;
    }

    [Fact]
    public void CityTriggerSetsAndClearsTheCurrentCity()
    {
        Begin();
        Assert.Equal("Berlin", Prefs.CurrentCity);
        // (1000, 2500) is in no city, so the current city becomes the empty string. (0, 1500) lies
        // in Leipzig.
        MoveTruck(1000, 2500);
        Assert.Equal("", Prefs.CurrentCity);
        MoveTruck(0, 1500);
        Assert.Equal("Leipzig", Prefs.CurrentCity);
    }

    [Fact]
    public void BoardListsARowPerJobOfTheCity()
    {
        Begin();
        OpenBoard();

        Assert.False(On(Nav + "Jobs/GoToCity"));
        var rows = Rows();
        // Berlin's board has three rows, named Job1 to Job3.
        Assert.Equal(new[] { "Job1", "Job2", "Job3" }, rows.Select(r => r.name));
        // Single matches each row to exactly one Berlin destination by header, so the headers
        // differ and each one names a destination.
        foreach (var (row, to) in rows.Select(r => (r, Scenes.Destinations(Custom.Cities.Berlin).Single(c => Of(r, "Header/Text") == "到 " + Board.DisplayName(c.ToString())))))
        {
            int km = Scenes.Km(Custom.Cities.Berlin, to);
            Assert.Equal(km + " 千米", Of(row, "Distance/Value"));
            // The level-1 player only gets the level-1 CurtainSide: 8..12.1 per km, raised by 1/50.
            float reward = float.Parse(Of(row, "Reward/Value").Substring(2).Replace(",", "")), rate = float.Parse(Of(row, "Rating").Split(' ')[1]);
            // Rate bounds: 8 × 1.02 = 8.16 and 12.1 × 1.02 = 12.342, each with 0.01 slack.
            Assert.InRange(rate, 8 * 1.02f - 0.01f, 12.1f * 1.02f + 0.01f);
            // The reward is parsed by dropping the two-character currency prefix and the commas.
            // It must be rate × km within km/200 + 1. For example, 381 km allows ±2.905.
            Assert.InRange(reward - rate * km, -km / 200f - 1, km / 200f + 1);
            Assert.False(row.Find("Lvl").gameObject.activeSelf);
            // The level-1 trailer is not locked, so Ok shows and NotOk stays hidden.
            Assert.True(row.Find("IsOk/Ok").gameObject.activeSelf && !row.Find("IsOk/NotOk").gameObject.activeSelf);
        }
    }

    [Fact]
    public void BoardIsRebuiltOnlyForANewCityAndThenShowsTheCountdown()
    {
        Begin();
        OpenBoard();
        var first = Rows();
        OpenBoard();
        // Reopening in the same city keeps the same row objects, and the countdown block stays
        // hidden.
        Assert.Equal(first, Rows());
        Assert.False(On(Nav + "Jobs/Header/Block"));

        // Outside a city the board shows GoToCity and no rows.
        MoveTruck(1000, 2500);
        OpenBoard();
        Assert.True(On(Nav + "Jobs/GoToCity"));
        Assert.Empty(Rows());

        // Back in the same city the rows are built again.
        MoveTruck(1000, 3500);
        OpenBoard();
        Assert.False(On(Nav + "Jobs/GoToCity"));
        Assert.Equal(3, Rows().Length);
        // The rebuilt board shows the countdown block. It reads "2" after about one second and is
        // hidden after about three, with "3" left in its text.
        Assert.True(On(Nav + "Jobs/Header/Block"));
        Host.Run(1.05f);
        Assert.Equal("2", TextOf(Nav + "Jobs/Header/Block/Text"));
        Host.Run(2.05f);
        Assert.False(On(Nav + "Jobs/Header/Block"));
        Assert.Equal("3", TextOf(Nav + "Jobs/Header/Block/Text"));
    }

    [Fact]
    public void SelectShowsTheRouteAndTakeStartsTheJob()
    {
        Begin();
        MoveTruck(1000, 3300); // in the city, outside the depot
        var row = Select("Prague");

        const string map = "Assets/MenuNavigation/";
        // Only the selected row's Image is enabled.
        Assert.All(Rows(), r => Assert.Equal(r == row, r.GetComponent<Image>().enabled));
        // Of the Navs routes, only BerlinPrague is active, and the Prague pin switches from Image
        // to To.
        Assert.Equal(new[] { "BerlinPrague" }, Obj(map + "Navs").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
        Assert.True(On(map + "Canvas/Pins/Prague/To") && !On(map + "Canvas/Pins/Prague/Image"));

        Tap(Nav + "Jobs/GetJob/Button");
        // GetJob only opens the confirm dialog. No job is taken until Yes is tapped.
        Assert.True(On(Nav + "Jobs/Warn/Sure") && Prefs.Job.JobID == 0);
        Tap(Nav + "Jobs/Warn/Sure/Yes");

        // The job ID is the row name's number, and the route is Berlin to Prague at 381 km.
        Assert.Equal((row.name, "CurtainSide", "Berlin", "Prague", 381), ("Job" + Prefs.Job.JobID, Prefs.Job.Name, Prefs.Job.From, Prefs.Job.To, Prefs.Job.Km));
        Assert.Equal(Of(row, "Reward/Value"), TsTools.MoneyStr(Prefs.Job.Reward));
        // The job records the sky's tick count at the moment it was taken.
        Assert.Equal(Object.FindObjectOfType<TOD_Sky>().Cycle.Ticks, Prefs.Job.Time);
        // The trailer spawns at Berlin's TrailerSpawn point, not at the truck, which was moved
        // outside the depot.
        Assert.Equal(Obj("Areas/SpawnPoints/Berlin/TrailerSpawn").transform.position, GameObject.FindWithTag("Trailer").transform.position);
        Assert.Equal(Truck.transform.Find("Chassis/Head"), Get<FollowTarget>("Truck/Arrow").target);
        Assert.False(Init._navPath.gameObject.activeSelf);
        Assert.NotNull(Obj("Areas/DeliverAreas/Prague/ParkSpot(Clone)"));
        Assert.False(Marker);

        // The menu swaps NoJob for CurrentJob and closes the board. The path, distance and
        // dashboard line show the localized route.
        Assert.True(On(Nav + "Panel/CurrentJob") && !On(Nav + "Panel/NoJob") && !On(Nav + "Jobs"));
        Assert.Equal("柏林 到 布拉格", TextOf(Nav + "Panel/CurrentJob/Path"));
        Assert.Equal("381 千米", TextOf(Nav + "Panel/CurrentJob/Km/Value"));
        Assert.Equal("到: 布拉格, " + TsTools.MoneyStr(Prefs.Job.Reward), TextOf("UI/DashBoard/BottomBg/CurrentJob"));
        var orbit = Get<OrbitMap>(Nav + "Nav/RawImage");
        Assert.Equal((50f, 35f, 35f), (orbit.distance, orbit.m_orbitX, orbit.m_orbitY)); // midway between the pins
        Host.Frame();
        // After a frame the map tractor is shown within 0.1 of the Berlin pin.
        var tractor = Obj(map + "Tractor").transform; // shown at the route's start, Berlin
        Assert.True(tractor.gameObject.activeSelf && Vector3.Distance(Obj(map + "Canvas/Pins/Berlin").transform.position, tractor.position) < 0.1f);
    }

    [Fact]
    public void JobsNotAllowedWarnAndTheAdTakesThemAnyway()
    {
        Begin();
        // A garage whose first trailer is above the player's level: the board then offers only that one.
        Get<TruckList>("UI/Menu/Garage/Garage").Trailers = new[] { Scenes.TrailerData().Last() };
        // Only the level-12 trailer is offered, so the row shows "Lvl 12" and no Ok mark.
        var row = Select("Bremen");
        Assert.Equal("Lvl 12", Of(row, "Lvl/Text"));
        Assert.True(row.Find("Lvl").gameObject.activeSelf && !row.Find("IsOk/Ok").gameObject.activeSelf);

        // Taps GetJob, checks that the NotOk warning and its ad button are shown, and returns the
        // warning message.
        string Warn()
        {
            Tap(Nav + "Jobs/GetJob/Button");
            Assert.True(On(Nav + "Jobs/Warn/NotOk"));
            Assert.Equal("看广告", TextOf(Nav + "Jobs/Warn/NotOk/Ad/Text"));
            return TextOf(Nav + "Jobs/Warn/NotOk/Text");
        }
        // The message changes with what is missing: at level 1 with no trailer, the first text. At
        // level 12 the trailer alone is missing. With the trailer owned but level 1, the level
        // alone is missing.
        Assert.StartsWith("你需要等级 12 和", Warn());
        Prefs.Level = 12;
        Assert.StartsWith("你没有", Warn());
        Prefs.Level = 1;
        Prefs.SetTruckBought("Overweight");
        Assert.StartsWith("你需要等级 12 为", Warn());
        // None of the warnings took the job.
        Assert.Equal(0, Prefs.Job.JobID);

        // The ad button takes the job anyway and spawns the Overweight trailer.
        Tap(Nav + "Jobs/Warn/NotOk/Ad");
        Assert.Equal(("Overweight", "Bremen", "Overweight"), (Prefs.Job.Name, Prefs.Job.To, GameObject.FindWithTag("Trailer").name));
    }

    [Fact]
    public void CancelFinesAFifthOfTheRewardAndUndoesTheJob()
    {
        Begin();
        Prefs.Money = 10000;
        Select("Leipzig");
        Tap(Nav + "Jobs/GetJob/Button");
        Tap(Nav + "Jobs/Warn/Sure/Yes");
        float reward = Prefs.Job.Reward;
        // Trailer damage is set to 0.5 so that the cancel can be seen resetting it to 1.
        Prefs.TrailerDamage = 0.5f;
        Host.Run(1.5f);

        Tap(Nav + "Panel/CurrentJob/Cancel");
        Tap(Nav + "Panel/CurrentJob/Warn/Sure/Yes");
        Host.Frame();
        // The fine is one fifth of the reward. For example, a 2,000 reward leaves 10,000 − 400 =
        // 9,600.
        Assert.Equal(10000 - reward / 5, Prefs.Money, 2);
        Assert.Equal(TsTools.MoneyStr(Prefs.Money), TextOf(Nav + "Panel/Profile/Panel/Balance"));
        // Cancelling clears the job, the trailer, the navigation path and the park spot, and it
        // shows the marker again.
        Assert.True(Prefs.Job.JobID == 0 && GameObject.FindWithTag("Trailer") == null && Init._navPath == null);
        Assert.Null(Obj("Areas/DeliverAreas/Leipzig/ParkSpot(Clone)"));
        Assert.True(On(Nav + "Panel/NoJob") && !On(Nav + "Panel/CurrentJob") && Marker);
        Assert.Equal(("", 1f), (TextOf("UI/DashBoard/BottomBg/CurrentJob"), Prefs.TrailerDamage));
    }

    [Fact]
    public void CompanyStatsCountWhatIsOwnedAndDone()
    {
        Prefs.SetTruckBought("Daf");
        Prefs.SetTruckBought("Refrigerated");
        Prefs.CompetedJobs = 3;
        Prefs.MoneyEarnt = 12345;
        Prefs.MoneySpent = 2000;
        Prefs.DistanceDriven = 1500;
        Prefs.Level = 2;
        Prefs.Xp = 250;
        Begin(); // the first run also gives the Renault and the CurtainSide
        Tap(Nav + "Jobs/Tabs/Company");

        string[] vals = { "Name", "Vals/TrucksVal", "Vals/TrailersVal", "Vals/JobsVal", "Vals/MoneyEarnedVal", "Vals/MoneySpentVal", "Vals/DistanceDrivenVal", "Xp", "Lvl" };
        // Trucks 2/7 and trailers 2/12 count the owned item plus the one given on the first run.
        // Money and distance use comma formatting. At level 2 the XP target shows 1200.
        Assert.Equal(new[] { "玩家", "2/7", "2/12", "3", "€ 12,345", "€ 2,000", "1,500 KM", "250 / 1200 XP", "Lvl 2" },
            vals.Select(v => TextOf(Nav + "Company/Content/" + v)));
    }
}
