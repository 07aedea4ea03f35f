// The game scene's UI root: dashboard, controls, pop-up panels, settings, and the menu with the
// job board (UI/Menu/Navigation) and the garage (UI/Menu/Garage).
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using FluffyUnderware.Curvy.Generator.Modules;

public static partial class Scenes
{
    static void BuildUI()
    {
        var ui = Root("UI", true);
        Img(ui, "Transition");

        // ---- dashboard ----
        var dash = Obj(ui, "DashBoard");
        var db = dash.AddComponent<DashboardButtons>();
        var di = dash.AddComponent<RCC_DashboardInputs>();
        // Each dashboard button made through D calls DashboardButtons.OnClick with a case name,
        // such as "Wreck" or "Gear". The path is relative to the UI root, so it keeps its
        // "DashBoard/", "Controls/" or "OtherButtons/" prefix.
        Button D(string path, string button) => Btn(ui, path, () => db.OnClick(button));
        // These fourteen objects get an Animation component before any of their children are made.
        // The loop also creates "Controls", "Pause", "OtherButtons" and "Autopark" here, ahead of
        // the code further down that fills them.
        foreach (var p in new[] { "DashBoard/Fuel", "DashBoard/TruckDamage", "DashBoard/Nav", "DashBoard/NavPercentage", "DashBoard/RPM",
                     "DashBoard/BottomBg", "DashBoard/Change Camera Button", "DashBoard/Headlights Button", "DashBoard/Tow Button",
                     "Controls", "Pause", "OtherButtons", "NavMask/Masked", "Autopark" })
            Add<Animation>(ui, p);

        // RCC_DashboardInputs gets the radial Image itself, but the RPM and km/h needles below are
        // handed over as their GameObjects.
        di.FuelGuage = Img(ui, "DashBoard/Fuel/Radial");
        Off(D("DashBoard/Fuel/FuelRunOut", "FuelRunOut"));
        Txt(ui, "DashBoard/Fuel/Message/Image/Text");
        Off(Obj(ui, "DashBoard/Fuel/Message"));
        Img(ui, "DashBoard/TruckDamage/Radial");
        Off(D("DashBoard/TruckDamage/Wreck", "Wreck"));
        Txt(ui, "DashBoard/TruckDamage/Message/Image/Text");
        Off(Obj(ui, "DashBoard/TruckDamage/Message"));
        Txt(ui, "DashBoard/Nav/Text/KmLeft");
        Off(Img(ui, "DashBoard/NavPercentage"));
        di.RPMNeedle = Obj(ui, "DashBoard/RPM/Needle", typeof(Image));
        di.KmhNeedle = Obj(ui, "DashBoard/RPM/KmhNeedle", typeof(Image));
        // Speed, gear and unit labels start as "0", "N" and "KM/H" until RCC_DashboardInputs
        // writes them.
        di.KMHLabel = Txt(ui, "DashBoard/RPM/Speed", "0");
        di.GearLabel = Txt(ui, "DashBoard/RPM/Gear", "N");
        di.SpeedType = Txt(ui, "DashBoard/RPM/Unit", "KM/H");
        // The inside (cockpit) camera's copies of speed, gear and km left.
        di.KMHLabelInside = Txt(ui, "DashBoard/InCam/Speed");
        di.GearLabelInside = Txt(ui, "DashBoard/InCam/Gear");
        Txt(ui, "DashBoard/InCam/KmLeft");
        di.Hour = Txt(ui, "DashBoard/BottomBg/Hour", "12:00");
        Txt(ui, "DashBoard/BottomBg/CurrentJob");
        Off(Txt(ui, "DashBoard/BottomBg/CargoDamage", "Cargo damaged!"));
        D("DashBoard/Change Camera Button", "Camera");
        Txt(ui, "DashBoard/Change Camera Button/Text", "3/3");
        // DashboardButtons keeps the Image on the button's own object rather than the Button
        // component. The two indicator buttons below are handled the same way.
        db.Headlights = D("DashBoard/Headlights Button", "Headlight").GetComponent<Image>();
        db.leftIndicator = Img(ui, "DashBoard/Indicators/Left");
        db.rightIndicator = Img(ui, "DashBoard/Indicators/Right");
        db.leftIndicatorButton = D("DashBoard/LeftIndicator", "LeftIndicator").GetComponent<Image>();
        db.rightIndicatorButton = D("DashBoard/RightIndicator", "RightIndicator").GetComponent<Image>();

        // ---- driving controls ----
        Obj(ui, "Controls", typeof(RCC_MobileButtons));
        Add<SteeringWheel>(ui, "Controls/SteeeringWheel/Steering Wheel");
        At(Obj(ui, "Controls/SteeeringWheel/Steering Wheel"), new Vector3(320, 260, 0)); // its place on the native screen
        D("Controls/Gear", "Gear");
        Img(ui, "Controls/Gear/img");
        Txt(ui, "Controls/Gear/Text", "D");
        D("Controls/ManualGear/Up", "GearUp");
        D("Controls/ManualGear/Down", "GearDown");
        Off(Obj(ui, "Controls/ManualGear"));
        D("Controls/CC/CC", "CC");
        // The connect-trailer button starts hidden, but its OnClick("ConnectTrailer") listener is
        // already attached.
        Off(D("Controls/ConnectTrailer", "ConnectTrailer"));

        // The pause object now holds an Animation and a MenuEnable with an empty clip as its song.
        // Its click handler, JobList.SetList, is attached at the end of BuildMenu.
        Add<MenuEnable>(ui, "Pause").song = new AudioClip();
        D("OtherButtons", "OtherButtons");
        // Wiper and hazard buttons start hidden. DashboardButtons gets their Images, just as it
        // does for the headlights.
        db.wiperButton = Off(D("OtherButtons/Wiper", "Wiper")).GetComponent<Image>();
        db.hazardButton = Off(D("OtherButtons/Hazard", "HazardLights")).GetComponent<Image>();
        Off(D("OtherButtons/StartEngine", "StartStop"));
        // Per the game scene, the minimap camera's picture is shown through this RawImage.
        Add<RawImage>(ui, "NavMask/Masked");
        Off(D("StartEngine", "StartEngine"));
        var warn = Obj(ui, "Warn");
        // The closure captures warn, so the Ok button can hide the panel even though warn is
        // switched off right after.
        Btn(ui, "Warn/Ok", () => warn.SetActive(false));
        Off(warn);

        // ---- pop-ups ----
        var repairGas = Obj(ui, "RepairGas");
        Txt(ui, "RepairGas/Bg/Text");
        Btn(ui, "RepairGas/Bg/Pay");
        Txt(ui, "RepairGas/Bg/Pay/Text");
        Btn(ui, "RepairGas/Bg/Watch");
        Txt(ui, "RepairGas/Bg/Watch/Text");
        Btn(ui, "RepairGas/Bg/Close", () => repairGas.SetActive(false));
        Off(repairGas);

        // RescueTruck sits on the RescueMenu object. Its Yes, Video and No buttons call it
        // directly instead of going through DashboardButtons.
        var rescue = Add<RescueTruck>(ui, "RescueMenu");
        Txt(ui, "RescueMenu/Window/Text");
        // The Yes button passes false to Rescue. The Video button calls the separate Video method
        // instead.
        Btn(ui, "RescueMenu/Window/Yes", () => rescue.Rescue(false));
        Txt(ui, "RescueMenu/Window/Yes/Text");
        Btn(ui, "RescueMenu/Window/Video", rescue.Video);
        Txt(ui, "RescueMenu/Window/Video/Text");
        Btn(ui, "RescueMenu/Window/No", rescue.HideUI);
        Off(rescue);
        // The tow button bypasses D and opens the rescue menu through RescueTruck.ShowUI, which is
        // still wired while the menu is hidden.
        Btn(ui, "DashBoard/Tow Button", rescue.ShowUI);

        var jf = Add<JobFunctions>(ui, "JobDone");
        Img(ui, "JobDone/Panel/Top/Logo/Ring");
        Add<RawImage>(ui, "JobDone/Panel/Top/Logo/Mask/Logo");
        foreach (var p in new[] { "Top/XP", "Top/Lvl", "Top/Dist/Text", "Top/Time/Text", "Content/Reward", "Content/Park", "Content/Damage",
                     "Content/Total", "Content/RewardXP", "Content/ParkXP", "Content/DamageXP", "Content/TotalXP" })
            Txt(ui, "JobDone/Panel/" + p);
        // Continue also resumes normal time (JobFunctions.TimeStop slowed it to 2%): the one method in
        // the scripts that restores it is RescueTruck.HideUI, which also keeps the rescue menu closed.
        Btn(ui, "JobDone/Panel/Continue", () => { jf.Continue(); rescue.HideUI(); });
        // The job-done panel starts hidden with all twelve of its text fields and its Continue
        // button already built.
        Off(jf);

        Btn(ui, "Autopark/Bg/Button");
        Off(Obj(ui, "Autopark/Bg/Wrong"));
        Off(Obj(ui, "Autopark/Bg/Slider"));
        Off(Obj(ui, "Autopark"));

        // ---- settings: each control names its case in SettingMenuButtons.Button ----
        var settings = Obj(ui, "SettingsPanel", typeof(OnSettingsEnable));
        // The twenty names split into three kinds: "Time" is a button, "Sound" and "Sensitivity"
        // are sliders, and the other seventeen are toggles.
        foreach (var b in "QualityLow QualityMedium QualityHigh Res50 Res75 Res100 ShadowOff ShadowOn ColorOn ColorOff BloomOn BloomOff ControllerButton ControllerSteer ControllerTilt GearAutomatic GearManual Sound Sensitivity Time".Split(' '))
        {
            var s = Add<SettingMenuButtons>(ui, "SettingsPanel/" + b);
            // SettingMenuButtons learns which case it is from this name, so the string must match
            // a case there exactly.
            s.Button = b;
            if (b == "Time")
                Btn(ui, "SettingsPanel/Time", s.OnClicked);
            else if (b == "Sound" || b == "Sensitivity")
                Add<Slider>(ui, "SettingsPanel/" + b).onValueChanged.AddListener(_ => s.OnClicked());
            else
            {
                // One toggle group per choice set (QualityGroup, ResGroup, ShadowGroup, ...).
                var t = Add<Toggle>(ui, "SettingsPanel/" + b);
                // The group name is the first character plus the lowercase run after it, followed
                // by "Group". For example, "QualityLow" becomes QualityGroup, "Res75" stops at the
                // digit and becomes ResGroup, and "ControllerTilt" becomes ControllerGroup.
                t.group = Add<ToggleGroup>(ui, "SettingsPanel/" + new string(b.TakeWhile((c, i) => i == 0 || char.IsLower(c)).ToArray()) + "Group");
                // The toggle's value is ignored. Because a ToggleGroup switches one toggle off as
                // another switches on, OnClicked also runs for the toggle that was turned off.
                t.onValueChanged.AddListener(_ => s.OnClicked());
            }
        }
        D("SettingsPanel/Quit", "Quit");
        Btn(ui, "SettingsPanel/Close", () => settings.SetActive(false));
        Off(settings);
        Off(Txt(ui, "debug"));

        // The menu is built last because its Settings tab opens the panel made above.
        BuildMenu(ui, settings);
    }

    /// <summary>
    /// This builds the job board, company stats, current-job panel, map view and garage under
    /// UI/Menu. Each pop-up is wired first and then hidden, and the tab buttons are connected at
    /// the end.
    /// </summary>
    static void BuildMenu(Transform ui, GameObject settings)
    {
        // ---- job board ----
        var nav = Obj(ui, "Menu/Navigation");
        var jl = nav.AddComponent<JobList>();
        var n = nav.transform;
        var jobs = Obj(n, "Jobs");
        // The job header block starts with the text "3" and is then hidden.
        Txt(n, "Jobs/Header/Block/Text", "3");
        Off(Obj(n, "Jobs/Header/Block"));
        Obj(n, "Jobs/ScrollView/Viewport/Content");
        Btn(n, "Jobs/GetJob/Button");
        var jobWarn = Obj(n, "Jobs/Warn");
        Btn(n, "Jobs/Warn/Sure/Yes");
        // The No button only closes the warning. The Yes button above has no listener here.
        Btn(n, "Jobs/Warn/Sure/No", () => jobWarn.SetActive(false));
        Txt(n, "Jobs/Warn/NotOk/Text");
        Btn(n, "Jobs/Warn/NotOk/Ad", jl.WatchAd);
        Txt(n, "Jobs/Warn/NotOk/Ad/Text");
        Off(Obj(n, "Jobs/Warn/NotOk"));
        Off(jobWarn);
        // The ad-job button calls GetJobFromAd with true.
        Btn(n, "Jobs/JobFromAd/Get", () => jl.GetJobFromAd(true));
        Off(Obj(n, "Jobs/JobFromAd"));
        Off(Obj(n, "Jobs/GoToCity"));
        Btn(n, "Jobs/Close", () => jobs.SetActive(false));
        Off(jobs);

        var company = Obj(n, "Company", typeof(CompanyStats));
        foreach (var p in new[] { "Name", "Vals/TrucksVal", "Vals/TrailersVal", "Vals/JobsVal", "Vals/MoneyEarnedVal", "Vals/MoneySpentVal", "Vals/DistanceDrivenVal", "Xp", "Lvl" })
            Txt(n, "Company/Content/" + p);
        Btn(n, "Company/Close", () => company.SetActive(false));
        Off(company);

        var panel = Obj(n, "Panel");
        Txt(n, "Panel/Profile/Panel/Balance");
        Obj(n, "Panel/NoJob");
        Add<Slider>(n, "Panel/CurrentJob/Perc").maxValue = 100; // the route progress in percent
        Txt(n, "Panel/CurrentJob/Perc/Fill Area/Fill/Km");
        Img(n, "Panel/CurrentJob/Trailer");
        foreach (var p in new[] { "Path", "Reward/Value", "Km/Value", "CargoDamage/Value", "KMP/Value", "Warn/Sure/Text" })
            Txt(n, "Panel/CurrentJob/" + p);
        var cancelWarn = Obj(n, "Panel/CurrentJob/Warn");
        // Confirming cancels the job through JobList first and then closes the confirmation.
        Btn(n, "Panel/CurrentJob/Warn/Sure/Yes", () => { jl.CancelJob(); cancelWarn.SetActive(false); });
        Btn(n, "Panel/CurrentJob/Warn/Sure/No", () => cancelWarn.SetActive(false));
        Off(cancelWarn);
        Btn(n, "Panel/CurrentJob/Cancel", () => cancelWarn.SetActive(true));
        Btn(n, "Panel/Close", () => panel.SetActive(false));
        Off(panel);
        // The job board's map view, looking at Assets/MenuNavigation.
        var orbit = Add<OrbitMap>(n, "Nav/RawImage");
        Add<RawImage>(n, "Nav/RawImage");
        // The map camera is taken from the Assets root, so BuildAssetsRoot must run before
        // BuildUI. BuildGame calls it first, and that camera starts disabled.
        orbit.mapCamera = roots["Assets"].Find("MenuNavigation/Camera").GetComponent<Camera>();

        // Route-arrow generator template (Init.SetNavArrows).
        Add<InputSplinePath>(n, "Generator/Spline Path");
        Obj(n, "Generator/Create GameObject/Arrow1");
        Obj(n, "Generator/Create GameObject/Arrow2");
        // The generator template stays hidden. Init.SetNavArrows works from it.
        Off(Obj(n, "Generator"));

        // Job row template (not under Content, whose children are replaced).
        var job = Obj(n, "SampleJob", typeof(Image), typeof(Button));
        foreach (var p in new[] { "Header/Text", "Reward/Value", "Distance/Value", "Load/Value", "Rating", "Lvl/Text" })
            Txt(job.transform, p);
        Off(Obj(job.transform, "IsOk/Ok"));
        Obj(job.transform, "IsOk/NotOk");
        Img(job.transform, "Trailer");
        // JobList keeps the hidden job row, because Off hands back the object it turns off.
        jl.sampleJob = Off(job);

        // ---- garage ----
        var garage = Obj(ui, "Menu/Garage");
        var g = garage.transform;
        var tl = Add<TruckList>(g, "Garage");
        // These are the same TruckData and TrailerData lists that RegisterAssets uses to name the
        // "Truck/<Name>" and "Trailer/<Name>" prefabs.
        tl.Trucks = TruckData();
        tl.Trailers = TrailerData();
        Obj(g, "Garage/ScrollView/Viewport/Content");
        Img(g, "Garage/Detail/Panel/Image");
        Txt(g, "Garage/Detail/Panel/Header/Balance");
        Txt(g, "Garage/Detail/Panel/Price/Value");
        Obj(g, "Garage/Detail/Panel/Price/Owned");
        Txt(g, "Garage/Detail/Panel/Lvl/Text");
        Txt(g, "Garage/Detail/Panel/Hp/Value");
        Btn(g, "Garage/Detail/Panel/BuyButton");
        Btn(g, "Garage/Detail/Panel/DriveButton");
        var detail = Obj(g, "Garage/Detail");
        Btn(g, "Garage/Detail/Close", () => detail.SetActive(false));
        Off(detail);
        // The row variable is reused for the trailer template once the truck template has been
        // stored.
        var row = Obj(g, "Garage/SampleTruck", typeof(Image), typeof(Button));
        Off(Obj(row.transform, "Header/Driving"));
        Img(row.transform, "Truck");
        Txt(row.transform, "Lvl/Text");
        Off(Obj(row.transform, "Lvl"));
        Txt(row.transform, "Price/Value");
        Off(Obj(row.transform, "Price/Owned"));
        Txt(row.transform, "HP/Value");
        tl.sampleTruck = Off(row);
        row = Obj(g, "Garage/SampleTrailer", typeof(Image), typeof(Button));
        Txt(row.transform, "Header/Text");
        Img(row.transform, "Truck");
        Txt(row.transform, "Lvl/Text");
        Off(Obj(row.transform, "Lvl"));
        Txt(row.transform, "Price/Value");
        Off(Obj(row.transform, "Price/Owned"));
        tl.sampleTrailer = Off(row);
        Obj(g, "Trailers/ScrollView/Viewport/Content");
        var buy = Obj(g, "Buy");
        Off(Obj(g, "Buy/NeedMoney"));
        Txt(g, "Buy/Sure/Text");
        Btn(g, "Buy/Sure/Yes");
        Off(Obj(g, "Buy/Sure"));
        Btn(g, "Buy/Close", () => buy.SetActive(false));
        Off(buy);
        var garageWarn = Obj(g, "Warn");
        Btn(g, "Warn/Ok", () => garageWarn.SetActive(false));
        Off(garageWarn);

        // Upgrade shop (TruckDetail): numbered items per slot, colours, apply.
        var td = Add<TruckDetail>(g, "TruckDetail");
        var d = td.transform;
        // The slot counts (Top 2, Middle 3, Bottom 3) match the "Truck/Upgrade/<slot>/<i>" assets
        // registered in RegisterAssets.
        foreach (var (slot, count) in new[] { ("Top", 2), ("Middle", 3), ("Bottom", 3) })
        {
            Off(Btn(d, "Options/" + slot + "/Remove", () => td.RemoveSelection(slot)));
            Obj(d, "Options/" + slot + "/Close");
            for (int i = 1; i <= count; i++)
            {
                // A fresh copy of i is made on each pass. Without it, every button would capture
                // the shared loop variable and see its final value: 3 for Top and 4 for the other
                // slots.
                int item = i;
                // The slot string selects the TruckDetail method. For example, the Middle item 2
                // button calls InstiateMiddle(2).
                Btn(d, "Options/" + slot + "/" + i, () => { if (slot == "Top") td.InstiateTop(item); else if (slot == "Middle") td.InstiateMiddle(item); else td.InstiateBottom(item); });
                Off(Obj(d, "Options/" + slot + "/" + i + "/Selected"));
                Txt(d, "Options/" + slot + "/" + i + "/Price", (1000 * i).ToString()); // placeholder prices
                Off(Obj(d, "Options/" + slot + "/" + i + "/Owned"));
            }
        }
        // There are seven colours here: Grey plus the six registered as Truck/Colors textures.
        // Each colour gets both a body button and a head button, for fourteen in all.
        foreach (var c in new[] { "Grey", "Black", "Blue", "Green", "Orange", "Red", "Yellow" })
        {
            Btn(d, "Colors/Body/" + c, () => td.ChangeColor(c));
            Btn(d, "Colors/Head/" + c, () => td.ChangeHeadColor(c));
        }
        var noMoney = Off(Obj(d, "NoMoney"));
        Btn(d, "NoMoney/Ok", () => noMoney.SetActive(false));
        var sure = Obj(d, "Sure");
        Btn(d, "Apply", () => sure.SetActive(true));
        Txt(d, "Apply/Text");
        Txt(d, "Sure/Bg/Text");
        // The confirmation closes before ApplyChanges runs.
        Btn(d, "Sure/Bg/Yes", () => { sure.SetActive(false); td.ApplyChanges(); });
        Btn(d, "Sure/Bg/No", () => sure.SetActive(false));
        Off(sure);
        Btn(d, "Close", () => td.gameObject.SetActive(false));
        Off(td);
        // The garage detail's Upgrade button opens the upgrade shop through TruckDetail.SetTruck.
        Btn(g, "Garage/Detail/Panel/Upgrade", td.SetTruck);
        // TruckList.Close runs before the garage is hidden.
        Btn(g, "Garage/Close", () => { tl.Close(); garage.SetActive(false); });
        Off(garage);

        // Menu buttons: the pause button opens the job board, whose tabs open the other pages.
        Btn(ui, "Pause", jl.SetList);
        // The Current tab swaps the job list for the current-job panel and then fills that panel
        // from JobList.
        Btn(n, "Jobs/Tabs/Current", () => { jobs.SetActive(false); panel.SetActive(true); jl.SetCurrentJobMenu(); });
        Btn(n, "Jobs/Tabs/Company", () => company.SetActive(true));
        // The garage is activated first, and then TruckList fills its rows.
        Btn(n, "Jobs/Tabs/Garage", () => { garage.SetActive(true); tl.SetList(); });
        Btn(n, "Jobs/Tabs/Settings", () => settings.SetActive(true));
    }
}
