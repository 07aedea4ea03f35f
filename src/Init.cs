/*
 * Sets up the driving scene from saved preferences: Awake spawns the chosen truck with its paint
 * and add-on items, places it at the saved spot or a spawn point, and attaches the current job's
 * trailer. Start applies screen, quality and control settings, builds the job's navigation path,
 * and either starts the intro camera sequence or hands the camera straight to the controller.
 * Update fades out the black transition once isMapSet is true, then drives the intro camera until
 * ShakeMotor sets isEngineStarted and the camera settles behind the truck. A one-second coroutine
 * ties reflections, interior emission, light and colour-grading exposure to the sky. Every three
 * seconds navigation progress is measured along the path's splines into navperc, which SaveGame
 * stores as text in Prefs.NavPercentage and Awake reads back.
 */
using FluffyUnderware.Curvy;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.PostProcessing;

public class Init : MonoBehaviour
{

    /// <summary>
    /// Camera controller on this object; it stays off during the intro and is enabled when Update
    /// finishes the intro or when Start skips it.
    /// </summary>
    private VehicleCameraController vcc;
    /// <summary>
    /// Truck instance spawned in Awake under the "Truck" object; SetTruck can rebind it to whatever
    /// truck controller is found in the scene.
    /// </summary>
    private GameObject truck;
    /// <summary>
    /// Set by SpawnTrailer; SaveGame reads its rotation only while the trailer is connected.
    /// </summary>
    private Transform trailerTransform;
    /// <summary>
    /// Set at the end of ShakeMotor; it switches Update from the approach phase of the intro to the
    /// follow phase.
    /// </summary>
    private bool isEngineStarted = false;
    /// <summary>
    /// Once true, Update stops moving the camera and leaves it to the controller.
    /// </summary>
    private bool isCamActivated = false;
    /// <summary>
    /// True only when SpawnTrailer attached the trailer; Update then backs the camera off by the
    /// orbit distance instead of a fixed 10 units.
    /// </summary>
    private bool isTrailer = false;
    /// <summary>
    /// First shared materials of the cab interior and steering wheel; their emission colour is
    /// refreshed every second, and being shared materials the change reaches every renderer that
    /// uses them.
    /// </summary>
    private Material interior;
    private Material wheel;
    /// <summary>
    /// Assigned only in _setPostEffects when colour grading or bloom is on, which is why later uses
    /// sit behind those flags.
    /// </summary>
    private PostProcessingBehaviour behaviour;
    /// <summary>
    /// Copy of the profile's colour-grading settings; edits take effect only when the copy is
    /// assigned back to the profile.
    /// </summary>
    private ColorGradingModel.Settings cgm;

    #region Public variables
    public bool setMobileButtons = false;
    /// <summary>
    /// Replaced in Awake by FindObjectOfType, so an Inspector value is not kept.
    /// </summary>
    public TOD_Sky sky;
    /// <summary>
    /// Forced to true in Awake on platforms other than the Windows editor and player unless
    /// setMobileButtons is set.
    /// </summary>
    public bool startAnimate = false;
    /// <summary>
    /// When false, the saved truck position and saved trailer rotation are ignored.
    /// </summary>
    public bool RememberPosition = true;
    [HideInInspector]
    public bool isColorGradingOn = false;
    [HideInInspector]
    public bool isBloomOn = false;
    #endregion


    [HideInInspector]
    public Transform _navPath;
    /// <summary>
    /// Loop flag for CalculateLeftLength; FinishJob clears it so the loop ends at its next check.
    /// </summary>
    bool _calculatePerc = false;
    /// <summary>
    /// Job distance in km, scaled by progress to give the km-left text.
    /// </summary>
    float _percTotatlKm = 0;
    [HideInInspector]
    public float _navPercTotalLength = 0;
    [HideInInspector]
    public float _navPercFinishedLength = 0;
    [HideInInspector]
    public float _navYuzde = 0;
    Text KMLeft;
    Text KMLeftInside;
    [HideInInspector]
    public bool isInside = false;
    Image NavPercImage;
    bool isLoaded = false;
    bool isMapSet = false;
    GameObject Transition;
    /// <summary>
    /// Saved progress text: entries of the form "name:completed:length|", parsed by
    /// CalculateNavigationLength.
    /// </summary>
    string savedPercentage = string.Empty;

    /// <summary>
    /// Random point near the front of the truck that the intro camera drifts to; set in
    /// SetStartAnim.
    /// </summary>
    private Vector3 animateTo;
    /// <summary>
    /// Starts at 1, fully opaque black, and eases toward 0 in Update.
    /// </summary>
    private float transitionAlpha = 1;
    /// <summary>
    /// Speed factor of the intro follow phase; it creeps from 10 toward 50.
    /// </summary>
    private float t = 10;
    /// <summary>
    /// Colour-grading post exposure: 0 by day, 1.5 at night, in between during twilight.
    /// </summary>
    private float exposure;
    /// <summary>
    /// daySet and nightSet record that exposure reached its day or night end; once both are true
    /// exposure stops being recomputed, and each day/night switch clears one of them.
    /// </summary>
    private bool daySet = false;
    private bool nightSet = false;
    /// <summary>
    /// Last sky LerpValue seen, so exposure is recomputed only when it changes.
    /// </summary>
    private float lerp;
    /// <summary>
    /// One wait object reused by the reflection loop instead of allocating one each second.
    /// </summary>
    private WaitForSeconds shortWait = new WaitForSeconds(1);
    /// <summary>
    /// Tracks whether the sky's light source is on, so it is switched only once per day/night
    /// change.
    /// </summary>
    private bool isEnabled = true;

    [HideInInspector]
    public bool isInterior = true;

    private void Awake()
    {

        // Caps the frame rate at 60.
        Application.targetFrameRate = 60;

        // First run only: two items are recorded as bought and the tutorial is shown with the
        // player's name; clearing FirstRun keeps this from repeating.
        if (Prefs.FirstRun)
        {
            Prefs.SetTruckBought("Renault");
            Prefs.SetTruckBought("CurtainSide");
            Instantiate(Resources.Load("Tutorial"), GameObject.Find("UI").transform);
            GameObject.Find("UI").transform.Find("Tutorial(Clone)/Start/Page1/Shadow/Welcome").GetComponent<Text>().text = "Welcome " + Prefs.Player;
            Prefs.FirstRun = false;

        }

        // The fuel gauge starts from Prefs.Fuel, and SaveGame writes the gauge's fill back to
        // Prefs.Fuel.
        GameObject.Find("UI/DashBoard/Fuel/Radial").GetComponent<Image>().fillAmount = Prefs.Fuel;

        // The black transition is shown now and faded by Update once Start sets isMapSet.
        Transition = GameObject.Find("UI").transform.Find("Transition").gameObject;
        Transition.SetActive(true);

        // Every child of Map except Cities and LoadMap, and every child of Cities, is switched on
        // here and switched off again in Start.
        foreach (Transform t in GameObject.Find("Map").transform)
        {
            if (t.name != "Cities" && t.name != "LoadMap")
                t.gameObject.SetActive(true);

        }
        foreach (Transform t in GameObject.Find("Map/Cities").transform)
        {
            t.gameObject.SetActive(true);
        }

        sky = FindObjectOfType<TOD_Sky>();

        vcc = GetComponent<VehicleCameraController>();

        // A stored time of 0 means no saved time, so the day starts at noon of the current date.
        if (Prefs.Time == 0L)
        {
            Prefs.Time = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 12, 0, 0).Ticks;
        }
        sky.Cycle.Ticks = Prefs.Time;


        // Read here, before any SaveGame call could overwrite the stored progress.
        savedPercentage = Prefs.NavPercentage;

        // setMobileButtons forces mobile controls; otherwise the Windows editor and player get
        // keyboard, and every other platform gets mobile controls plus the intro animation.
        if (setMobileButtons)
            RCC_Settings.Instance.controllerType = RCC_Settings.ControllerType.Mobile;
        else
        {
            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
            {
                RCC_Settings.Instance.controllerType = RCC_Settings.ControllerType.Keyboard;
            }
            else
            {
                startAnimate = true;
                RCC_Settings.Instance.controllerType = RCC_Settings.ControllerType.Mobile;
            }
        }

        string t_name = Prefs.CurrentTruck;

        // The prefab is loaded from "Truck/<name>"; naming the instance the same lets the
        // "Truck/<name>/TrafficSpawner" lookup below find it.
        truck = (GameObject)Instantiate(Resources.Load("Truck/" + t_name), GameObject.Find("Truck").transform);
        truck.name = t_name;
        // Needs truck assigned first, since it works on the truck's children.
        SetUpgrade();


        // A zero saved position counts as no saved position; without one the tagged spawn point is
        // used, and without that the prefab's own placement stays.
        if (Prefs.LastPosition != default(Vector3) && RememberPosition)
        {
            truck.transform.position = Prefs.LastPosition;
            truck.transform.rotation = Prefs.LastRotation;
        }
        else
        {
            if (GameObject.FindWithTag("SpawnPoint"))
            {
                truck.transform.position = GameObject.FindWithTag("SpawnPoint").transform.position;
                truck.transform.rotation = GameObject.FindWithTag("SpawnPoint").transform.rotation;
            }
        }
        // The traffic spawner moves from the camera to the truck and is then centred on it through
        // the path that uses the truck's name.
        GameObject.Find("Truck/Camera/TrafficSpawner").transform.parent = truck.transform;
        GameObject.Find("Truck/" + t_name + "/TrafficSpawner").transform.localPosition = new Vector3(0, 0, 0);
        // Any exception while spawning the trailer clears the job id instead of stopping Awake.
        try
        {
            if (Prefs.Job.JobID != 0)
                SpawnTrailer();
        }
        catch
        {
            Prefs.Job.JobID = 0;
        }
        KMLeft = GameObject.Find("UI/DashBoard/Nav/Text/KmLeft").GetComponent<Text>();
        KMLeftInside = GameObject.Find("UI/DashBoard/InCam/KmLeft").GetComponent<Text>();
        NavPercImage = GameObject.Find("UI/DashBoard").transform.Find("NavPercentage").GetComponent<Image>();

        // Taken after the truck exists because the reflection update below sets their emission
        // colour.
        interior = truck.transform.Find("Chassis/Head/Interior/Interior").GetComponent<MeshRenderer>().sharedMaterials[0];
        wheel = truck.transform.Find("Chassis/Head/Interior/Wheel").GetComponent<MeshRenderer>().sharedMaterials[0];

        // Runs after the sky time was set, before the first reflection and emission pass.
        sky.UpdateCelestials();
        _UpdateReflectionIntensity();
    }

    private void Start()
    {
        // A stored value of 0 counts as unset, so the steering wheel's starting screen position is
        // saved only once.
        if (PlayerPrefs.GetFloat("steerx", 0) == 0)
        {
            PlayerPrefs.SetFloat("steerx", GameObject.Find("UI/Controls").transform.Find("SteeeringWheel/Steering Wheel").GetComponent<RectTransform>().position.x);
            PlayerPrefs.SetFloat("steery", GameObject.Find("UI/Controls").transform.Find("SteeeringWheel/Steering Wheel").GetComponent<RectTransform>().position.y);
        }
        // The native screen size is saved once and is the base that SetResolution divides.
        if (PlayerPrefs.GetInt("width", 0) == 0)
        {
            PlayerPrefs.SetInt("width", Screen.width);
            PlayerPrefs.SetInt("height", Screen.height);
        }
        // A resolution factor of 1 keeps the native size; any other value scales it down.
        if (Prefs.Resolution != 1)
            SetResolution(Prefs.Resolution);

        // Relies on truck and sky from Awake.
        LoadSettings();

        if (GameObject.Find("UI") && GameObject.Find("UI/DashBoard/TruckDamage/Radial"))
            GameObject.Find("UI/DashBoard/TruckDamage/Radial").GetComponent<Image>().fillAmount = Prefs.TruckDamage;

        // The reflection loop repeats every second; the cubemap is rendered once from above the
        // truck.
        StartCoroutine(UpdateReflectionIntensity());
        RenderCubeMap();

        try
        {

            foreach (Transform t in GameObject.Find("Map").transform)
            {
                if (t.name != "Cities" && t.name != "LoadMap")
                    t.gameObject.SetActive(false);

            }
            foreach (Transform t in GameObject.Find("Map/Cities").transform)
            {
                t.gameObject.SetActive(false);
            }

            // With the trailer connected the path is built and shown at once; with a job but no
            // trailer yet it is built hidden and not measured.
            if (Prefs.IsTrailerContacted)
            {
                SetNavigation(true, true);
            }
            else if (Prefs.Job.JobID != 0)
            {
                SetNavigation(true, false);
            }

            // With the intro the controller stays off until Update finishes it; without it the
            // controller takes over now and the truck controller gets KillOrStartEngine(false).
            if (startAnimate)
            {
                SetStartAnim();
            }
            else
            {
                vcc.enabled = true;
                truck.GetComponent<RCC_CarControllerV3>().KillOrStartEngine(false);
            }

            // Lets Update start fading out the black transition.
            isMapSet = true;

            if (Prefs.member)
            {
                string androidAppId = "<ADMOB_ANDROID_APP_ID>";
                string iosAppId = "<ADMOB_IOS_APP_ID>";
                string appId = "";
                if (Application.platform == RuntimePlatform.Android)
                {
                    appId = androidAppId;
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    appId = iosAppId;
                }
            }

            // A timeout of -1 keeps the screen from dimming.
            Screen.sleepTimeout = -1;
        }
        catch (Exception e)
        {
            // A failed step is logged, and the black transition still fades out.
            Debug.Log(e);
            isMapSet = true;
        }
    }

    /// <summary>
    /// Applies the saved paint colours and add-on items to the current truck; called from Awake and
    /// SetTruck. Paint uses the "_DetailAlbedoMap" texture, with "Grey" meaning no detail texture.
    /// Each item slot holds a number, 0 meaning empty; a nonzero item replaces the slot's children
    /// with "Truck/Upgrade/&lt;slot&gt;/&lt;item&gt;" and uses the first matching entry of that
    /// slot's position table for the current truck, keeping the prefab's own transform when none
    /// matches.
    /// </summary>
    public void SetUpgrade()
    {
        string current_truck = Prefs.CurrentTruck;

        #region Color

        // With two colours the body gets its own material instance through .material; with one
        // colour it shares the head's material, so the head texture set below paints both.
        if (Prefs.TruckBottomColor != Prefs.TruckTopColor)
        {
            if (Prefs.TruckBottomColor != "Grey")
            {
                truck.transform.Find("Chassis/Body").GetComponent<MeshRenderer>().material.SetTexture("_DetailAlbedoMap", Resources.Load("Truck/Colors/" + Prefs.TruckBottomColor) as Texture);

            }
            else
            {
                truck.transform.Find("Chassis/Body").GetComponent<MeshRenderer>().material.SetTexture("_DetailAlbedoMap", null);
            }
        }
        else
        {
            truck.transform.Find("Chassis/Body").GetComponent<MeshRenderer>().sharedMaterial = truck.transform.Find("Chassis/Head").GetComponent<MeshRenderer>().sharedMaterial;
        }
        if (Prefs.TruckTopColor != "Grey")
        {
            // The head's shared material is changed, so every renderer using that material shows
            // the new colour.
            truck.transform.Find("Chassis/Head").GetComponent<MeshRenderer>().sharedMaterial.SetTexture("_DetailAlbedoMap", Resources.Load("Truck/Colors/" + Prefs.TruckTopColor) as Texture);

        }
        else
        {
            truck.transform.Find("Chassis/Head").GetComponent<MeshRenderer>().sharedMaterial.SetTexture("_DetailAlbedoMap", null);
        }
        #endregion

        #region Items

        if (Prefs.TruckMiddleItem != 0)
        {
            var item = Prefs.TruckMiddleItem;
            foreach (Transform t in truck.transform.Find("Chassis/Upgrade/Middle"))
            {

                // Destroy takes effect at the end of the frame, so the old children are still
                // present while the new item is added beside them.
                Destroy(t.gameObject);
            }

            GameObject i_obj = Instantiate(Resources.Load("Truck/Upgrade/Middle/" + item), truck.transform.Find("Chassis/Upgrade/Middle")) as GameObject;


            // Position, rotation and scale come from the first entry whose truck and item both
            // match.
            foreach (Custom.UpgradePos upgrade_item in Custom.MiddleItemsPos)
            {
                if (upgrade_item.truck == current_truck)
                {
                    if (item == upgrade_item.item)
                    {
                        i_obj.transform.localPosition = upgrade_item.pos;
                        i_obj.transform.localRotation = Quaternion.Euler(upgrade_item.rot);
                        i_obj.transform.localScale = upgrade_item.scale;
                        break;
                    }
                }
            }
        }
        else
        {
            foreach (Transform t in truck.transform.Find("Chassis/Upgrade/Middle"))
            {
                Destroy(t.gameObject);
            }
        }

        if (Prefs.TruckBottomItem != 0)
        {
            var item = Prefs.TruckBottomItem;
            foreach (Transform t in truck.transform.Find("Chassis/Upgrade/Bottom"))
            {
                Destroy(t.gameObject);
            }

            GameObject i_obj = Instantiate(Resources.Load("Truck/Upgrade/Bottom/" + item), truck.transform.Find("Chassis/Upgrade/Bottom")) as GameObject;


            foreach (Custom.UpgradePos upgrade_item in Custom.BottomItemsPos)
            {
                if (upgrade_item.truck == current_truck)
                {
                    if (item == upgrade_item.item)
                    {
                        i_obj.transform.localPosition = upgrade_item.pos;
                        i_obj.transform.localRotation = Quaternion.Euler(upgrade_item.rot);
                        i_obj.transform.localScale = upgrade_item.scale;
                        break;
                    }
                }
            }
        }
        else
        {
            foreach (Transform t in truck.transform.Find("Chassis/Upgrade/Bottom"))
            {
                Destroy(t.gameObject);
            }
        }

        if (Prefs.TruckTopItem != 0)
        {
            var item = Prefs.TruckTopItem;
            foreach (Transform t in truck.transform.Find("Chassis/Head/Upgrade/Top"))
            {
                Destroy(t.gameObject);
            }
            // The top slot sits under the head rather than the chassis.
            GameObject i_obj = Instantiate(Resources.Load("Truck/Upgrade/Top/" + item), truck.transform.Find("Chassis/Head/Upgrade/Top")) as GameObject;


            foreach (Custom.UpgradePos upgrade_item in Custom.TopItemsPos)
            {
                if (upgrade_item.truck == current_truck)
                {
                    if (item == upgrade_item.item)
                    {
                        i_obj.transform.localPosition = upgrade_item.pos;
                        i_obj.transform.localRotation = Quaternion.Euler(upgrade_item.rot);
                        i_obj.transform.localScale = upgrade_item.scale;
                        break;
                    }
                }
            }

        }
        else
        {
            foreach (Transform t in truck.transform.Find("Chassis/Head/Upgrade/Top"))
            {
                Destroy(t.gameObject);
            }
        }

        #endregion
    }

    /// <summary>
    /// Spawns the trailer named after the current job under the "Truck" object, marks it for damage
    /// as a trailer, and fixes its shaders for the quality level. It then either parks the trailer
    /// at the job's pickup point or hooks it to the truck, and finally moves its parts onto the
    /// Default layer when the inside camera is active.
    /// </summary>
    public void SpawnTrailer()
    {
        Debug.Log(Prefs.Job.Name);

        GameObject trailer = (GameObject)Instantiate(Resources.Load("Trailer/" + Prefs.Job.Name), GameObject.Find("Truck").transform);

        trailer.name = Prefs.Job.Name;

        trailerTransform = trailer.transform;

        var td = trailer.AddComponent<TruckDamage>();
        td.isTrailer = true;

        // Low quality switches the body's first material, and each body child's first material, to
        // "Mobile/Diffuse"; these are shared materials.
        string shader = "Standard";
        if (Prefs.Quality == "Low")
        {
            shader = "Mobile/Diffuse";
        }

        trailer.transform.Find("Chassis/Body").GetComponent<MeshRenderer>().sharedMaterials[0].shader = Shader.Find(shader);

        if (trailer.transform.Find("Chassis/Body").childCount > 0)
        {
            foreach (Transform p in trailer.transform.Find("Chassis/Body"))
            {
                if (p.GetComponent<MeshRenderer>())
                {
                    p.GetComponent<MeshRenderer>().sharedMaterials[0].shader = Shader.Find(shader);
                }
            }
        }

        // The job line shows the destination's display name and the reward.
        GameObject.Find("UI/DashBoard/BottomBg/CurrentJob").GetComponent<Text>().text = "到: " + DisplayName(Prefs.Job.To) + ", " + TsTools.MoneyStr(Prefs.Job.Reward);

        // Trailer not yet connected: it waits, kinematic, at the pickup city's TrailerSpawn.
        if (!Prefs.IsTrailerContacted)
        {
            // If a collider named "PlayerTraffic" lies within 7 units of the trailer spawn, the
            // truck is moved to the current city's TruckSpawn; several hits just repeat the same
            // move.
            Collider[] hitColliders = Physics.OverlapSphere(GameObject.Find("Areas/SpawnPoints/" + Prefs.Job.From + "/TrailerSpawn").transform.position, 7.0f);
            int i = 0;
            while (i < hitColliders.Length)
            {
                if (hitColliders[i].name == "PlayerTraffic")
                {
                    truck.transform.position = GameObject.Find("Areas/SpawnPoints/" + Prefs.CurrentCity + "/TruckSpawn").transform.position;
                    truck.transform.rotation = GameObject.Find("Areas/SpawnPoints/" + Prefs.CurrentCity + "/TruckSpawn").transform.rotation;
                }
                i++;
            }

            trailer.GetComponent<Rigidbody>().isKinematic = true;

            trailer.transform.position = GameObject.Find("Areas/SpawnPoints/" + Prefs.Job.From + "/TrailerSpawn").transform.position;
            trailer.transform.rotation = GameObject.Find("Areas/SpawnPoints/" + Prefs.Job.From + "/TrailerSpawn").transform.rotation;

            // The "Static" children are on while the trailer is parked and turned off once it is
            // connected.
            truck.transform.Find("Static").gameObject.SetActive(true);
            trailer.transform.Find("Static").gameObject.SetActive(true);


            // The guide arrow is shown only when the truck is outside the pickup city's delivery
            // box; it follows the truck's head and looks at the trailer.
            if (!GameObject.Find("Areas/DeliverAreas/" + Prefs.Job.From).GetComponent<BoxCollider>().bounds.Contains(truck.transform.position))
            {
                GameObject.Find("Truck").transform.Find("Arrow").GetComponent<UnityStandardAssets.Cameras.LookatTarget>().SetTarget(trailer.transform);
                GameObject.Find("Truck").transform.Find("Arrow").GetComponent<UnityStandardAssets.Utility.FollowTarget>().target = truck.transform.Find("Chassis/Head");
                GameObject.Find("Truck").transform.Find("Arrow").gameObject.SetActive(true);
            }
        }
        else
        {
            // Trailer connected: it is placed on the truck's coupling and joined to it.
            isTrailer = true;

            truck.transform.Find("Static").gameObject.SetActive(false);
            trailer.transform.Find("Static").gameObject.SetActive(false);

            Quaternion p = Quaternion.Euler(0, 0.0f, 0);
            Quaternion rot = Quaternion.Euler(0, 0.0f, 0);

            rot = truck.transform.rotation;
            // The saved trailer rotation is used unless it is the zero rotation or
            // RememberPosition is off; then the trailer takes the truck's rotation.
            if (Prefs.LastTrailerRotation != p && RememberPosition)
                p = Prefs.LastTrailerRotation;
            else
                p = truck.transform.rotation;
            trailer.transform.rotation = p;

            // The truck takes the trailer's rotation while the joint's body and anchor are set,
            // and is turned back to its own rotation afterwards.
            truck.transform.rotation = trailer.transform.rotation;

            trailer.GetComponent<ConfigurableJoint>().connectedBody = truck.GetComponent<Rigidbody>();

            // The anchor is the truck's ConnectPoint height and depth with x forced to 0, in the
            // truck's local space.
            trailer.GetComponent<ConfigurableJoint>().connectedAnchor = new Vector3(0, truck.transform.Find("Static/ConnectPoint").transform.localPosition.y, truck.transform.Find("Static/ConnectPoint").transform.localPosition.z);

            truck.transform.rotation = rot;


            Vector3 connectPoint = truck.transform.Find("Static/ConnectPoint").transform.position;
            Vector3 trailerConnection = trailer.transform.Find("Static/ConnectPoint").localPosition;
            // The trailer goes to the truck's coupling point plus its own coupling offset turned
            // by its yaw minus 180; for yaw 0 and an offset of (0, 1.2, 5) that is the coupling
            // point plus (0, 1.2, -5).
            trailer.transform.position = connectPoint + Quaternion.Euler(0, trailer.transform.eulerAngles.y - 180, 0) * new Vector3(0, Mathf.Abs(trailerConnection.y), trailerConnection.z);

            // Physics is turned back on only after the trailer is in place, and the anchor is set
            // again for the new position.
            trailer.GetComponent<Rigidbody>().isKinematic = false;

            trailer.GetComponent<ConfigurableJoint>().connectedAnchor = new Vector3(0, truck.transform.Find("Static/ConnectPoint").transform.localPosition.y, truck.transform.Find("Static/ConnectPoint").transform.localPosition.z);
            vcc.mouseOrbit.SetTrailer();
        }

        // With the inside camera, every chassis and wheel-model part of the trailer goes to the
        // Default layer, the shadow object being off while the layers change.
        if (vcc.mode == VehicleCameraController.CameraMode.INSIDE)
        {
            int inLayerNumber = LayerMask.NameToLayer("Default");
            if (GameObject.FindWithTag("Trailer") != null)
            {
                trailer.transform.Find("Chassis/Shadow").gameObject.SetActive(false);
                foreach (Transform t in trailer.transform.Find("Chassis").GetComponentsInChildren<Transform>(true))
                {
                    t.gameObject.layer = inLayerNumber;

                }
                trailer.transform.Find("Chassis/Shadow").gameObject.SetActive(true);

                foreach (Transform t in trailer.transform.Find("Wheel Models").GetComponentsInChildren<Transform>(true))
                {
                    t.gameObject.layer = inLayerNumber;
                }
            }
        }
    }

    /// <summary>
    /// Maps a city id to its display text; any other id gives an empty string.
    /// </summary>
    public string DisplayName(string str)
    {
        switch (str)
        {
            case "Leipzig":
                return "莱比锡市";

            case "Frankfurt":
                return "法兰克福";

            case "Munich":
                return "慕尼黑";

            case "Vienna":
                return "维也纳";

            case "Bremen":
                return "不来梅";

            case "Berlin":
                return "柏林";

            case "Prague":
                return "布拉格";

            case "Venice":
                return "威尼斯";

            case "Milan":
                return "米兰";

            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// One progress record per measured path piece; SaveGame stores it and
    /// CalculateNavigationLength rebuilds it from the saved text.
    /// </summary>
    List<NavPercentage> navperc = new List<NavPercentage>();
    /// <summary>
    /// With instantiate, builds a fresh path for the current job: the pickup city's exit, the
    /// destination's entry, and each road and junction whose NavigateTo lists the pickup city with
    /// the destination among its targets. Without instantiate the existing path is reused. Only
    /// when setActive is true is the path shown and its progress measured. The in-memory progress
    /// list is emptied either way.
    /// </summary>
    public void SetNavigation(bool instantiate, bool setActive)
    {
        navperc.Clear();
        if (instantiate)
        {
            if (GameObject.Find("NavigationPath"))
            {
                Destroy(GameObject.Find("NavigationPath"));
            }
            GameObject nav = new GameObject();
            nav.name = "NavigationPath";
            nav.transform.rotation = Quaternion.Euler(180, 0, 0);
            // The path root is flipped 180 degrees about x and set 2 units down.
            nav.transform.position = new Vector3(0, -2, 0);

            // The new object itself is hidden, not the earlier one that is still being destroyed.
            if (!setActive)
                nav.SetActive(false);

            GameObject res = Resources.Load("Navigation") as GameObject;

            Instantiate(res.transform.Find("City/" + Prefs.Job.From + "Exit"), nav.transform);

            Instantiate(res.transform.Find("City/" + Prefs.Job.To + "Enter"), nav.transform);

            foreach (Transform s in res.transform.Find("Roads").transform)
            {
                NavigationPath nvPath = s.GetComponent<NavigationPath>();
                foreach (NavigationPath.Navigate g in nvPath.NavigateTo)
                {
                    if (g.From.ToString() == Prefs.Job.From)
                    {
                        foreach (Custom.Cities t in g.To)
                        {
                            if (t.ToString() == Prefs.Job.To)
                            {
                                Instantiate(s, nav.transform);
                            }
                        }
                    }
                }
            }
            foreach (Transform s in res.transform.Find("Junction").transform)
            {
                NavigationPath nvPath = s.GetComponent<NavigationPath>();
                foreach (NavigationPath.Navigate g in nvPath.NavigateTo)
                {
                    if (g.From.ToString() == Prefs.Job.From)
                    {
                        foreach (Custom.Cities t in g.To)
                        {
                            if (t.ToString() == Prefs.Job.To)
                            {
                                Instantiate(s, nav.transform);
                            }
                        }
                    }
                }
            }

            // Arrows run straight unless the piece has a NavigationPath with IsArrowsStraight off
            // or its name contains "enter"; CalculateLeftLength uses the same test.
            foreach (Transform s in nav.transform)
                SetNavArrows(s, !((s.GetComponent<NavigationPath>() && !s.GetComponent<NavigationPath>().IsArrowsStraight) || s.name.ToLower().Contains("enter")));

            Transform p = GameObject.Find("Areas/DeliverAreas/" + Prefs.Job.To).transform;
            // A parking marker is placed at the destination's ParkPoint.
            Instantiate(Resources.Load("ParkSpot"), p.Find("ParkPoint").position, p.Find("ParkPoint").rotation, p);

            _navPath = nav.transform;

            if (setActive)
                StartCoroutine(CalculateNavigationLength());
        }
        else
        {
            if (setActive)
            {
                _navPath.gameObject.SetActive(true);
                StartCoroutine(CalculateNavigationLength());
            }
        }
    }

    /// <summary>
    /// Ends the current job's navigation: the loop flag, progress list, saved progress, km texts
    /// and lengths are reset, the progress bar hidden and the path destroyed, so the next job
    /// starts from zero.
    /// </summary>
    public void FinishJob()
    {
        _calculatePerc = false;
        navperc.Clear();
        Prefs.NavPercentage = string.Empty;
        savedPercentage = string.Empty;
        KMLeft.text = string.Empty;
        KMLeftInside.text = string.Empty;

        _percTotatlKm = 0;

        _navPercTotalLength = 0;
        _navPercFinishedLength = 0;
        _navYuzde = 0;

        StopCoroutine(CalculateLeftLength());

        NavPercImage.gameObject.SetActive(false);

        Destroy(_navPath.gameObject);
    }

    /// <summary>
    /// After one second, sums the spline lengths of the path's pieces, rebuilds saved progress,
    /// shows the empty progress bar and starts the progress loop.
    /// </summary>
    IEnumerator CalculateNavigationLength()
    {
        yield return new WaitForSeconds(1);

        float totalLenght = 0;
        foreach (Transform t in _navPath.transform)
        {
            // Pieces with "-" in the name are left out here and in the progress loop, so total and
            // finished lengths cover the same pieces.
            if (!t.name.Contains("-"))
            {
                CurvySpline spline = t.GetComponent<CurvySpline>();
                totalLenght += spline.Length;
            }
        }

        _navPercTotalLength = totalLenght;

        if (savedPercentage != string.Empty)
        {
            // The trailing "|" is dropped before splitting; for example "RoadA:True:250|" gives
            // name RoadA, completed true and length 250. A value that fails to parse stays 0 or
            // false.
            string _s = savedPercentage.Substring(0, savedPercentage.Length - 1);
            foreach (string entry in _s.Split('|'))
            {
                string _name = entry.Split(':')[0];
                float _lenght = 0;
                bool _completed = false;

                float.TryParse(entry.Split(':')[2], out _lenght);
                bool.TryParse(entry.Split(':')[1], out _completed);

                navperc.Add(new NavPercentage() { Name = _name, Lenght = _lenght, Completed = _completed });
            }
        }

        _calculatePerc = true;

        _percTotatlKm = Prefs.Job.Km;

        NavPercImage.fillAmount = 0;
        NavPercImage.gameObject.SetActive(true);

        StartCoroutine(CalculateLeftLength());
    }
    /// <summary>
    /// Every three seconds, adds up how far the truck has got along the path. Completed pieces
    /// count their full recorded length; others count the fraction of their spline that lies behind
    /// the nearest point to the truck. The sum becomes a percentage, the km-left text and the
    /// progress bar fill.
    /// </summary>
    IEnumerator CalculateLeftLength()
    {
        while (_calculatePerc)
        {
            yield return new WaitForSeconds(3);
            float finishedLength = 0;
            if (_calculatePerc)
            {
                foreach (Transform t in _navPath.transform)
                {
                    if (!t.name.Contains("-"))
                    {

                        bool isok = false;

                        NavPercentage np = new NavPercentage();
                        foreach (NavPercentage _n in navperc)
                        {
                            if (_n.Name == t.name)
                            {
                                isok = true;
                                np = _n;
                                break;

                            }
                        }
                        if (isok)
                        {
                            // A piece marked completed counts its full length and is not measured
                            // again.
                            if (np.Completed)
                            {
                                finishedLength += np.Lenght;
                                continue;
                            }
                        }

                        bool isStraight = true;

                        if ((t.GetComponent<NavigationPath>() && !t.GetComponent<NavigationPath>().IsArrowsStraight) || t.name.ToLower().Contains("enter"))
                            isStraight = false;

                        Vector3 temp_vec, direction;
                        direction = new Vector3();
                        if (isStraight)
                        {
                            // Straight pieces use their first child's position as the reference
                            // point.
                            direction = t.GetChild(0).transform.position;
                        }
                        else
                        {
                            // The far end is the last control point; the copied "Generator" comes after it.
                            CurvySplineSegment[] points = t.GetComponentsInChildren<CurvySplineSegment>(true);
                            direction = points[points.Length - 1].transform.position;
                        }
                        // A piece with no record yet is ignored while the truck is 120 units or
                        // more from its reference point.
                        if (!isok)
                        {
                            temp_vec = direction - truck.transform.position;
                            if (temp_vec.magnitude >= 120)
                                continue;
                        }

                        CurvySpline spline = t.GetComponent<CurvySpline>();

                        var localPos = spline.transform.InverseTransformPoint(truck.transform.position);
                        // The nearest point is a spline parameter from 0 to 1; for reversed pieces
                        // it is flipped so progress runs from the other end.
                        float getpos = spline.GetNearestPointTF(localPos);
                        if (!isStraight)
                            getpos = 1 - getpos;
                        if (getpos > 0)
                        {
                            if (!isok)
                            {
                                // The first positive reading creates the piece's record with its
                                // full spline length; the record is an object, so later changes to
                                // np show in the list.
                                np = new NavPercentage() { Name = t.name, Completed = false, Lenght = spline.Length };
                                navperc.Add(np);
                                isok = true;
                            }

                            // At 0.99 or more the piece is marked completed and then counts its
                            // full length.
                            if (isok && getpos >= 0.99)
                            {
                                np.Completed = true;
                            }

                            float percentage = getpos * (spline.Length / 1);
                            finishedLength += percentage;
                        }
                    }
                }
                _navPercFinishedLength = finishedLength;
                // For example a total of 1000 with 250 finished gives 100 - 75 = 25 percent; with
                // a 40 km job the text becomes 40 - 0.4 * 25 = 30 KM and the bar fill 0.25.
                _navYuzde = 100 - ((_navPercTotalLength - finishedLength) / _navPercTotalLength * 100);

                if (isInside)
                {
                    KMLeftInside.text = Mathf.Floor(_percTotatlKm - ((_percTotatlKm / 100) * _navYuzde)) + " KM";
                }
                else
                {
                    KMLeft.text = Mathf.Floor(_percTotatlKm - ((_percTotatlKm / 100) * _navYuzde)) + " KM";
                }

                NavPercImage.fillAmount = _navYuzde / 100;
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Clones the scene's hidden arrow generator under a path piece and points its spline input at
    /// that piece's spline.
    /// </summary>
    void SetNavArrows(Transform t, bool isStraight)
    {
        GameObject gene = GameObject.Find("Navigation").transform.Find("Generator").gameObject;
        GameObject go = Instantiate(gene, t.transform);

        go.name = "Generator";
        go.transform.Find("Spline Path").GetComponent<FluffyUnderware.Curvy.Generator.Modules.InputSplinePath>().Spline = t.GetComponent<CurvySpline>();
        go.SetActive(true);
        if (!isStraight)
            StartCoroutine(SetNavArrows(go.transform.Find("Create GameObject").transform));
    }

    /// <summary>
    /// After 0.4 seconds, turns each generated arrow by -180 degrees about its local z axis.
    /// </summary>
    IEnumerator SetNavArrows(Transform t)
    {
        yield return new WaitForSeconds(0.4f);

        foreach (Transform p in t.transform)
        {

            p.localEulerAngles = new Vector3(0, 0, p.localEulerAngles.z - 180);

        }
    }

    /// <summary>
    /// Renders the scene into the "Cubemap" resource from 10 units above the truck, with a far clip
    /// of 1500 and only the listed layers, then restores the camera's position, clip plane and
    /// mask.
    /// </summary>
    public void RenderCubeMap()
    {
        Vector3 old = Camera.main.transform.position;

        Camera.main.transform.position = new Vector3(truck.transform.position.x, truck.transform.position.y + 10, truck.transform.position.z);

        Camera cam = GetComponent<Camera>();

        int oldmask = cam.cullingMask;

        float oldclip = Camera.main.farClipPlane;

        Camera.main.farClipPlane = 1500;

        // Each layer name gives its index and the mask sets that bit; the Default layer, index 0,
        // sets bit value 1.
        int newmask = (1 << LayerMask.NameToLayer("Default")) |
                      (1 << LayerMask.NameToLayer("Road")) |
                       (1 << LayerMask.NameToLayer("PlayerBlock")) |
                       (1 << LayerMask.NameToLayer("World")) |
                       (1 << LayerMask.NameToLayer("Props")) |
                       (1 << LayerMask.NameToLayer("Buildings")) |
                       (1 << LayerMask.NameToLayer("Tree")) |
                      (1 << LayerMask.NameToLayer("FarPlane"));

        cam.cullingMask = newmask;

        Cubemap _newCubeMap = (Cubemap)Resources.Load("Cubemap");

        Camera.main.RenderToCubemap(_newCubeMap);

        cam.cullingMask = oldmask;

        Camera.main.farClipPlane = oldclip;

        Camera.main.transform.position = old;
    }

    /// <summary>
    /// Rebinds to the truck controller found in the scene, refreshes the interior and wheel
    /// materials and reapplies paint and items.
    /// </summary>
    public void SetTruck()
    {
        truck = FindObjectOfType<RCC_CarControllerV3>().gameObject;

        interior = truck.transform.Find("Chassis/Head/Interior/Interior").GetComponent<MeshRenderer>().sharedMaterials[0];
        wheel = truck.transform.Find("Chassis/Head/Interior/Wheel").GetComponent<MeshRenderer>().sharedMaterials[0];

        SetUpgrade();
    }

    void Update()
    {
        #region Load
        // Lerp with Time.deltaTime eases alpha down; at 60 frames per second each frame keeps
        // about 98.3 percent, so it passes 0.7 after about 0.36 seconds and 0.05 after about 3.
        // While above 0.7 Update returns early, which holds back the intro camera.
        if (!isLoaded)
        {
            if (isMapSet)
            {
                transitionAlpha = Mathf.Lerp(transitionAlpha, 0, Time.deltaTime);
                Transition.GetComponent<Image>().color = new Color(0, 0, 0, transitionAlpha);
                if (transitionAlpha < 0.05f)
                {
                    Destroy(Transition);
                    isLoaded = true;
                }
                else if (transitionAlpha > 0.7f)
                    return;

            }
        }
        #endregion

        #region Animation
        if (startAnimate)
        {
            // Before the engine starts the camera drifts toward animateTo at deltaTime/2 per
            // frame, keeps facing the truck's head and widens its view from 20 toward 100 degrees.
            if (!isEngineStarted)
            {
                transform.position = Vector3.Lerp(transform.position, animateTo, Time.deltaTime / 2);

                transform.LookAt(truck.transform.Find("Chassis/Head"));
                GetComponent<Camera>().fieldOfView = Mathf.Lerp(GetComponent<Camera>().fieldOfView, 100, Time.deltaTime);

            }
            else
            {
                if (!isCamActivated)
                {
                    // After the engine starts the camera turns to a 15 degree pitch at the truck's
                    // heading and moves 1.2 up and 10 behind the truck, or the orbit distance
                    // behind with a trailer.
                    transform.localRotation = Quaternion.Slerp(this.transform.localRotation, Quaternion.Euler(15, truck.transform.eulerAngles.y, 0), Time.deltaTime * 4);
                    t = Mathf.Lerp(t, 50, Time.deltaTime / 100);
                    transform.position = Vector3.Slerp(transform.position, truck.transform.position + transform.rotation * new Vector3(0, 1.2f, ((!isTrailer) ? -10 : -(vcc.mouseOrbit.distance + vcc.mouseOrbit._distance))), Time.deltaTime * t);

                    GetComponent<Camera>().fieldOfView = Mathf.Lerp(GetComponent<Camera>().fieldOfView, 60, Time.deltaTime * 1.8f);
                    // Once the view is within 0.1 of 60 degrees it snaps to 60, control passes to
                    // the camera controller, and the "Warn" panel is shown the first time only,
                    // tracked by the "IeWrn" key.
                    if (GetComponent<Camera>().fieldOfView < 60.1f)
                    {
                        GetComponent<Camera>().fieldOfView = 60;
                        vcc.enabled = true;
                        isCamActivated = true;
                        if (PlayerPrefs.GetInt("IeWrn", 0) == 0)
                        {
                            GameObject.Find("UI").transform.Find("Warn").gameObject.SetActive(true);
                            PlayerPrefs.SetInt("IeWrn", 1);
                        }
                    }
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Places the intro camera in front of the truck, narrows its view to 20 degrees, and pushes
    /// panels off screen or scales buttons to zero; StartEngine later plays each one's Animation.
    /// </summary>
    public void SetStartAnim()
    {

        GameObject.Find("UI").transform.Find("StartEngine").gameObject.SetActive(true);

        // The yaw minus 180 turns the offset around; for a truck yaw of 0, (1, 3, -13) pitched 10
        // degrees becomes about (-1, 5.2, 12.3), in front of the truck.
        transform.position = truck.transform.position + Quaternion.Euler(10, truck.transform.eulerAngles.y - 180, 0) * new Vector3(1, 3, -13);
        // The integer Random.Range excludes its maximum, so the side offset is 3 to 5 or -6 to -4,
        // height -0.4 to 1, and 4.5 in front after the turn.
        animateTo = truck.transform.position + Quaternion.Euler(10, truck.transform.eulerAngles.y - 180, 0) * new Vector3(UnityEngine.Random.value <= 0.5 ? UnityEngine.Random.Range(3, 6) : UnityEngine.Random.Range(-6, -3), UnityEngine.Random.Range(-0.4f, 1), -4.5f);
        GetComponent<Camera>().fieldOfView = 20;
        transform.LookAt(truck.transform.Find("Chassis/Head"));
        GameObject.Find("UI/Controls").GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -450);
        GameObject.Find("UI/DashBoard/BottomBg").GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -350);
        GameObject.Find("UI/DashBoard/Nav").GetComponent<RectTransform>().anchoredPosition = new Vector3(GameObject.Find("UI/DashBoard/Nav").GetComponent<RectTransform>().anchoredPosition.x, -350);
        GameObject.Find("UI/DashBoard/RPM").GetComponent<RectTransform>().anchoredPosition = new Vector3(GameObject.Find("UI/DashBoard/RPM").GetComponent<RectTransform>().anchoredPosition.x, -350);
        GameObject.Find("UI/DashBoard/Change Camera Button").GetComponent<RectTransform>().localScale = new Vector3(0, 0, 0);
        NavPercImage.GetComponent<RectTransform>().localScale = new Vector3(0, 0, 0);
        GameObject.Find("UI/DashBoard/Headlights Button").GetComponent<RectTransform>().localScale = new Vector3(0, 0, 0);
        GameObject.Find("UI/DashBoard/Tow Button").GetComponent<RectTransform>().localScale = new Vector3(0, 0, 0);
        GameObject.Find("UI/DashBoard/Fuel").GetComponent<RectTransform>().localScale = new Vector3(0, 0, 0);
        GameObject.Find("UI/DashBoard/TruckDamage").GetComponent<RectTransform>().localScale = new Vector3(0, 0, 0);
        GameObject.Find("UI/Pause").GetComponent<RectTransform>().localScale = new Vector3(0, 0, 0);
        GameObject.Find("UI/OtherButtons").GetComponent<RectTransform>().localScale = new Vector3(0, 0, 0);
        GameObject.Find("UI/NavMask/Masked").GetComponent<RectTransform>().localScale = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Hides the start button and plays the dashboard and control animations in stages after 1,
    /// 1.3, 1.6 and 2.3 seconds while the cab shakes.
    /// </summary>
    public void StartEngine()
    {
        GameObject.Find("UI/StartEngine").SetActive(false);
        StartCoroutine(StartAnim(1, GameObject.Find("UI/DashBoard/RPM")));
        StartCoroutine(StartAnim(1, GameObject.Find("UI/DashBoard/Nav")));
        StartCoroutine(StartAnim(1.3f, GameObject.Find("UI/DashBoard/BottomBg")));
        StartCoroutine(StartAnim(1.6f, GameObject.Find("UI/DashBoard/Change Camera Button")));
        StartCoroutine(StartAnim(1.6f, GameObject.Find("UI/DashBoard/Headlights Button")));
        StartCoroutine(StartAnim(1.6f, GameObject.Find("UI/DashBoard/Tow Button")));
        StartCoroutine(StartAnim(1.6f, GameObject.Find("UI/DashBoard/Fuel")));
        StartCoroutine(StartAnim(1.6f, GameObject.Find("UI/DashBoard/TruckDamage")));
        StartCoroutine(StartAnim(1.6f, NavPercImage.gameObject));
        StartCoroutine(StartAnim(1.6f, GameObject.Find("UI/NavMask/Masked")));
        StartCoroutine(StartAnim(1.6f, GameObject.Find("UI/Pause")));
        StartCoroutine(StartAnim(1.6f, GameObject.Find("UI/OtherButtons")));
        StartCoroutine(StartAnim(2.3f, GameObject.Find("UI/Controls")));
        StartCoroutine(ShakeMotor());
    }

    IEnumerator StartAnim(float wait, GameObject item)
    {
        yield return new WaitForSeconds(wait);
        item.GetComponent<Animation>().Play();
    }

    /// <summary>
    /// Shakes the truck's head for one second: each frame adds a random turn of up to 0.26 degrees
    /// about x and y, scaled by a damper that is 1 for the first 75 percent and then falls to 0; at
    /// 0.9 seconds it is 1 - 0.6 = 0.4. The turns build on the previous frame, so the saved
    /// rotation is restored at the end before the engine counts as started.
    /// </summary>
    IEnumerator ShakeMotor()
    {
        float duration = 1;
        float magnitude = 0.26f;
        float elapsed = 0.0f;
        Transform head = truck.transform.Find("Chassis/Head").transform;

        Quaternion original = head.localRotation;

        while (elapsed < duration)
        {

            Quaternion originalCamPos = head.localRotation;

            elapsed += Time.deltaTime;

            float percentComplete = elapsed / duration;
            float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);


            float x = UnityEngine.Random.value * 2.0f - 1.0f;
            float y = UnityEngine.Random.value * 2.0f - 1.0f;
            x *= magnitude * damper;
            y *= magnitude * damper;

            head.localRotation = Quaternion.Euler(new Vector3(originalCamPos.eulerAngles.x + x, originalCamPos.eulerAngles.y + y, originalCamPos.eulerAngles.z));


            yield return null;
        }
        head.localRotation = original;
        isEngineStarted = true;
    }



    /// <summary>
    /// Divides the saved native size by res and keeps the wider side as width, so 1080 by 2340 with
    /// res 2 becomes 1170 by 540 in full screen. Orbit speeds are multiplied by res and the
    /// steering wheel is told to update.
    /// </summary>
    public void SetResolution(float res)
    {
        int _width = (int)(PlayerPrefs.GetInt("width") / res);
        int _height = (int)(PlayerPrefs.GetInt("height") / res);

        if (_height > _width)
        {
            _width = _height;
            _height = (int)(PlayerPrefs.GetInt("width") / res);
        }

        Prefs.Resolution = res;

        Screen.SetResolution(_width, _height, true);

        vcc.mouseOrbit._horizontalSpeed = vcc.mouseOrbit.horizontalSpeed * (1 * res);
        vcc.mouseOrbit._verticalSpeed = vcc.mouseOrbit.verticalSpeed * (1 * res);

        if (GameObject.Find("UI/Controls"))
        {
            GameObject.Find("UI/Controls").transform.Find("SteeeringWheel/Steering Wheel").GetComponent<SteeringWheel>().SetChanges();
        }
    }

    /// <summary>
    /// Applies saved quality, shadow, gear, audio and sensitivity settings; a quality or shadow
    /// value other than those listed leaves the current setting.
    /// </summary>
    private void LoadSettings()
    {
        if (Prefs.Quality == "High")
        {
            SettingMenuButtons.SetQuality("QualityHigh");
        }
        else if (Prefs.Quality == "Medium")
        {
            SettingMenuButtons.SetQuality("QualityMedium");
        }
        else if (Prefs.Quality == "Low")
        {
            SettingMenuButtons.SetQuality("QualityLow");
        }

        // Any exception while setting shadows is ignored so the remaining settings still apply.
        try
        {
            if (Prefs.Shadows == "On")
            {
                sky.Components.LightSource.shadows = LightShadows.Hard;
            }
            else if (Prefs.Shadows == "Off")
            {
                sky.Components.LightSource.shadows = LightShadows.None;
            }
        }
        catch { }


        if (Application.isEditor)
        {
            QualitySettings.antiAliasing = 8;
        }

        _setPostEffects();

        // Manual gears hide the automatic gear control and show the manual one, whose down button
        // layout depends on whether Prefs.Controller is 1.
        if (Prefs.Gear != "Auto")
        {
            truck.GetComponent<RCC_CarControllerV3>().automaticGear = false;
            GameObject.Find("UI/Controls").transform.Find("Gear").gameObject.SetActive(false);
            GameObject.Find("UI/Controls").transform.Find("ManualGear").gameObject.SetActive(true);
            if (Prefs.Controller == 1)
            {
                GameObject.Find("UI/Controls").transform.Find("ManualGear/Down").GetComponent<RectTransform>().sizeDelta = new Vector3(148, 85);
                GameObject.Find("UI/Controls").transform.Find("ManualGear/Down").GetComponent<RectTransform>().anchoredPosition = new Vector3(-119.1f, 121.2f);
            }
            else
            {
                GameObject.Find("UI/Controls").transform.Find("ManualGear/Down").GetComponent<RectTransform>().sizeDelta = new Vector3(160, 85);
                GameObject.Find("UI/Controls").transform.Find("ManualGear/Down").GetComponent<RectTransform>().anchoredPosition = new Vector3(-294.7f, 42.3f);
            }
        }

        AudioListener.volume = Prefs.Audio;

        if (GameObject.Find("UI/Controls"))
            GameObject.Find("UI/Controls").GetComponent<RCC_MobileButtons>().sensitivity = Prefs.Sensitivity;
    }

    /// <summary>
    /// Turns colour grading and bloom on or off from Prefs and sets the starting exposure and the
    /// day/night flags. With either effect on, this object gets a post-processing behaviour with
    /// the "PostProfile" profile; night turns bloom off and sets exposure 1.5, day sets 0 and
    /// follows the bloom setting. Colour grading also switches the sky between HDR and LDR. With
    /// both off the behaviour is removed from the main camera.
    /// </summary>
    public void _setPostEffects()
    {
        isColorGradingOn = Prefs.ColorGrading;
        isBloomOn = Prefs.Bloom;
        if (isColorGradingOn || isBloomOn)
        {
            behaviour = gameObject.GetComponent<PostProcessingBehaviour>();
            if (!behaviour)
            {
                behaviour = gameObject.AddComponent<PostProcessingBehaviour>();
            }
            behaviour.profile = (PostProcessingProfile)Resources.Load("PostProfile");

            cgm = behaviour.profile.colorGrading.settings;
            if (sky.IsNight)
            {
                behaviour.profile.bloom.enabled = false;
                exposure = 1.5f;
            }
            else
            {
                if (isBloomOn)
                {
                    behaviour.profile.bloom.enabled = true;
                }
                else
                { behaviour.profile.bloom.enabled = false; }
                exposure = 0.0f;
            }

            if (isColorGradingOn)
            {
                cgm.basic.postExposure = exposure;
                behaviour.profile.colorGrading.settings = cgm;
                behaviour.profile.colorGrading.enabled = true;
                sky.ColorRange = TOD_ColorRangeType.HDR;
            }
            else
            {
                sky.ColorRange = TOD_ColorRangeType.LDR;
                behaviour.profile.colorGrading.enabled = false;
            }

        }
        else
        {
            if (Camera.main.GetComponent<PostProcessingBehaviour>())
            {
                Destroy(Camera.main.GetComponent<PostProcessingBehaviour>());
            }
        }
        // Exposure and one flag are set from the sky even with colour grading off, so reflection
        // updates start from the right end.
        if (sky.IsDay)
        {
            exposure = 0.0f;
            daySet = true;
        }
        else
        {
            exposure = 1.5f;
            nightSet = true;
        }

    }

    /// <summary>
    /// Runs the reflection and lighting update once a second for the life of this object.
    /// </summary>
    IEnumerator UpdateReflectionIntensity()
    {
        while (true)
        {
            _UpdateReflectionIntensity();
            yield return shortWait;
        }
    }

    /// <summary>
    /// Sets reflection intensity to the sky's LerpValue with a floor of 0.25, tints the interior
    /// and wheel with the fog colour plus 0.1 grey, moves colour-grading exposure with the sky, and
    /// switches the sky light and bloom at each day/night change.
    /// </summary>
    void _UpdateReflectionIntensity()
    {
        RenderSettings.reflectionIntensity = sky.LerpValue >= 0.25f ? sky.LerpValue : 0.25f;


        if (isInterior)
        {
            interior.SetColor("_EmisColor", sky.FogColor + new Color(0.1f, 0.1f, 0.1f));
            wheel.SetColor("_EmisColor", sky.FogColor + new Color(0.1f, 0.1f, 0.1f));
        }

        if (isColorGradingOn)
        {
            if (!nightSet || !daySet)
            {
                if (lerp != sky.LerpValue)
                {
                    // Exposure is 1.5 - 1.5 * LerpValue, so 0.4 gives 0.9; a value of 0 reaches
                    // the night end at 1.5 and values from about 0.993 reach the day end.
                    exposure = 1.5f - ((sky.LerpValue * 0.5f) + sky.LerpValue);

                    if (exposure >= 1.5f)
                    {
                        exposure = 1.5f;
                        nightSet = true;
                    }
                    if (exposure <= 0.01f)
                    {
                        exposure = 0f;
                        daySet = true;
                    }

                    cgm.basic.postExposure = Mathf.Clamp(exposure, 0f, 1.5f);
                    behaviour.profile.colorGrading.settings = cgm;
                }
            }
        }

        lerp = sky.LerpValue;

        // The light and bloom switch once per change; clearing daySet at night or nightSet by day
        // lets exposure follow the sky again.
        if (sky.IsNight)
        {
            if (isEnabled)
            {
                sky.Components.LightSource.enabled = false;
                isEnabled = false;

                if (isBloomOn)
                {
                    behaviour.profile.bloom.enabled = false;
                }
                daySet = false;
            }
        }
        else
        {
            if (!isEnabled)
            {
                sky.Components.LightSource.enabled = true;
                isEnabled = true;

                if (isBloomOn)
                {
                    behaviour.profile.bloom.enabled = true;
                }
                nightSet = false;

            }
        }
    }

    private void OnApplicationQuit()
    {
        SaveGame();
    }

    private void OnApplicationPause()
    {
        SaveGame();
    }

    /// <summary>
    /// Stores the sky time, truck pose, the connected trailer's rotation, navigation progress and
    /// the fuel gauge's fill; the progress text uses the "name:completed:length|" form that
    /// CalculateNavigationLength parses.
    /// </summary>
    public void SaveGame()
    {
        Prefs.Time = sky.Cycle.Ticks;
        Prefs.LastPosition = truck.transform.position;
        Prefs.LastRotation = truck.transform.rotation;
        if (Prefs.IsTrailerContacted)
        {
            Prefs.LastTrailerRotation = trailerTransform.rotation;
        }
        string js = string.Empty;
        foreach (NavPercentage n in navperc)
        {
            js += n.Name + ":" + n.Completed + ":" + n.Lenght + "|";
        }
        Prefs.NavPercentage = js;
        Prefs.Fuel = GameObject.Find("UI/DashBoard/Fuel/Radial").GetComponent<Image>().fillAmount;
    }

    /// <summary>
    /// A class rather than a struct, so a record taken from navperc can be changed in place.
    /// </summary>
    private class NavPercentage
    {
        public string Name;
        public bool Completed;
        public float Lenght;
    }
}
