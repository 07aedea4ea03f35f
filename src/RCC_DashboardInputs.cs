/*
 * Drives a vehicle dashboard from the car controller in the scene: a coroutine loop runs
 * UpdateFirst about every 0.07 s to refresh the speed text, gear text and needle rotations and to
 * accumulate fuel use, and every 70th pass runs UpdateSecond. UpdateSecond updates the clock from
 * the sky's cycle hour, subtracts the accumulated fuel from the gauge, raises a low-fuel message
 * or stops the engine at an empty tank, and requests a rescue above a speed limit. Start must run
 * first, since it fills the speed-string cache and starts the loop.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;

/// <summary>
/// UI Manager of the RCC dashboard. Handles inputs and set them to GameObjects.
/// </summary>
[AddComponentMenu("ValvoLor Games/Realistic Car Controller/UI/Dashboard Inputs")]
public class RCC_DashboardInputs : MonoBehaviour {

    private RCC_CarControllerV3 currentCarController;        // Current carcontroller.

    public GameObject RPMNeedle;                // RPM Needle UI element.
    public GameObject KmhNeedle;                // KMH Needle UI element.

    private TOD_Sky sky;

    public Text KMHLabel;                       // KMH Label.
    public Text KMHLabelInside;
    public Text SpeedType;                      // Km/h or Mph.

    public Text GearLabel;                      // Current gear label.
    public Text GearLabelInside;

	public Text Hour;
	public Image FuelGuage;

    private Transform truckTransform;
    private Transform targetTransform;
    /// <summary>
    /// Chooses whether the Inside or the outer speed and gear labels receive updates; only one set
    /// is written per pass.
    /// </summary>
    public bool isInside = false;
    private bool isKmh = true;

    private float RPMNeedleRotation = 0f;       // Rotation value of the RPM Needle.
    private float KMHNeedleRotation = 0f;       // Rotation value of the KMH Needle.

    // Cache
	private WaitForSeconds shortWait = new WaitForSeconds(.07f);
    /// <summary>
    /// Cached speed strings indexed by whole speed; Start fills indices 0 to 199, and the readers
    /// only index here when the value is at most 199.
    /// </summary>
    private string[] _kmhStrings;

	/// <summary>
	/// Fuel used since the last UpdateSecond, drained into the gauge there and reset to zero.
	/// </summary>
	private float totalConsumption = 0f;
	private int ticks = 0;
	private bool messageShown = false;
	private bool isFuelRunOut = false;
    void Start(){
		 sky = FindObjectOfType<TOD_Sky>();
        // Finding vehicle.
        currentCarController = FindObjectOfType<RCC_CarControllerV3>();

        // If unit is not KM/H, display as MPH.
        if (RCC_Settings.Instance.units != RCC_Settings.Units.KMH)
        {
            // This runs before the no-UI check, so the unit label is set even when the component
            // then disables itself.
            SpeedType.text = "MPH";
        }

        // If there's no UI, just discard this script.
        if (RCC_Settings.Instance.uiType == RCC_Settings.UIType.None)
        {
            // Returning here means the coroutine never starts and the cache stays unfilled, so
            // nothing else in this class runs.
            this.gameObject.SetActive(false);
            this.enabled = false;
            return;
        }

        if (RCC_Settings.Instance.units == RCC_Settings.Units.KMH)
        {
            isKmh = true;
        }
        else
        {
            isKmh = false;
        }


        _kmhStrings = new string[201];
        for (int i = 0; i < 200; i++)
        {
            _kmhStrings[i] = i.ToString();
        }


        // The loop is started before SetLabels, but its first pass runs synchronously and so still
        // uses the controller found above.
        StartCoroutine(LateDisplay());
        //Update important UI elements.
        SetLabels();
    }
    /// <summary>
    /// Re-finds the car controller and loads the fuel gauge from the stored fuel value, so it can
    /// be called again after a vehicle change.
    /// </summary>
    public void SetLabels()
    {
        currentCarController = FindObjectOfType<RCC_CarControllerV3>();
        FuelGuage.fillAmount = Prefs.Fuel;
    }
    private IEnumerator LateDisplay()
    {

		// Each tick waits 0.07 s. UpdateSecond fires when ticks reaches 70, then ticks restarts at
		// 1, so it runs about every 70 × 0.07 ≈ 4.9 s.
		while (true)
        {
            UpdateFirst();
            if (ticks == 70)
            {
                UpdateSecond();
                ticks = 0;
            }
            ticks++;
            yield return shortWait;
        }
    }

    /// <summary>
    /// Accepts a new controller only when its name lacks "Clone", leaving the current one
    /// otherwise.
    /// </summary>
    public void GetVehicle(RCC_CarControllerV3 rcc)
    {
        if (!rcc.name.Contains("Clone"))
            currentCarController = rcc;
    }

    /// <summary>
    /// Values above 199 fall back to formatting on the fly. In MPH mode speed is scaled by 0.62,
    /// e.g. 100 km/h shows as 62.
    /// </summary>
    private void UpdateFirst()
    {
        #region // region 바낀

        //---------- 숫자 보이는 부분 ----------//

        if (isInside)
        {
            if (isKmh)
                KMHLabelInside.text = currentCarController.speed <= 199.0 ? _kmhStrings[(int)currentCarController.speed] : ((int)currentCarController.speed).ToString();
            else
                KMHLabelInside.text = currentCarController.speed * 0.62f <= 199.0 ? _kmhStrings[(int)(currentCarController.speed * 0.62f)] : ((int)(currentCarController.speed * 0.62f)).ToString();
        }
        else
        {
            if (isKmh)
                KMHLabel.text = currentCarController.speed <= 199.0 ? _kmhStrings[(int)currentCarController.speed] : ((int)currentCarController.speed).ToString();
            else
                KMHLabel.text = currentCarController.speed * 0.62f <= 199.0 ? _kmhStrings[(int)(currentCarController.speed * 0.62f)] : ((int)(currentCarController.speed * 0.62f)).ToString();
        }



        //---------- 기어 보여주는 부분 ----------//
        if (!currentCarController.changingGear)
        {
            // Maps the one-based gear to the number shown after "D"; e.g. currentGear 0 gives case
            // 1 and the label "D2". A gear outside 1 to 7 leaves 0 and shows "D0".
            int gearNumber = 0;

            switch (currentCarController.currentGear + 1)
            {
                case 1:
                    gearNumber = 2;
                    break;

                case 2:
                    gearNumber = 5;
                    break;

                case 3:
                    gearNumber = 6;
                    break;

                case 4:
                    gearNumber = 8;
                    break;

                case 5:
                    gearNumber = 10;
                    break;

                case 6:
                    gearNumber = 11;
                    break;

                case 7:
                    gearNumber = 12;
                    break;
            }

            // Any direction other than 1 shows "R" regardless of gear.
            if (isInside)
                GearLabelInside.text = currentCarController.direction == 1 ? "D" + gearNumber : "R";
            else
                GearLabel.text = currentCarController.direction == 1 ? "D" + gearNumber : "R";
        }
        else
        {
            if (isInside)
                GearLabelInside.text = "N";
            else
                GearLabel.text = "N";
        }



        //---------- rpm 바늘 부분 ----------//
        RPMNeedleRotation = currentCarController.engineRPM / 70;
        // Needle angle falls as RPM rises: 3500 RPM gives 50, so z becomes 50 degrees.
        RPMNeedle.transform.eulerAngles = new Vector3(RPMNeedle.transform.eulerAngles.x, RPMNeedle.transform.eulerAngles.y, -RPMNeedleRotation + 100f);
        

        //---------- 바늘 (속도계) 부분 ----------//
        if (KmhNeedle)
        {
            // 50 speed units give 80, so the needle's z angle is 136 - 80 = 56 degrees.
            KMHNeedleRotation = currentCarController.speed * 1.6f;
            KmhNeedle.transform.eulerAngles = new Vector3(KmhNeedle.transform.eulerAngles.x, KmhNeedle.transform.eulerAngles.y, -KMHNeedleRotation + 136f);
        }
        #endregion



        #region // region 연비
        //------------------------------------------------------------------------------------------------------------


        if (currentCarController != null)
        {
            // Adds four times the current consumption on every pass, about 70 passes per drain.
            totalConsumption += currentCarController.currentConsumption * 4;
        }
        #endregion

    }
    private void UpdateSecond()
    {
        #region // region 바낀

        string hours = ((int)sky.Cycle.Hour).ToString();
        // The fractional hour as whole hundredths, then scaled to minutes; e.g. Hour 13.75 gives
        // 75, 45 minutes and the text "13:45".
        double hundredths = (int)((sky.Cycle.Hour - System.Math.Floor(sky.Cycle.Hour)) * 100.0);
        Hour.text = hours + ":" + (hundredths * 60.0 / 100.0).ToString("00");
        #endregion

        #region // region 연비 
        // Drains the whole consumption gathered since the last drain in one step.
        FuelGuage.fillAmount -= totalConsumption;
        totalConsumption = 0;
        // Each flag holds for one episode: a refill above its threshold clears it.
        if (FuelGuage.fillAmount >= 0.3)
            messageShown = false;
        if (FuelGuage.fillAmount >= 0.01)
            isFuelRunOut = false;
        // Below 30% fill the message shows once until a refill lifts the gauge back to 30% or
        // more.
        if (!messageShown && FuelGuage.fillAmount < 0.3)
        {
            ShowFuelMessage();
        }
        // Below 1% fill the engine is stopped, once per empty tank, guarded by isFuelRunOut.
        if (!isFuelRunOut && FuelGuage.fillAmount < 0.01)
        {
            FuelRunOut();
        }
        #endregion

        #region // region 구조 요청 
        // A speed above 250 opens a rescue through the RescueTruck component under UI/RescueMenu,
        // on every drain pass while it holds.
        if (currentCarController.speed > 250)
        {
            GameObject.Find("UI").transform.Find("RescueMenu").GetComponent<RescueTruck>().Rescue(true);
        }
 
        #endregion
    }
    /// <summary>
    /// Hides the low-fuel message, shows the FuelRunOut element beside the gauge, stops the engine
    /// only when it is running, and flags the buttons component.
    /// </summary>
    private void FuelRunOut()
    {
        GameObject.Find("UI/DashBoard/Fuel/Message").gameObject.SetActive(false);

        FuelGuage.transform.parent.Find("FuelRunOut").gameObject.SetActive(true);

        if (currentCarController.engineRunning)
        {
            currentCarController.KillOrStartEngine(false);

        }
        isFuelRunOut = true;
        this.GetComponent<DashboardButtons>().isWreckOrFuelOut = true;
    }
    /// <summary>
    /// Sets the text of the Message element beside the gauge, shows it, and schedules it to hide
    /// after 10 seconds.
    /// </summary>
    private void ShowFuelMessage()
    {
        Transform message = FuelGuage.transform.parent.Find("Message").transform;
        message.Find("Image/Text").GetComponent<Text>().text = "低燃油！";
        message.gameObject.SetActive(true);

        StartCoroutine(_ShowFuelMessage());
        messageShown = true;
    }
    private IEnumerator _ShowFuelMessage()
    {
        yield return new WaitForSeconds(10f);
        GameObject.Find("UI/DashBoard/Fuel/Message").gameObject.SetActive(false);
    }
}
