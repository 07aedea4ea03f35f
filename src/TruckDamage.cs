/*
 * Turns physics collisions into damage for a truck or its trailer. For the truck, each qualifying
 * hit lowers the fill of a dashboard radial image according to impact speed and saves it to
 * Prefs.TruckDamage. It shows an engine warning below 30% and a wreck panel at zero, and counts
 * crashes toward three platform achievements. For the trailer, hard hits lower Prefs.TrailerDamage
 * and briefly swap the job text for a cargo damage notice. A 3 second coroutine gates hits so one
 * crash is not counted many times, and the crash count is kept in PlayerPrefs across sessions.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TruckDamage : MonoBehaviour
{
    /// <summary>
    /// Radial image whose fillAmount acts as truck health, 1 meaning intact and 0 wrecked; it is
    /// found by path in Start.
    /// </summary>
    Image damage;
    /// <summary>
    /// Cleared on a qualifying hit and set again by LastDamage after 3 seconds, so contacts in
    /// between are ignored.
    /// </summary>
    bool getDamage = true;
    public bool isTrailer;
    bool isRescueShowing;

    /// <summary>
    /// Layer index of "Road"; contacts with objects on this layer do no damage.
    /// </summary>
    int layer;

    private bool messageShown;//发动机修理文言是否显示
         
	/// <summary>
	/// 访问次数
	/// </summary>
    int accTimes;
	/// <summary>
	/// 检查 ahgjh33d4xgjgr4f
	/// </summary>
    bool checkAcc = true;

    bool auth;
    bool isAndroid;
    void Start()
    {
        layer = LayerMask.NameToLayer("Road");

        if (GameObject.Find("UI") && GameObject.Find("UI/DashBoard/TruckDamage/Radial"))
            damage = GameObject.Find("UI/DashBoard/TruckDamage/Radial").GetComponent<Image>();

		// By operator precedence this reads isTrailer || (all three flags set), so a trailer never
		// counts crashes.
		if (isTrailer || PlayerPrefs.GetInt ("ahgjh33d4xgjgr4f", 0) == 1 && PlayerPrefs.GetInt ("ahgjh33d4xgjgr4f211", 0) == 1 && PlayerPrefs.GetInt ("ahgjh33d4xgjgr4f21134xs", 0) == 1) 
		{
			checkAcc = false;
		} 
		else 
		{
			// The saved count is loaded only when counting, which matches the save handlers, since
			// they also write only while checkAcc is true.
			accTimes = PlayerPrefs.GetInt ("asdasakazaasdasdk3tim", 0);
		}
        auth = Social.localUser.authenticated;
        isAndroid = Application.platform == RuntimePlatform.Android;
    }

    void OnCollisionEnter(Collision collision)
    {
        if (getDamage)
        {
            // Only a contact off the Road layer starts the 3 second cooldown.
            if (collision.gameObject.layer != layer)
            {
                getDamage = false;
                StartCoroutine(LastDamage());
       
                if (!isTrailer)
                {
                    // A repair above its threshold since the last crash clears each flag.
                    if (damage.fillAmount > 0)
                        isRescueShowing = false;
                    if (damage.fillAmount >= 0.3)
                        messageShown = false;

                    // Loss scales with impact speed: at fill 0.8, a relative speed of 40 takes
                    // 40/800 = 0.05, leaving 0.75.
                    float f = damage.fillAmount - (collision.relativeVelocity.magnitude / 800);
                    // A result at or below 0.05 snaps to 0, so a nearly dead truck wrecks on this
                    // hit instead of keeping a sliver of health.
                    if (f > 0.05)
                        damage.fillAmount = f;
                    else
                        damage.fillAmount = 0;

                    Prefs.TruckDamage = damage.fillAmount;

                    // isRescueShowing keeps Wreck to once per wreck.
                    if (damage.fillAmount == 0 && !isRescueShowing)
                    {
                        isRescueShowing = true;
                        Wreck();
                    }

                    // Shown once per drop below 30%. ShowEngineMessage returns early if the wreck panel is
                    // already active.
                    if (!messageShown && damage.fillAmount < 0.3)
                    {
                        ShowEngineMessage();//发动机需要修理文言
                    }

                    // checkAcc is false on a trailer and when all three achievement flags were
                    // set at Start, so the count stops once all are earned.
                    if (checkAcc)
                    {
						accTimes += 1; 
						if (accTimes >= 10 && PlayerPrefs.GetInt ("ahgjh33d4xgjgr4f", 0) == 0) 
						{
                            // Android and other platforms use different achievement IDs; the flag
                            // is set only when a report succeeds, so a failed report is tried
                            // again on a later crash.
                            Social.ReportProgress((isAndroid) ? "ACHIEVEMENT_ID_CARELESS_DRIVER" : "carelessdriver", 100.0, (bool success) =>
                            {
                                if (success)
                                    PlayerPrefs.SetInt("ahgjh33d4xgjgr4f", 1);                                
                            });
						}
						if (accTimes >= 50 && PlayerPrefs.GetInt ("ahgjh33d4xgjgr4f211", 0) == 0) 
						{
                            Social.ReportProgress((isAndroid) ? "ACHIEVEMENT_ID_RECKLESS_DRIVER" : "recklessdriver", 100.0, (bool success) =>
                            {
                                if (success)
							        PlayerPrefs.SetInt("ahgjh33d4xgjgr4f211", 1);
                            });
						}
						if (accTimes >= 100 && PlayerPrefs.GetInt ("ahgjh33d4xgjgr4f21134xs", 0) == 0) 
						{
                            Social.ReportProgress((isAndroid) ? "ACHIEVEMENT_ID_CLUMSY_DRIVER" : "clumsydriver", 100.0, (bool success) =>
                            {
                                if (success)
							        PlayerPrefs.SetInt("ahgjh33d4xgjgr4f21134xs", 1);
                            });
						}
                    }
                }
                else if (collision.relativeVelocity.magnitude > 3)
                {
                    // Trailer loss is speed/1000 and applies only above a speed of 3, so a hit at
                    // 20 removes 0.02.
                    Prefs.TrailerDamage -= collision.relativeVelocity.magnitude / 1000;
                    StartCoroutine(ShowCargoDamage());
                }
            }
        }
    }

    void OnDisable()
    {
		if (checkAcc) 
		{
			// Saving here and on quit and pause keeps the crash count across sessions.
			PlayerPrefs.SetInt ("asdasakazaasdasdk3tim", accTimes);
		}
    }

    void OnApplicationQuit()
    {
		if (checkAcc) 
		{
			PlayerPrefs.SetInt ("asdasakazaasdasdk3tim", accTimes);
		}
    }
    private void OnApplicationPause()
    {
		if (checkAcc) 
		{
			PlayerPrefs.SetInt ("asdasakazaasdasdk3tim", accTimes);
		}
    }

    /// <summary>
    /// Show Engine Reparation Message
    /// 显示发动机需要修理
    /// </summary>
    void ShowEngineMessage()
    {
        // The wreck panel sits beside Radial under the same parent; while it shows, the warning is
        // skipped and messageShown stays false.
        if (damage.transform.parent.Find("Wreck").gameObject.activeSelf)
            return;

        Transform message = damage.transform.parent.Find("Message").transform;
        message.Find("Image/Text").GetComponent<Text>().text = "发动机需要修理！";
        message.gameObject.SetActive(true);
        StartCoroutine(_ShowEngineMessage());
        // Setting this stops the warning from repeating on later hits while fill stays below 0.3.
        messageShown = true;
    }

    /// <summary>
    /// Hide the message after a delay
    /// 延时隐藏提示
    /// </summary>
    IEnumerator _ShowEngineMessage()
    {
        yield return new WaitForSeconds(10);
        GameObject.Find("UI/DashBoard/TruckDamage/Message").gameObject.SetActive(false);
    }

	void Wreck()
	{
        // Hides any engine warning first so it does not overlay the wreck panel.
        GameObject.Find("UI/DashBoard/TruckDamage/Message").gameObject.SetActive(false);//确保提示文言不显示

        damage.transform.parent.Find("Wreck").gameObject.SetActive(true);

		// The engine is stopped only when it is running.
		if (FindObjectOfType<RCC_CarControllerV3>().engineRunning) 
		{
			FindObjectOfType<RCC_CarControllerV3>().KillOrStartEngine(false);
		}

        GameObject.Find("UI/DashBoard").GetComponent<DashboardButtons>().isWreckOrFuelOut = true;
	}

    IEnumerator LastDamage()
    {
        yield return new WaitForSeconds(3);
        getDamage = true;
    }

    IEnumerator ShowCargoDamage()
    {
        // For 3 seconds the cargo damage notice replaces the current job text, then the two swap
        // back.
        GameObject.Find("UI/DashBoard/BottomBg").transform.Find("CargoDamage").gameObject.SetActive(true);
        GameObject.Find("UI/DashBoard/BottomBg").transform.Find("CurrentJob").gameObject.SetActive(false);
        yield return new WaitForSeconds(3);
        GameObject.Find("UI/DashBoard/BottomBg").transform.Find("CargoDamage").gameObject.SetActive(false);
        GameObject.Find("UI/DashBoard/BottomBg").transform.Find("CurrentJob").gameObject.SetActive(true);
    }
}
