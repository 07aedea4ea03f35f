/*
 * Runs the truck dashboard's on-screen buttons. A single OnClick dispatcher takes a button name
 * and changes lights, indicators, gears, cruise control, camera, wipers, trailer coupling, or the
 * fuel and repair dialog. SetButtons caches the truck controller, its stick sound, its indicator
 * objects, and the trailer's indicators when a tagged trailer is marked as coupled in Prefs; it
 * must run before any handler, which Start ensures, and again after coupling. Indicator state is
 * shared through signal, blinking and signalTime by SignalClick, the LightBlinking coroutine and
 * Signal. Cruise control keeps its target in ccSpeed and is held by the self-restarting CheckCC
 * coroutine until CancelCC stops it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;

public class DashboardButtons : MonoBehaviour
{
    /// <summary>
    /// While true, the StartStop button can still stop a running engine but cannot start a stopped
    /// one; GasService and RepairService clear it.
    /// </summary>
    [HideInInspector] public bool isWreckOrFuelOut;

    /// <summary>
    /// Filled by SetButtons through FindObjectOfType, so with several controllers in the scene it
    /// is whichever one that call returns.
    /// </summary>
    RCC_CarControllerV3 carController;
    /// <summary>
    /// Shared wait objects reused on every yield: shortWait is the blink half-period and the length
    /// of the cruise-control cancel flash, and longWait spaces the CheckCC passes three seconds
    /// apart.
    /// </summary>
    private WaitForSeconds shortWait = new WaitForSeconds(.5f);
    private WaitForSeconds longWait = new WaitForSeconds(3f);

    /// <summary>
    /// Set by SetButtons only for a coupled trailer, and by ConnectTrailer; while null, the gear
    /// handlers leave trailer reverse lights alone.
    /// </summary>
    private GameObject trailer;

    public Image Headlights;
    public Image leftIndicator;
    public Image rightIndicator;
    public Image leftIndicatorButton;
    public Image rightIndicatorButton;
    public Image hazardButton;
    public Image wiperButton;

    /// <summary>
    /// The trailer pair stays null without a coupled trailer, which is why SignalClick and Signal
    /// test them before use.
    /// </summary>
    private GameObject truckLeftIndicator;
    private GameObject truckRightIndicator;
    private GameObject trailerLeftIndicator;
    private GameObject trailerRightIndicator;
    /// <summary>
    /// Flipped only by the Gear button, it decides whether that press shows R or D.
    /// </summary>
    private bool gearReverse;
    private AudioSource stick;

    private WeatherTs wt;
    /// <summary>
    /// Cycles 0, 1, 2 and back to 0 on the third press, and is copied into the weather component's
    /// wiper speed.
    /// </summary>
    private int wipers = 0;
    /// <summary>
    /// Counts from 1 up to the number of camera modes and then wraps back to 1.
    /// </summary>
    private int currentCam = 1;
    private bool otherButtons;
    /// <summary>
    /// Holds "left", "right", "hazard", or empty when no indicator is active.
    /// </summary>
    private string signal = string.Empty;
    private float ccSpeed;
    /// <summary>
    /// Blink half-periods since the last SignalClick; at 10 (about five seconds at 0.5 s each) a
    /// left or right signal cancels itself.
    /// </summary>
    private int signalTime;
    /// <summary>
    /// True while a LightBlinking loop is running, which stops SignalClick from starting a second
    /// loop.
    /// </summary>
    private bool blinking;

    void Start()
    {
        // GameObject.Find takes a scene hierarchy path here; if no such object exists,
        // GetComponent throws and SetButtons never runs.
        wt = GameObject.Find("Assets/Weather").GetComponent<WeatherTs>();
        SetButtons();
    }

    /// <summary>
    /// Re-reads the scene and refreshes every cached reference. Transform.Find paths are relative
    /// to the truck or trailer, so a prefab missing one of these children makes the chained call
    /// throw.
    /// </summary>
    public void SetButtons()
    {
        carController = FindObjectOfType<RCC_CarControllerV3>();
        stick = carController.transform.Find("Sounds/Stick").GetComponent<AudioSource>();

        truckLeftIndicator = carController.transform.Find("Chassis/Lights/IndicatorLeft").gameObject;
        truckRightIndicator = carController.transform.Find("Chassis/Lights/IndicatorRight").gameObject;

        // Both the tag and the Prefs flag are required; otherwise all trailer fields are nulled so
        // references from an earlier call are dropped.
        if (GameObject.FindWithTag("Trailer") && Prefs.IsTrailerContacted)
        {
            trailer = GameObject.FindWithTag("Trailer");
            trailerLeftIndicator = trailer.transform.Find("Chassis/Lights/IndicatorLeft").gameObject;
            trailerRightIndicator = trailer.transform.Find("Chassis/Lights/IndicatorRight").gameObject;
        }

        else { trailer = null; trailerLeftIndicator = null; trailerRightIndicator = null; }

        // A stored camera of 0 is shown as 3, so a stored 2 reads "2/3" and a stored 0 reads
        // "3/3".
        GameObject.Find("UI/DashBoard/Change Camera Button/Text").GetComponent<Text>().text = (Prefs.Camera != 0 ? Prefs.Camera : 3) + "/3";
    }

    /// <summary>
    /// Dispatches on the button name wired in the UI. A name no case matches does nothing, and most
    /// cases play the stick click first.
    /// </summary>
    public void OnClick(string button)
    {
        switch (button)
        {
            case "Camera":
                stick.Play();

                // Camera cycling does nothing when no VehicleCameraController is in the scene.
                if (FindObjectOfType<VehicleCameraController>())
                {
                    VehicleCameraController cameras = FindObjectOfType<VehicleCameraController>();
                    cameras.NextCameraMode();
                    currentCam += 1;

                    if (currentCam > cameras.m_cameraModes.Length)
                        currentCam = 1;

                    // Stores the mode as an integer so that SetButtons can restore the label
                    // later.
                    Prefs.Camera = (int)cameras.mode;
                    // Mode 0 is shown as TruckBack's number, and the denominator is the number of
                    // camera modes.
                    GameObject.Find("UI/DashBoard/Change Camera Button/Text").GetComponent<Text>().text = (int)(cameras.mode != 0 ? cameras.mode : VehicleCameraController.CameraMode.TruckBack) + "/" + cameras.m_cameraModes.Length;
                }
                break;

            case "Headlight":
                stick.Play();
                // Lights only respond while the player drives; AI trucks and trucks with control
                // disabled ignore the button.
                if (carController.canControl && !carController.AIController)
                {
                    GameObject light = carController.transform.Find("Chassis/Lights").gameObject;
                    GameObject trailerLight = null;

                    // The trailer lamp group is looked up fresh here instead of using the cached
                    // trailer, and only when the trailer counts as coupled.
                    if (GameObject.FindWithTag("Trailer") && Prefs.IsTrailerContacted)
                        trailerLight = GameObject.FindWithTag("Trailer").transform.Find("Chassis/Lights").gameObject;

                    // Three-state cycle, one step per press: off goes to low (green), low goes to
                    // high (cyan), and high goes to off (white).
                    if (!carController.highBeamHeadLightsOn && carController.lowBeamHeadLightsOn)
                    {
                        Headlights.color = Color.cyan;
                        Projector projector = light.transform.Find("HeadLight/Projector").GetComponent<Projector>();

                        // Setting sharedMaterial changes the material every renderer using it
                        // sees; alpha 1 marks high beam against 0.3 for low beam.
                        light.transform.Find("HeadLight/Head").GetComponent<MeshRenderer>().sharedMaterial.color = new Color(1, 1, 1, 1);
                        // High beam reaches farther and wider (90 and 80 degrees) than low beam
                        // (50 and 70).
                        projector.farClipPlane = 90f;
                        projector.fieldOfView = 80f;

                        // High beams are on 
                        carController.highBeamHeadLightsOn = true;
                        carController.lowBeamHeadLightsOn = true;
                    }

                    else
                    {
                        // In this branch, low beam is off (so the truck is dark) or high beam is
                        // on.
                        if (!carController.lowBeamHeadLightsOn)
                        {
                            Projector projector = light.transform.Find("HeadLight/Projector").GetComponent<Projector>();

                            light.transform.Find("HeadLight/Head").GetComponent<MeshRenderer>().sharedMaterial.color = new Color(1, 1, 1, 0.3f);
                            projector.farClipPlane = 50f;
                            projector.fieldOfView = 70f;

                            // The HeadLight and Brake groups switch on and off together with the
                            // low beams, and so does the trailer's Brake group when coupled.
                            light.transform.Find("HeadLight").gameObject.SetActive(true);
                            light.transform.Find("Brake").gameObject.SetActive(true);

                            if (trailerLight)
                                trailerLight.transform.Find("Brake").gameObject.SetActive(true);

                            carController.lowBeamHeadLightsOn = true;
                            Headlights.color = Color.green;

                            // An optional roof accessory may sit under Upgrade/Top; its Light
                            // child is toggled only when the first child exists and has one.
                            Transform upgradeTop = carController.transform.Find("Chassis/Head/Upgrade/Top");
                            if (upgradeTop.childCount > 0 && upgradeTop.GetChild(0).Find("Light"))
                                upgradeTop.GetChild(0).Find("Light").gameObject.SetActive(true);
                        }

                        // Checked after the low-beam block, but that block never sets high beam,
                        // so a single press from dark stops at low beam.
                        if (carController.highBeamHeadLightsOn)
                        {
                            light.transform.Find("HeadLight").gameObject.SetActive(false);
                            light.transform.Find("Brake").gameObject.SetActive(false);

                            if (trailerLight)
                                trailerLight.transform.Find("Brake").gameObject.SetActive(false);

                            carController.lowBeamHeadLightsOn = false;
                            carController.highBeamHeadLightsOn = false;
                            Headlights.color = Color.white;

                            Transform upgradeTop = carController.transform.Find("Chassis/Head/Upgrade/Top");
                            if (upgradeTop.childCount > 0 && upgradeTop.GetChild(0).Find("Light"))
                                upgradeTop.GetChild(0).Find("Light").gameObject.SetActive(false);
                        }
                    }
                }
                break;

            case "LeftIndicator":
                stick.Play();
                SignalClick("left");
                break;

            case "RightIndicator":
                stick.Play();
                SignalClick("right");
                break;

            case "HazardLights":
                stick.Play();
                SignalClick("hazard");
                break;

            case "Wiper":
                stick.Play();

                // Trace: from 0 the first press gives 1 (green), the second gives 2 (green), and
                // the third gives 3, which resets to 0 and turns the button white.
                wipers++;
                wiperButton.color = new Color32(102, 255, 41, 200);

                if (wipers == 3)
                {
                    wiperButton.color = new Color32(255, 255, 255, 200);
                    wipers = 0;
                }

                wt.wiperSpeed = wipers;
                break;

            case "OtherButtons":

                // Showing uses Find on the parent transform because GameObject.Find cannot see
                // inactive objects; hiding can use full paths since the buttons are active then.
                if (!otherButtons)
                {
                    otherButtons = true;
                    GameObject.Find("UI/OtherButtons").transform.Find("Wiper").gameObject.SetActive(true);
                    GameObject.Find("UI/OtherButtons").transform.Find("Hazard").gameObject.SetActive(true);
                    GameObject.Find("UI/OtherButtons").transform.Find("StartEngine").gameObject.SetActive(true);
                }

                else
                {
                    otherButtons = false;
                    GameObject.Find("UI/OtherButtons/Wiper").gameObject.SetActive(false);
                    GameObject.Find("UI/OtherButtons/Hazard").gameObject.SetActive(false);
                    GameObject.Find("UI/OtherButtons/StartEngine").gameObject.SetActive(false);
                }
                break;

            case "StartStop":
                // This toggles without a stick sound, and only when the engine is already running
                // or no wreck or empty-tank state is flagged.
                if (carController.engineRunning || !isWreckOrFuelOut)
                    carController.KillOrStartEngine(false);
                break;

            case "Gear":
                stick.Play();

                // Swaps between reverse and first gear only while the player controls a non-AI
                // truck, and forces semi-automatic gearing.
                if (!carController.AIController && carController.canControl)
                {
                    gearReverse = !gearReverse;
                    carController.semiAutomaticGear = true;

                    if (gearReverse)
                    {
                        // Hard-coded widget offsets move the arrow and letter; the 180-degree turn
                        // points the arrow down for reverse.
                        GameObject.Find("UI/Controls/Gear/img").GetComponent<RectTransform>().localPosition = new Vector3(-1.2f, -10.45f, 0);
                        GameObject.Find("UI/Controls/Gear/img").GetComponent<RectTransform>().localRotation = Quaternion.Euler(0f, 0f, 180f);
                        GameObject.Find("UI/Controls/Gear/Text").GetComponent<Text>().text = "R";
                        GameObject.Find("UI/Controls/Gear/Text").GetComponent<RectTransform>().localPosition = new Vector3(-1.2f, -13.3f, 0);

                        carController.transform.Find("Sounds/Reverse").gameObject.SetActive(true);
                        carController.transform.Find("Sounds/Reverse").GetComponent<AudioSource>().Play();

                        // The ChangingGear coroutine is stopped by name before the new request
                        // starts, so two gear changes never overlap; -1 asks for reverse.
                        carController.StopCoroutine("ChangingGear");
                        carController.StartCoroutine("ChangingGear", -1);

                        carController.transform.Find("Chassis/Lights/Reverse").gameObject.SetActive(true);
                        if (trailer != null)
                            trailer.transform.Find("Chassis/Lights/Reverse").gameObject.SetActive(true);
                    }

                    else
                    {
                        GameObject.Find("UI/Controls/Gear/img").GetComponent<RectTransform>().localPosition = new Vector3(1.5f, 11.3f, 0);
                        GameObject.Find("UI/Controls/Gear/img").GetComponent<RectTransform>().localRotation = Quaternion.Euler(0f, 0f, 0f);
                        GameObject.Find("UI/Controls/Gear/Text").GetComponent<Text>().text = "D";
                        GameObject.Find("UI/Controls/Gear/Text").GetComponent<RectTransform>().localPosition = new Vector3(1.4f, 13.9f, 0);

                        carController.transform.Find("Sounds/Reverse").gameObject.SetActive(false);
                        carController.transform.Find("Sounds/Reverse").GetComponent<AudioSource>().Stop();

                        carController.StopCoroutine("ChangingGear");
                        // 0 asks for the first forward gear.
                        carController.StartCoroutine("ChangingGear", 0);

                        carController.transform.Find("Chassis/Lights/Reverse").gameObject.SetActive(false);
                        if (trailer != null)
                            trailer.transform.Find("Chassis/Lights/Reverse").gameObject.SetActive(false);
                    }
                }
                break;

            case "GearUp":

                // Ignored while a change is in progress, and at the top gear, which is totalGears
                // - 1 (gear 5 when there are 6).
                if (carController.changingGear)
                    return;

                if (carController.currentGear == carController.totalGears - 1)
                    return;

                carController.StopCoroutine("ChangingGear");
                // From reverse the next gear is the first forward one.
                carController.StartCoroutine("ChangingGear", carController.direction == -1 ? 0 : carController.currentGear + 1);

                // Any upshift leaves reverse, so the reverse sound and lamps go off on the truck
                // and the cached trailer.
                carController.transform.Find("Sounds/Reverse").gameObject.SetActive(false);
                carController.transform.Find("Sounds/Reverse").GetComponent<AudioSource>().Stop();

                carController.transform.Find("Chassis/Lights/Reverse").gameObject.SetActive(false);
                if (trailer != null)
                    trailer.transform.Find("Chassis/Lights/Reverse").gameObject.SetActive(false);
                break;

            case "GearDown":

                if (carController.changingGear)
                    return;

                // Already in reverse there is nothing lower, so the press is ignored.
                if (carController.currentGear == 0 && carController.direction == -1)
                    return;

                carController.StopCoroutine("ChangingGear");
                // From forward gear 0 this requests -1, which is reverse.
                carController.StartCoroutine("ChangingGear", carController.currentGear - 1);

                // This matches that case: a downshift from forward gear 0 turns on the reverse
                // sound and lamps.
                if (carController.currentGear == 0 && carController.direction == 1)
                {
                    carController.transform.Find("Sounds/Reverse").gameObject.SetActive(true);
                    carController.transform.Find("Sounds/Reverse").GetComponent<AudioSource>().Play();

                    carController.transform.Find("Chassis/Lights/Reverse").gameObject.SetActive(true);
                    if (trailer != null)
                        trailer.transform.Find("Chassis/Lights/Reverse").gameObject.SetActive(true);
                }
                break;

            case "CC":

                // Cruise control engages only above 60 in the controller's speed units; a press
                // below that always cancels with a warning flash.
                if (carController.speed > 60)
                {
                    carController.isCCOn = !carController.isCCOn;

                    if (carController.isCCOn)
                    {
                        ccSpeed = carController.speed;
                        GameObject.Find("UI/Controls/CC/CC").GetComponent<Image>().color = new Color32(102, 255, 41, 200);
                        // The throttle starts at the current fraction of top speed: 80 out of 120
                        // gives about 0.667.
                        GameObject.Find("UI/Controls").GetComponent<RCC_MobileButtons>().ccInput = carController.speed / carController.maxspeed;
                        // Started by name so that CancelCC can stop it with
                        // StopCoroutine("CheckCC").
                        StartCoroutine("CheckCC");
                    }

                    else
                        CancelCC(true);
                }

                else
                    CancelCC(true);
                break;

            case "StartEngine":
                // Toggles the controller's engine and then lets the Init component on the main
                // camera run its own engine-start step.
                carController.KillOrStartEngine(false);
                Camera.main.GetComponent<Init>().StartEngine();
                break;

            case "ConnectTrailer":
                // The coupling below assumes a tagged trailer exists and both vehicles have
                // Static/ConnectPoint children; the coupling button hides itself at once.
                trailer = GameObject.FindWithTag("Trailer");
                GameObject truck = FindObjectOfType<RCC_CarControllerV3>().gameObject;
                GameObject.Find("UI/Controls").transform.Find("ConnectTrailer").gameObject.SetActive(false);

                truck.transform.Find("Static").gameObject.SetActive(false);
                trailer.transform.Find("Static").gameObject.SetActive(false);
                if (GameObject.Find("Truck/Arrow"))
                    GameObject.Find("Truck/Arrow").SetActive(false);

                // HACK: Change the truck'a rotation with the trailer rotation for RCC connection
                // When connected, change it back to original rotation
                Quaternion originalRot = truck.transform.rotation;
                truck.transform.rotation = trailer.transform.rotation;

                // RCC Connection
                trailer.GetComponent<ConfigurableJoint>().connectedBody = truck.GetComponent<Rigidbody>();
                // The anchor sits on the truck's centre line (x 0) at its connect point's local
                // height and depth.
                trailer.GetComponent<ConfigurableJoint>().connectedAnchor = new Vector3(0, truck.transform.Find("Static/ConnectPoint").transform.localPosition.y, truck.transform.Find("Static/ConnectPoint").transform.localPosition.z);

                // Change back to original rotation
                truck.transform.rotation = originalRot;
                
                // Fix the snap position after collider is attached
                Vector3 connectorPosition = truck.transform.Find("Static/ConnectPoint").transform.position;
                // The trailer's own connect point is in local coordinates, which the next line
                // turns into a world offset.
                Vector3 trailerTruckPosition = trailer.transform.Find("Static/ConnectPoint").localPosition;

                // Places the trailer relative to the truck connector: its connect-point offset,
                // with y forced positive, is turned about the vertical axis by the trailer's yaw
                // minus 180 degrees. A trailer at yaw 180 gets the offset unrotated.
                trailer.transform.position = connectorPosition + (Quaternion.Euler(0,trailer.transform.eulerAngles.y - 180.0f, 0) * new Vector3(0, Mathf.Abs(trailerTruckPosition.y), trailerTruckPosition.z));

                // Making the body non-kinematic hands the trailer's motion to physics and the
                // joint.
                trailer.GetComponent<Rigidbody>().isKinematic = false;

                Camera.main.GetComponent<Init>().SetNavigation(false, true);

                // The trailer's lamps are matched to the truck's current headlight state and to a
                // non-forward direction.
                if (carController.highBeamHeadLightsOn || carController.lowBeamHeadLightsOn)
                    trailer.transform.Find("Chassis/Lights/Brake").gameObject.SetActive(true);

                if (carController.direction != 1)
                    trailer.transform.Find("Chassis/Lights/Reverse").gameObject.SetActive(true);

                // The flag must be set before SetButtons, which only adopts the trailer when it is
                // true; other controls, labels and the orbit camera then refresh for the pair.
                Prefs.IsTrailerContacted = true;
                trailer.GetComponent<RCC_TruckTrailer>().isTrailerConnected = true;

                SetButtons();
                GameObject.Find("UI/Controls").GetComponent<RCC_MobileButtons>().SetController();
                GameObject.Find("UI/DashBoard").GetComponent<RCC_DashboardInputs>().SetLabels();

                Camera.main.GetComponent<VehicleCameraController>().mouseOrbit.SetTrailer();

                // Putting both bodies to sleep and zeroing their velocity discards any motion from
                // the teleport before they resume.
                truck.GetComponent<Rigidbody>().Sleep();
                truck.GetComponent<Rigidbody>().velocity = new Vector3(0,0,0);
                trailer.GetComponent<Rigidbody>().Sleep();
                trailer.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0);

                truck.GetComponent<Rigidbody>().WakeUp();
                trailer.GetComponent<Rigidbody>().WakeUp();
                break;

            case "FuelRunOut":
                GameObject.Find("UI").transform.Find("RepairGas").gameObject.SetActive(true);
                // Listeners are cleared before each opening so that repeated openings do not stack
                // payments.
                GameObject.Find("UI/RepairGas/Bg/Pay").GetComponent<Button>().onClick.RemoveAllListeners();

                // Refill cost grows with the missing fraction of the tank. At a gauge of 0.25 the
                // cost is 0.75 * 1080 = 810, and the Pay button shows 810 + 500 = 1310. The cast
                // truncates, so a nearly full tank costs only the 500 service fee.
                int cost = (int)((1 - GameObject.Find("UI/DashBoard/Fuel/Radial").GetComponent<Image>().fillAmount) * 1080d);
                GameObject.Find("UI/RepairGas/Bg/Watch/Text").GetComponent<Text>().text = "观看视频";
                GameObject.Find("UI/RepairGas/Bg/Watch/").GetComponent<Button>().interactable = true;
                // A station may have switched Pay off; on the road it always works.
                GameObject.Find("UI/RepairGas/Bg/Pay").GetComponent<Button>().interactable = true;

                GameObject.Find("UI/RepairGas/Bg/Pay/Text").GetComponent<Text>().text = "支付 " + TsTools.MoneyStr(cost + 500);
                // The lambda captures this opening's cost, and Pay charges cost plus the 500 fee
                // through GasService.
                GameObject.Find("UI/RepairGas/Bg/Pay").GetComponent<Button>().onClick.AddListener(() => GasService(false, cost));
                GameObject.Find("UI/RepairGas/Bg/Watch").GetComponent<Button>().onClick.RemoveAllListeners();
                GameObject.Find("UI/RepairGas/Bg/Watch").GetComponent<Button>().onClick.AddListener(() =>
                {
                    return;
                });
                GameObject.Find("UI/RepairGas/Bg/Text").GetComponent<Text>().text = "呼叫协助服务？\n\n 这要花很多钱 " + TsTools.MoneyStr(cost) + " 燃料和 " + TsTools.MoneyStr(500) + " 服务费 \r\n\r\n 或者，你也可以观看广告视频 <color=#008000ff>免费</color> 燃料";
                break;

            case "Wreck":
                GameObject.Find("UI").transform.Find("RepairGas").gameObject.SetActive(true);
                GameObject.Find("UI/RepairGas/Bg/Pay").GetComponent<Button>().onClick.RemoveAllListeners();

                // TruckDamage of 1 means undamaged, because RepairService writes 1. At 0.4 the
                // repair is 0.6 * 500 = 300 and Pay shows 800; the cast truncates fractions.
                int repairCost = (int)((1 - Prefs.TruckDamage) * 500d);
                GameObject.Find("UI/RepairGas/Bg/Watch/Text").GetComponent<Text>().text = "看视频";
                GameObject.Find("UI/RepairGas/Bg/Watch/").GetComponent<Button>().interactable = true;
                GameObject.Find("UI/RepairGas/Bg/Pay").GetComponent<Button>().interactable = true;

                GameObject.Find("UI/RepairGas/Bg/Pay/Text").GetComponent<Text>().text = "支付 " + TsTools.MoneyStr(repairCost + 500);
                // Pay charges repairCost plus the 500 fee through RepairService.
                GameObject.Find("UI/RepairGas/Bg/Pay").GetComponent<Button>().onClick.AddListener(() => RepairService(false, repairCost));
                GameObject.Find("UI/RepairGas/Bg/Watch").GetComponent<Button>().onClick.RemoveAllListeners();
                GameObject.Find("UI/RepairGas/Bg/Watch").GetComponent<Button>().onClick.AddListener(() =>
                {
                    return;
                });

                GameObject.Find("UI/RepairGas/Bg/Text").GetComponent<Text>().text = "呼叫协助服务？\n\n 这要花很多钱 " + TsTools.MoneyStr(repairCost) + "修理和 " + TsTools.MoneyStr(500) + " 服务费 \r\n\r\n 或者，你也可以观看广告视频 <color=#008000ff>免费</color> 修理";
                break;

            case "Quit":
                // Saves before loading the Welcome scene, since everything in this scene is
                // discarded afterwards.
                Camera.main.GetComponent<Init>().SaveGame();
                GameObject.Find("UI/SettingsPanel").GetComponent<OnSettingsEnable>().showAd = false;
                SceneManager.LoadScene("Welcome");
                break;
        }
    }

    /// <summary>
    /// Restarts a stopped engine, passing isRewarded through, and fills both the gauge and
    /// Prefs.Fuel. Money is charged only when not rewarded: a cost of 810 removes 1310 and adds
    /// 1310 to MoneySpent.
    /// </summary>
    public void GasService(bool isRewarded, int cost)
    {
        if (!carController.engineRunning)
            carController.KillOrStartEngine(isRewarded);

        GameObject.Find("UI/DashBoard/Fuel/Radial").GetComponent< Image >().fillAmount = 1;
        GameObject.Find("UI").transform.Find("RepairGas").gameObject.SetActive(false);
        Prefs.Fuel = 1;

        if (!isRewarded)
        {
            Prefs.Money -= cost + 500;
            Prefs.MoneySpent += cost + 500;
        }

        GameObject.Find("UI/DashBoard/Fuel/FuelRunOut").gameObject.SetActive(false);
        isWreckOrFuelOut = false;
    }

    /// <summary>
    /// Same flow as GasService for damage: it restores the gauge and Prefs.TruckDamage to 1,
    /// charges cost plus 500 unless rewarded, and clears the wreck flag.
    /// </summary>
    public void RepairService(bool isRewarded, int cost)
    {

        if (!carController.engineRunning)
            carController.KillOrStartEngine(isRewarded);

        GameObject.Find("UI/DashBoard/TruckDamage/Radial").GetComponent<Image>().fillAmount = 1;
        GameObject.Find("UI").transform.Find("RepairGas").gameObject.SetActive(false);
        Prefs.TruckDamage = 1;

        if (!isRewarded)
        {
            Prefs.Money -= cost + 500;
            Prefs.MoneySpent += cost + 500;
        }

        GameObject.Find("UI/DashBoard/TruckDamage/Wreck").gameObject.SetActive(false);
        isWreckOrFuelOut = false;
    }

    /// <summary>
    /// With warn true the red flash shows even when cruise was off; with false it acts only when
    /// cruise is on. _CancelCC turns the button white again after half a second.
    /// </summary>
    public void CancelCC(bool warn)
    {
        if (carController.isCCOn || warn)
        {
            carController.isCCOn = false;
            GameObject.Find("UI/Controls/CC/CC").GetComponent<Image>().color = new Color32(255, 0, 00, 200);
            StartCoroutine(_CancelCC());
            StopCoroutine("CheckCC");
        }
    }

   IEnumerator _CancelCC()
    {
        yield return shortWait;
        GameObject.Find("UI/Controls/CC/CC").GetComponent<Image>().color = new Color32(255, 255, 255, 200);
        carController.isCCOn = false;
    }

    /// <summary>
    /// Runs one check, waits three seconds, then starts a fresh copy of itself by name, which lets
    /// StopCoroutine("CheckCC") stop whichever copy is waiting. With ccSpeed 80: from 77 to 83
    /// nothing changes; from 84 to 90 the input drops by 0.03; above 90, or below 77, it is reset
    /// to speed / maxspeed.
    /// </summary>
    IEnumerator CheckCC()
    {
        if (carController.speed > (ccSpeed + 3))
            GameObject.Find("UI/Controls").GetComponent<RCC_MobileButtons>().ccInput -= .03f;
        if (carController.speed < (ccSpeed - 3))
            GameObject.Find("UI/Controls").GetComponent<RCC_MobileButtons>().ccInput += .03f;
        if (carController.speed > (ccSpeed + 10) || carController.speed < (ccSpeed - 3))
            GameObject.Find("UI/Controls").GetComponent<RCC_MobileButtons>().ccInput = carController.speed / carController.maxspeed;

        yield return longWait;
        StartCoroutine("CheckCC");
    }

    /// <summary>
    /// Every call first turns all lamps and buttons off, then toggles. Pressing the active signal
    /// again cancels it, while a different one switches over; a running loop is kept because it
    /// reads signal on each tick. Resetting signalTime restarts the five-second auto-cancel.
    /// </summary>
    public void SignalClick(string direction)
    {
        signalTime = 0;

        leftIndicator.color = Color.white;
        rightIndicator.color = Color.white;

        truckLeftIndicator.SetActive(false);
        truckRightIndicator.SetActive(false);

        if (trailerLeftIndicator)
        {
            trailerLeftIndicator.SetActive(false);
            trailerRightIndicator.SetActive(false);
        }


        leftIndicatorButton.color = new Color32(255, 255, 255, 200);
        rightIndicatorButton.color = new Color32(255, 255, 255, 200);
        hazardButton.color = new Color32(255, 255, 255, 200);

        if (signal == direction)
        {
            signal = string.Empty;
            // Clearing blinking ends any running loop at its next check and sends this call to the
            // sound-off branch below.
            blinking = false;
        }

        else
        {
            if (direction == "left")
                leftIndicatorButton.color = new Color32(102, 255, 41, 200);

            else if (direction == "right")
                rightIndicatorButton.color = new Color32(102, 255, 41, 200);

            else if (direction == "hazard")
                hazardButton.color = new Color32(102, 255, 41, 200);

            signal = direction;

            // StartCoroutine runs LightBlinking at once up to its first yield, so blinking is
            // already true when the next check reads it.
            if (!blinking)
                StartCoroutine("LightBlinking", .5f);
        }

        if (blinking)
        {
            carController.transform.Find("Sounds/Blinker").gameObject.SetActive(true);
            carController.transform.Find("Sounds/Blinker").GetComponent<AudioSource>().Play();
        }

        else
        {
            // Only the blink loop ends; a CheckCC loop or pending _CancelCC keeps running.
            StopCoroutine("LightBlinking");
            carController.transform.Find("Sounds/Blinker").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each pass lasts 0.5 s and alternates lamps and blinker sound on and off. After ten passes a
    /// left or right signal calls SignalClick with the same value, which takes the cancel path and
    /// turns everything off; hazard lights blink until pressed again.
    /// </summary>
    IEnumerator LightBlinking(float blinkingTiming)
    {
        bool isOn = true;
        blinking = true;

        while (blinking)
        {
            if (isOn)
                carController.transform.Find("Sounds/Blinker").GetComponent<AudioSource>().Play();
            else
                carController.transform.Find("Sounds/Blinker").GetComponent<AudioSource>().Stop();

            Signal(signal, isOn);

            isOn = !isOn;
            signalTime += 1;

            if (signal != "hazard" && signalTime >= 10)
            {
                SignalClick(signal);
                blinking = false;
            }
            
            yield return shortWait;
        }
    }

    /// <summary>
    /// Sets lamps from the signal field. Hazard drives both sides, and the trailer lamps change
    /// only when they are cached.
    /// </summary>
    void Signal(string direction, bool isOn)
    {
        if (isOn)
        {
            if (signal == "left")
            {
                leftIndicator.color = Color.green;
                truckLeftIndicator.SetActive(true);
                if (trailerLeftIndicator)
                {
                    trailerLeftIndicator.SetActive(true);
                }
            }

            else if (signal == "right")
            {
                rightIndicator.color = Color.green;
                truckRightIndicator.SetActive(true);
                if (trailerRightIndicator)
                {
                    trailerRightIndicator.SetActive(true);
                }
            }

            else if (signal == "hazard")
            {
                rightIndicator.color = Color.green;
                truckRightIndicator.SetActive(true);
                if (trailerRightIndicator)
                {
                    trailerRightIndicator.SetActive(true);
                }

                leftIndicator.color = Color.green;
                truckLeftIndicator.SetActive(true);
                if (trailerLeftIndicator)
                {
                    trailerLeftIndicator.SetActive(true);
                }
            }
        }

        else
        {
            if (signal == "left")
            {
                leftIndicator.color = Color.white;
                truckLeftIndicator.SetActive(false);
                if (trailerLeftIndicator)
                {
                    trailerLeftIndicator.SetActive(false);
                }
            }

            else if (signal == "right")
            {
                rightIndicator.color = Color.white;
                truckRightIndicator.SetActive(false);
                if (trailerRightIndicator)
                {
                    trailerRightIndicator.SetActive(false);
                }
            }

            else if (signal == "hazard")
            {
                leftIndicator.color = Color.white;
                truckLeftIndicator.SetActive(false);
                if (trailerLeftIndicator)
                {
                    trailerLeftIndicator.SetActive(false);
                }

                rightIndicator.color = Color.white;
                truckRightIndicator.SetActive(false);
                if (trailerRightIndicator)
                {
                    trailerRightIndicator.SetActive(false);
                }
            }
        }
    }
}
