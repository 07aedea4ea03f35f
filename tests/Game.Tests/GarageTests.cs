/*
 * Tests the garage menu: truck and trailer rows, the detail panel, buying, switching the driven
 * truck and customising a truck. Each test writes Prefs first and then calls Start, which puts the
 * game on the garage tab, so rows and panels are built from those values. Assertions read the UI
 * by hierarchy path, along with Prefs and scene objects. Some tests change Prefs partway through
 * to force one branch, such as too little money or a higher level, because the menus read Prefs
 * when a button is tapped.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Utility;
using Xunit;

public class GarageTests : GameTest
{
    /// <summary>
    /// G is the garage menu root, P is the detail panel for the selected truck, and D is the
    /// customising screen that the panel's Upgrade button opens. Balance is the profile balance
    /// text, which a purchase must update.
    /// </summary>
    const string G = "UI/Menu/Garage/";
    const string P = G + "Garage/Detail/Panel/";
    const string D = G + "TruckDetail/";
    const string Balance = "UI/Menu/Navigation/Panel/Profile/Panel/Balance";

    /// <summary>
    /// Rows are named after their truck or trailer, so a row's path is the list content followed by
    /// that name.
    /// </summary>
    static string Row(string truck) => G + "Garage/ScrollView/Viewport/Content/" + truck;
    static string TrailerRow(string trailer) => G + "Trailers/ScrollView/Viewport/Content/" + trailer;
    static bool Shown(string path) => Obj(path).activeSelf;

    /// <summary>
    /// Prefs are written before StartGame so that the scene's first frame reads them. Next it runs
    /// one second of game time, opens the pause menu and switches to the Garage tab. By default the
    /// starting truck is driven, with no money, at level 1.
    /// </summary>
    static void Start(string truck = "Renault", float money = 0, int level = 1)
    {
        Prefs.CurrentTruck = truck;
        Prefs.Money = money;
        Prefs.Level = level;
        StartGame();
        Host.Run(1);
        Tap("UI/Pause");
        Tap("UI/Menu/Navigation/Jobs/Tabs/Garage");
    }

    [Fact]
    public void GarageListsTrucksTwoToARowAndTrailersOneToARow()
    {
        // Level 3 is below the third truck's level 5, so its row must show the lock.
        Start(level: 3);
        Vector2 Pos(string path) => Get<RectTransform>(path).anchoredPosition;
        // Trucks go two to a row. The first two share y -200 at x 50 and x 520, and the third
        // wraps to x 50 at y -410, 210 lower.
        Assert.Equal(new[] { new Vector2(50, -200), new Vector2(520, -200), new Vector2(50, -410) }, new[] { "Renault", "Daf", "Iveco" }.Select(n => Pos(Row(n))));
        // The driven truck's row shows the Driving header and Owned in place of a price. An
        // unowned, unlocked truck's row shows neither the header nor a lock.
        Assert.True(Shown(Row("Renault") + "/Header/Driving") && Shown(Row("Renault") + "/Price/Owned"));
        Assert.False(Shown(Row("Daf") + "/Header/Driving") || Shown(Row("Daf") + "/Lvl"));
        // The row shows the price with a euro sign and a thousands comma. The HP value carries the
        // localized unit that the detail panel leaves out.
        Assert.Equal(("€ 75,000", "450 耐久度"), (TextOf(Row("Daf") + "/Price/Value"), TextOf(Row("Daf") + "/HP/Value")));
        Assert.True(Shown(Row("Iveco") + "/Lvl"));
        Assert.Equal("等级 5", TextOf(Row("Iveco") + "/Lvl/Text"));

        // Trailers go one to a row at x 25. The first row sits at y -290.
        Assert.Equal(new Vector2(25, -290), Pos(TrailerRow("Container")));
        Assert.Equal("集装箱", TextOf(TrailerRow("Container") + "/Header/Text"));
        // The CurtainSide trailer is owned from the start, and CementTank is above level 3.
        Assert.True(Shown(TrailerRow("CurtainSide") + "/Price/Owned") && Shown(TrailerRow("CementTank") + "/Lvl"));
        Tap(TrailerRow("CementTank")); // locked: no purchase
        Assert.False(Shown(G + "Buy"));
        // FoodTank is unlocked at level 3 but costs more than the 0 money, so tapping its row
        // opens the buy dialog on NeedMoney.
        Tap(TrailerRow("FoodTank"));
        Assert.True(Shown(G + "Buy/NeedMoney"));

        // the same level keeps the rows; a new level rebuilds them
        GameObject iveco = Obj(Row("Iveco"));
        // Tapping the tab again at the same level keeps the very same row objects, as Assert.Same
        // confirms.
        Tap("UI/Menu/Navigation/Jobs/Tabs/Garage");
        Host.Frame();
        Assert.Same(iveco, Obj(Row("Iveco")));
        // After the level rises, the tab rebuilds the rows. The old row is destroyed, so Unity's
        // overloaded == makes it equal null, and the new row has no lock because level 5 meets the
        // requirement.
        Prefs.Level = 5;
        Tap("UI/Menu/Navigation/Jobs/Tabs/Garage");
        Host.Frame();
        Assert.True(iveco == null);
        Assert.False(Shown(Row("Iveco") + "/Lvl"));
    }

    [Fact]
    public void DetailShowsPriceOrOwnedTheLockAndBuyOrDrive()
    {
        // 60,000 is below the second truck's 75,000 price, so the Balance line is worth checking
        // against the price.
        Start(money: 60000, level: 3);
        Tap(Row("Renault"));
        Assert.True(Shown(P + "Price/Owned") && Shown(P + "DriveButton"));
        Assert.False(Shown(P + "Price/Value") || Shown(P + "Header/Balance") || Shown(P + "BuyButton") || Shown(P + "Lvl"));
        Assert.False(Get<Button>(P + "DriveButton").interactable); // the truck being driven
        // The detail HP shows the bare number, 400, with no unit.
        Assert.Equal("400", TextOf(P + "Hp/Value"));

        Tap(Row("Daf"));
        // The detail image is the sprite of TruckList entry 1, the second truck in the list.
        Assert.Same(Get<TruckList>(G + "Garage").Trucks[1].Image, Get<Image>(P + "Image").sprite);
        Assert.Equal(("Balance: € 60,000", "€ 75,000"), (TextOf(P + "Header/Balance"), TextOf(P + "Price/Value")));
        Assert.True(Shown(P + "BuyButton") && !Shown(P + "DriveButton") && !Shown(P + "Price/Owned"));

        Tap(Row("Iveco"));
        // A truck above the player's level shows "Lvl 5" in the detail panel, while its row shows
        // the localized label. It offers neither Buy nor Drive.
        Assert.True(Shown(P + "Lvl") && TextOf(P + "Lvl/Text") == "Lvl 5");
        Assert.False(Shown(P + "BuyButton") || Shown(P + "DriveButton"));
    }

    [Fact]
    public void BuyingChargesOnceMarksOwnedAndReportsOwningAll()
    {
        // The starting truck plus these five owned trucks plus the one bought below make 7, the
        // full set counted in company stats, which triggers the truck achievement.
        foreach (var t in new[] { "Daf", "Iveco", "Volvo", "Ford", "Mercedes" })
            Prefs.SetTruckBought(t);
        Start(money: 100000, level: 20);
        Tap(Row("Scania"));
        // Money is lowered after the panel opened. The 200,000 price checked below shows that Buy
        // reads Prefs.Money at tap time and picks NeedMoney over Sure.
        Prefs.Money = 1000;
        Tap(P + "BuyButton");
        Assert.True(Shown(G + "Buy/NeedMoney") && !Shown(G + "Buy/Sure"));

        Prefs.Money = 250000;
        Tap(P + "BuyButton");
        Assert.False(Shown(G + "Buy/NeedMoney"));
        Assert.Equal("Do you want to buy this truck for € 200,000 ?", TextOf(G + "Buy/Sure/Text"));
        Tap(G + "Buy/Sure/Yes");
        // 250,000 minus the 200,000 price leaves 50,000. MoneySpent grows by the same 200,000.
        Assert.Equal((50000f, 200000f), (Prefs.Money, Prefs.MoneySpent));
        Assert.True(Prefs.GetTruckBought("Scania") && Shown(P + "DriveButton") && !Shown(P + "BuyButton") && !Shown(G + "Buy"));
        Assert.True(Shown(Row("Scania") + "/Price/Owned") && !Shown(Row("Scania") + "/Price/Value"));
        Assert.Equal("€ 50,000", TextOf(Balance));
        // Owning every truck reports the achievement at 100 and sets a PlayerPrefs flag under its
        // stored key to 1.
        Assert.Equal((100, 1), (Host.Achievements["truckstacker"], PlayerPrefs.GetInt("trnasdbaoogn2sd")));

        // trailers: bought by tapping the row; the last one completes the set
        foreach (var t in Get<TruckList>(G + "Garage").Trailers.Skip(1).SkipLast(1))
            Prefs.SetTruckBought(t.Name);
        // Every trailer except the starting one and the last, Overweight, is already owned. Buying
        // Overweight leaves 35,000 of the 100,000, so its price is 65,000.
        Prefs.Money = 100000;
        Tap(TrailerRow("Overweight"));
        Tap(G + "Buy/Sure/Yes");
        Tap(TrailerRow("Overweight")); // owned: the row no longer buys
        Assert.False(Shown(G + "Buy"));
        Assert.True(Shown(TrailerRow("Overweight") + "/Price/Owned") && !Shown(TrailerRow("Overweight") + "/Price/Value"));
        Assert.Equal("€ 35,000", TextOf(Balance));
        Assert.Equal(100, Host.Achievements["trailerstacker"]);
    }

    [Fact]
    public void DrivingAnotherTruckPutsItInTheOldOnesPlaceAndEverythingFollows()
    {
        // An owned second truck, Low quality and an active job are set so that the switch must
        // carry the quality keyword and the job's trailer over to the new truck.
        Prefs.SetTruckBought("Daf");
        Prefs.Quality = "Low";
        (Prefs.Job.JobID, Prefs.Job.Name, Prefs.Job.From, Prefs.Job.To) = (1, "Container", "Berlin", "Leipzig"); // its trailer waits
        // A paint choice stored for the second truck, which the new truck's head material must
        // pick up, as checked by the albedo assertion below.
        PlayerPrefs.SetString("sdm33433clrmrikelmDaf", "Orange");
        Start(level: 3);
        // The truck is moved 30 units along x, so the new truck is expected to take this position
        // and not a spawn point.
        Vector3 at = Truck.transform.position + new Vector3(30, 0, 0);
        Truck.transform.position = at;
        // Damage is set before the switch, so the dashboard radial must show 0.6 for the new
        // truck.
        Prefs.TruckDamage = 0.6f;
        Tap(Row("Daf"));
        Tap(P + "DriveButton");

        RCC_CarControllerV3 car = Truck;
        Transform t = car.transform;
        // The new car is named after the truck, is saved as current, and sits under the Truck
        // object at the old position.
        Assert.Equal(("Daf", "Daf", at, Obj("Truck").transform), (car.name, Prefs.CurrentTruck, t.position, t.parent));
        Assert.True(Shown(Row("Daf") + "/Header/Driving") && !Shown(Row("Renault") + "/Header/Driving") && !Shown(G + "Garage/Detail"));
        Assert.True(car.engineRunning && t.Find("Static").gameObject.activeSelf);
        // The trailer and each of its wheel colliders, the arrow, the traffic spawner and each
        // traffic car are rebound to the new car.
        GameObject trailer = GameObject.FindWithTag("Trailer");
        Assert.Same(car, trailer.GetComponent<RCC_TruckTrailer>().carController);
        Assert.All(trailer.GetComponentsInChildren<RCC_WheelCollider>(true), w => Assert.Same(car, w.carController));
        Assert.Same(t.Find("Chassis/Head"), Get<FollowTarget>("Truck/Arrow").target);
        Assert.Same(t, Obj("Truck/Daf/TrafficSpawner").transform.parent);
        Assert.All(Object.FindObjectsOfType<TSSimpleCar2>(), c => Assert.Same(t, c.player));
        Assert.Equal(0.6f, Get<Image>("UI/DashBoard/TruckDamage/Radial").fillAmount);
        Material head = t.Find("Chassis/Head").GetComponent<MeshRenderer>().sharedMaterial;
        Assert.True(head.IsKeywordEnabled("_SPECULARHIGHLIGHTS_OFF"));
        Assert.Equal("Orange", head.GetTexture("_DetailAlbedoMap").name); // Init.SetUpgrade
        Assert.Same(car, Get<RCC_MobileButtons>("UI/Controls").carController);
        Assert.Same(t, Object.FindObjectOfType<NavigationCamera>().target);
        // The menu map tractor holds only Shadow and the new model. The old model is gone from it.
        Transform nav = Obj("Assets/MenuNavigation/Tractor").transform;
        Assert.Equal(new[] { "Shadow", "Daf" }, nav.Cast<Transform>().Select(c => c.name));
        // The interior is stripped from the map copy and its wheels are moved to the UI layer only
        // after a frame, so the frame runs before those checks.
        Host.Frame();
        Assert.Null(nav.Find("Daf/Chassis(Clone)/Head/Interior"));
        Assert.Equal(LayerMask.NameToLayer("UI"), nav.Find("Daf/Wheel Models(Clone)").gameObject.layer);
        // The camera button switches to the inside view, where the new truck's Stick sound plays.
        Tap("UI/DashBoard/Change Camera Button");
        Assert.True(t.Find("Sounds/Stick").GetComponent<AudioSource>().isPlaying); // dashboard
        Tap("UI/OtherButtons/Wiper");
        // The wiper is only seen as active under the new interior after 1.5 seconds of game time.
        Host.Run(1.5f);
        Assert.True(t.Find("Chassis/Head/Interior/Wiper/Wiper1").gameObject.activeSelf);

        // not with a trailer hitched
        Prefs.IsTrailerContacted = true;
        // While a trailer is hitched, Drive shows the Warn box and leaves the current truck and
        // car unchanged.
        Tap(Row("Renault"));
        Tap(P + "DriveButton");
        Assert.True(Shown(G + "Warn") && Prefs.CurrentTruck == "Daf" && car == Truck);
    }

    /// <summary>
    /// Reads the detail albedo texture of a chassis part's shared material. Its name is the paint
    /// colour.
    /// </summary>
    static Texture Paint(Transform truck, string part) =>
        truck.Find("Chassis/" + part).GetComponent<MeshRenderer>().sharedMaterial.GetTexture("_DetailAlbedoMap");

    /// <summary>
    /// Opens the truck's detail panel and taps Upgrade, which builds a copy of the truck under
    /// Assets/TruckDetail.
    /// </summary>
    static void Customise(string truck)
    {
        Tap(Row(truck));
        Tap(P + "Upgrade");
    }

    [Fact]
    public void CustomisingPricesPaintAndItemsAndAppliesThemToTheDrivenTruck()
    {
        Prefs.CurrentTruck = "Daf";
        Prefs.TruckBottomColor = "Green";
        Prefs.TruckMiddleItem = 1;
        Prefs.SetBoughtMiddleItem("Daf", 1);
        Start("Daf", money: 2500, level: 3);
        // The scene value is set to 0.4 so that customising can be seen raising it to 1 and
        // applying can be seen restoring 0.4.
        RenderSettings.reflectionIntensity = 0.4f;
        Customise("Daf");
        Transform copy = Obj("Assets/TruckDetail/Daf(Clone)").transform;
        Assert.Equal(1f, RenderSettings.reflectionIntensity);
        Host.Frame();
        // The copy has no car controller, and the orbit camera targets it after a frame.
        Assert.True(copy.GetComponent<RCC_CarControllerV3>() == null && Get<MouseOrbit>("Assets/TruckDetail/Camera").target == copy);
        // TruckBottomColor paints the Body part, and the saved middle item is instantiated under
        // the copy's Upgrade/Middle.
        Assert.Equal(("Green", "1(Clone)"), (Paint(copy, "Body").name, copy.Find("Chassis/Upgrade/Middle").GetChild(0).name));
        Assert.True(Shown(D + "Options/Middle/1/Selected") && Shown(D + "Options/Middle/1/Owned") && !Shown(D + "Options/Middle/1/Price"));

        // Reads the amount after ": " in the Apply button text.
        string Total() => TextOf(D + "Apply/Text").Split(": ")[1];
        Tap(D + "Colors/Body/Red");
        Tap(D + "Colors/Body/Blue");
        Tap(D + "Colors/Head/Red");
        // Body was changed twice but is charged once, and Head once: 2 parts × 500 = 1,000.
        Assert.Equal("€ 1,000", Total()); // 500 a part, once
        Assert.Equal("Blue", Paint(copy, "Body").name);
        Tap(D + "Options/Top/1");
        Tap(D + "Options/Middle/2");
        // The top item and middle item 2 together add 3,000.
        Assert.Equal("€ 4,000", Total());
        Tap(D + "Options/Middle/1"); // owned: free
        // Switching to the owned middle item 1 drops 2,000, so middle item 2 cost 2,000 and top
        // item 1 cost 1,000. Paint 1,000 plus top 1,000 gives the 2,000 shown.
        Assert.Equal("€ 2,000", Total());
        Tap(D + "Options/Bottom/3");
        Tap(D + "Options/Bottom/Remove");
        // Choosing bottom item 3 and then Remove leaves the total at 2,000. Remove also hides
        // itself and the Selected mark.
        Assert.Equal("€ 2,000", Total());
        Assert.False(Shown(D + "Options/Bottom/3/Selected") || Shown(D + "Options/Bottom/Remove"));

        // 1,500 is below the 2,000 total, so Yes shows NoMoney and saves nothing.
        Prefs.Money = 1500;
        Tap(D + "Apply");
        Tap(D + "Sure/Bg/Yes");
        Assert.True(Shown(D + "NoMoney") && Prefs.TruckTopItem == 0);
        Tap(D + "NoMoney/Ok");
        Assert.False(Shown(D + "NoMoney"));

        // The confirm dialog is still open. With 2,500, paying 2,000 leaves 500.
        Prefs.Money = 2500;
        Tap(D + "Sure/Bg/Yes");
        Assert.Equal((500f, 2000f), (Prefs.Money, Prefs.MoneySpent));
        // Head is stored as the top colour. The removed bottom item is saved as 0.
        Assert.Equal(("Blue", "Red", 1, 1, 0), (Prefs.TruckBottomColor, Prefs.TruckTopColor, Prefs.TruckTopItem, Prefs.TruckMiddleItem, Prefs.TruckBottomItem));
        Assert.True(Prefs.GetBoughtTopItem("Daf", 1) && TextOf(Balance) == "€ 500");
        // Applying hides both the customising UI and the Assets/TruckDetail copy.
        Assert.False(Obj(D.TrimEnd('/')).activeSelf || Obj("Assets").transform.Find("TruckDetail").gameObject.activeSelf);
        Transform t = Truck.transform;
        Assert.Equal((0.4f, "Blue", "Red"), (RenderSettings.reflectionIntensity, Paint(t, "Body").name, Paint(t, "Head").name));
        Host.Frame();
        // The top item appears under the driven truck's Chassis/Head/Upgrade/Top only after a
        // frame.
        Assert.Equal("1(Clone)", t.Find("Chassis/Head/Upgrade/Top").GetChild(0).name);
    }

    [Fact]
    public void CustomisingAnotherTruckStartsFromItsOwnItems()
    {
        Prefs.TruckMiddleItem = 1; // Renault's
        Prefs.SetBoughtMiddleItem("Renault", 1);
        Prefs.SetTruckBought("Daf");
        Start(level: 3);
        Customise("Renault");
        Tap(D + "Close");
        Tap(Row("Daf"));
        Tap(P + "DriveButton");
        Customise("Daf");
        // The second truck owns no middle item, so its copy starts with an empty middle slot and
        // does not use the first truck's saved item 1.
        Assert.Equal(0, Obj("Assets/TruckDetail/Daf(Clone)/Chassis/Upgrade/Middle").transform.childCount);
        Tap(D + "Sure/Bg/Yes");
        // Confirming saves item 0 for the driven truck and buys nothing.
        Assert.Equal(0, Prefs.TruckMiddleItem);
        Assert.False(Prefs.GetBoughtMiddleItem("Daf", 1));
    }
}
