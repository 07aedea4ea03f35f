/*
 * Finishes a delivery job. AutoPark pays the reward with its bonus and penalty, fills the job-done
 * panel, updates level and experience, saves, and reports leaderboards and achievements through
 * Social. It then starts TimeStop, which after a short delay mutes every audio source, plays the
 * pause menu's song on a fresh source, slows time and sets startAnimate. Update then animates the
 * experience ring and counter from the pre-job values held in the fields up to the new ones,
 * stepping through each gained level. Continue removes the trailer, unmutes audio and hides the
 * panel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

public class JobFunctions : MonoBehaviour {

	/// <summary>
	/// Cached by AutoPark and read by Update, so AutoPark must run before startAnimate is set.
	/// </summary>
	Image ring;
	Text xpText;
	/// <summary>
	/// Final experience and level threshold after the job; once no levels remain to animate, the
	/// ring eases toward xp / xp2lvl.
	/// </summary>
	float xp;
	float xp2lvl;
	/// <summary>
	/// Real time between frames, measured by hand because TimeStop drops Time.timeScale to 0.02,
	/// which would make scaled deltas nearly stall the animation.
	/// </summary>
	float lastRealTime;
	float time;
	[HideInInspector]
	public bool startAnimate;
	/// <summary>
	/// Levels still to play through in the ring animation; Update counts it down.
	/// </summary>
	int lvlRaised;
	int xpToLevelUp;
	/// <summary>
	/// Shown level and experience, starting at the pre-job values and advanced by Update.
	/// </summary>
	int lvlBefore;
	int xpBefore;

	bool isProfileImgSet;
	public void OnEnable () {
		ADManager.Instance.ShowYS ();
	}

	public void AutoPark (bool isAutoPark) {
		#region FINISH JOB
		ring = transform.Find ("Panel/Top/Logo/Ring").GetComponent<Image> ();
		// The cast keeps the division fractional; the ring starts at the pre-job ratio, e.g. 500
		// of 1000 gives 0.5, before any experience is added.
		ring.fillAmount = (float)Prefs.Xp / Prefs.XpToLevelUp;
		Camera.main.GetComponent<Init> ().FinishJob ();
		// Removes the parking marker spawned under the destination area named by Prefs.Job.To.
		Destroy (GameObject.Find ("Areas/DeliverAreas/" + Prefs.Job.To + "/ParkSpot(Clone)").gameObject);
		Prefs.IsTrailerContacted = false;
		Prefs.Job.JobID = 0;
		xpText = transform.Find ("Panel/Top/XP").GetComponent<Text> ();
		GameObject.Find ("UI").transform.Find ("Autopark").gameObject.SetActive (false);
		#endregion

		#region SET TEXTS
		GameObject jobDone = GameObject.Find ("UI").transform.Find ("JobDone").gameObject;
		float jobReward = Prefs.Job.Reward;
		float park = 100;
		float damage = 0;
		// Experience is a sixth of the reward, e.g. 6000 gives 1000.
		float xpReward = jobReward / 6;
		float xpAutopark;
		float xpDamage = 0;
		// Parking by hand earns 100 money and 100 experience; autopark earns neither and the panel
		// shows a dash.
		if (isAutoPark) {
			xpAutopark = 0;
			park = 0;
		} else {
			xpAutopark = 100;
		}
		// A TrailerDamage of 1 means no penalty; below it the fine is the lost fraction of a fifth
		// of the reward, with values under zero clamped to zero. Example: reward 6000 and
		// TrailerDamage 0.8 give damage -240 and xpDamage -80, so the total is 6000 + 100 - 240 =
		// 5860.
		if (Prefs.TrailerDamage < 1) {
			float f = Prefs.TrailerDamage;
			if (f <= 0) {
				f = 0;
			}
			damage -= (1 - f) * (jobReward / 5);
			xpDamage = damage / 3;
		}
		jobDone.transform.Find ("Panel/Content/Reward").GetComponent<Text> ().text = TsTools.MoneyStr (jobReward);
		jobDone.transform.Find ("Panel/Content/Park").GetComponent<Text> ().text = (park != 0 ? TsTools.MoneyStr (park) : "-");
		jobDone.transform.Find ("Panel/Content/Damage").GetComponent<Text> ().text = TsTools.MoneyStr (damage);
		jobDone.transform.Find ("Panel/Content/Total").GetComponent<Text> ().text = TsTools.MoneyStr (jobReward + park + damage);

		jobDone.transform.Find ("Panel/Content/RewardXP").GetComponent<Text> ().text = TsTools.NumberStr (xpReward) + " 经验";
		jobDone.transform.Find ("Panel/Content/ParkXP").GetComponent<Text> ().text = (xpAutopark != 0 ? TsTools.NumberStr (xpAutopark) + " 经验" : "-");
		jobDone.transform.Find ("Panel/Content/DamageXP").GetComponent<Text> ().text = TsTools.NumberStr (xpDamage) + " 经验";
		jobDone.transform.Find ("Panel/Content/TotalXP").GetComponent<Text> ().text = TsTools.NumberStr (xpReward + xpAutopark + xpDamage) + " 经验";

		// Integer Random.Range excludes its maximum, so the shown distance is Prefs.Job.Km offset
		// by -10 to +9.
		int dist = Prefs.Job.Km + Random.Range (-10, 10);
		jobDone.transform.Find ("Panel/Top/Dist/Text").GetComponent<Text> ().text = dist + " 千米";

		// Elapsed sky-cycle time in ticks since the job started, split by TimeSpan into days,
		// hours and minutes.
		long finishTime = FindObjectOfType<TOD_Sky> ().Cycle.Ticks - Prefs.Job.Time;
		System.TimeSpan t = new System.TimeSpan (finishTime);
		jobDone.transform.Find ("Panel/Top/Time/Text").GetComponent<Text> ().text = t.Days + "d " + t.Hours + "h " + t.Minutes + "m";

		GameObject.Find ("UI/DashBoard/BottomBg/CurrentJob").GetComponent<Text> ().text = string.Empty;
		#endregion

		#region MONEY XP
		Prefs.Money += jobReward + park + damage;

		// Captured before Prefs changes so the panel and the animation start from the old state.
		lvlBefore = Prefs.Level;
		xpBefore = Prefs.Xp;

		xpToLevelUp = Prefs.XpToLevelUp;

		jobDone.transform.Find ("Panel/Top/Lvl").GetComponent<Text> ().text = "Lvl " + lvlBefore ;

		xpText.text = xpBefore + " / " + xpToLevelUp;

		int xpTotal = (int)(xpReward + xpAutopark + xpDamage);
		// Integer division counts the levels gained. Example: xpBefore 500, xpTotal 1020 and
		// threshold 1000 give lvlRaised 1 and a leftover of 520; the remainder uses the pre-job
		// threshold.
		if ((xpBefore + xpTotal) / xpToLevelUp >= 1) {
			lvlRaised = (Mathf.FloorToInt ((xpBefore + xpTotal) / xpToLevelUp));
			Prefs.Level = lvlBefore + lvlRaised;
			Prefs.Xp = (xpBefore + xpTotal) % xpToLevelUp;
		} else {
			Prefs.Xp += xpTotal;
		}

		xp = Prefs.Xp;
		xp2lvl = Prefs.XpToLevelUp;
		#endregion

		#region Ach
		Prefs.CompetedJobs++;
		Prefs.DistanceDriven += dist;
		Prefs.MoneyEarnt += jobReward + park + damage;
		// Reset to undamaged for the next job, after the penalty above has read it.
		Prefs.TrailerDamage = 1;

		jobDone.SetActive (true);

		FindObjectOfType<RCC_CarControllerV3> ().transform.Find ("Static").gameObject.SetActive (true);
		Camera.main.GetComponent<Init> ().SaveGame ();

		if (Prefs.CurrentCity != string.Empty) {
			GameObject.Find ("Map").transform.Find ("Cities/" + Prefs.CurrentCity + "/" + Prefs.CurrentCity + "Repair/Jobs").gameObject.SetActive (true);
		}

		// Started before the social calls so their failure cannot stop the slow-down and
		// animation; the catch swallows any exception, which also skips UnloadUnusedAssets.
		StartCoroutine (TimeStop ());


		// Achievements & Leaderboards
		try {
			SocialTs ();
			Resources.UnloadUnusedAssets ();
		} catch {

		}
		#endregion
	}

	void SocialTs () {
		if (Social.localUser.authenticated) {
			// Leaderboards
			Social.ReportScore (Prefs.CompetedJobs, "LEADERBOARD_ID_COMPLETED_JOBS", (bool success) => {
			});
			Social.ReportScore (Prefs.DistanceDriven, "LEADERBOARD_ID_DISTANCE_DRIVEN", (bool success) => {
			});
			// Android reports the ACHIEVEMENT_ID_ names and other platforms the short ids.
			bool android = Application.platform == RuntimePlatform.Android;
			// Achievements
			if (Prefs.CompetedJobs >= 1 && PlayerPrefs.GetInt ("ondsad3k3kk3xylcn", 0) == 0) {
				Social.ReportProgress (!android ? "ontheroad" : "ACHIEVEMENT_ID_ON_THE_ROAD", 100, (bool success) => {
					if (success)
						PlayerPrefs.SetInt ("ondsad3k3kk3xylcn", 1);
				});
			}
			if (Prefs.CompetedJobs >= 20 && PlayerPrefs.GetInt ("ask3xx45abdkl", 0) == 0) {
				Social.ReportProgress (!android ? "enthusiastic" : "ACHIEVEMENT_ID_ENTHUSIASTIC", 100, (bool success) => {
					if (success)
						PlayerPrefs.SetInt ("ask3xx45abdkl", 1);
				});
			}

			if (Prefs.CompetedJobs >= 50 && PlayerPrefs.GetInt ("asds323fftgyaner", 0) == 0) {
				Social.ReportProgress (!android ? "workaholic" : "ACHIEVEMENT_ID_WORKAHOLIC", 100, (bool success) => {
					if (success)
						PlayerPrefs.SetInt ("asds323fftgyaner", 1);
				});
			}
			if (Prefs.DistanceDriven >= 1000 && PlayerPrefs.GetInt ("r2rkzasd23kbardak", 0) == 0) {
				Social.ReportProgress (!android ? "newbiedriver" : "ACHIEVEMENT_ID_NEWBIE_DRIVER", 100, (bool success) => {
					if (success)
						PlayerPrefs.SetInt ("r2rkzasd23kbardak", 1);
				});
			}
			if (Prefs.DistanceDriven >= 5000 && PlayerPrefs.GetInt ("asd223l23llosmn2saetr", 0) == 0) {
				Social.ReportProgress (!android ? "traveler2" : "ACHIEVEMENT_ID_TRAVELER", 100, (bool success) => {
					if (success)
						PlayerPrefs.SetInt ("asd223l23llosmn2saetr", 1);
				});
			}
			if (Prefs.DistanceDriven >= 10000 && PlayerPrefs.GetInt ("asd23asmtnssmmskx34", 0) == 0) {
				Social.ReportProgress (!android ? "kingoftheroads" : "ACHIEVEMENT_ID_KING_OF_THE_ROADS", 100, (bool success) => {
					if (success)
						PlayerPrefs.SetInt ("asd23asmtnssmmskx34", 1);
				});
			}
			if (Prefs.Level >= 3 && PlayerPrefs.GetInt ("23mmasdm23bergksadse", 0) == 0) {
				Social.ReportProgress (!android ? "beginner" : "ACHIEVEMENT_ID_BEGINNER", 100, (bool success) => {
					if (success)
						PlayerPrefs.SetInt ("23mmasdm23bergksadse", 1);
				});
			}
			if (Prefs.Level >= 7 && PlayerPrefs.GetInt ("eldifsadm3m4mdsfm", 0) == 0) {
				Social.ReportProgress (!android ? "trucker2" : "ACHIEVEMENT_ID_TRUCKER", 100, (bool success) => {
					if (success)
						PlayerPrefs.SetInt ("eldifsadm3m4mdsfm", 1);
				});
			}
			if (Prefs.Level >= 12 && PlayerPrefs.GetInt ("oyna52ma34bilader", 0) == 0) {
				Social.ReportProgress (!android ? "expert" : "ACHIEVEMENT_ID_EXPERT", 100, (bool success) => {
					if (success)
						PlayerPrefs.SetInt ("oyna52ma34bilader", 1);
				});
			}
			if (Prefs.MoneyEarnt >= 200000 && PlayerPrefs.GetInt ("isi423cnebak", 0) == 0) {
				Social.ReportProgress (!android ? "businessman" : "ACHIEVEMENT_ID_BUSINESSMAN", 100, (bool success) => {
					if (success)
						PlayerPrefs.SetInt ("isi423cnebak", 1);
				});
			}
			if (Prefs.MoneyEarnt >= 500000 && PlayerPrefs.GetInt ("hadihadi233", 0) == 0) {
				Social.ReportProgress (!android ? "wealthy" : "ACHIEVEMENT_ID_WEALTHY", 100, (bool success) => {
					if (success)
						PlayerPrefs.SetInt ("hadihadi233", 1);
				});
			}

			// The profile picture is applied once, on Android only, when the user image is
			// available.
			if (Application.platform == RuntimePlatform.Android && !isProfileImgSet && Social.localUser.image != null)
			{
				transform.Find ("Panel/Top/Logo/Mask/Logo").GetComponent<RawImage> ().texture = Social.localUser.image;
				isProfileImgSet = true;
			}
		}
	}

	void Update () {
		time = Time.realtimeSinceStartup - lastRealTime;
		lastRealTime = Time.realtimeSinceStartup;

		if (startAnimate) {
			if (lvlRaised != 0) {
				// Eases the ring toward full; the counter snaps to the threshold at 0.93 fill so
				// it reads full before the ring wraps.
				ring.fillAmount = Mathf.Lerp (ring.fillAmount, 1, time * 3);
				if (ring.fillAmount >= 0.93f) {
					xpBefore = xpToLevelUp;
				} else {
					xpBefore = (int)Mathf.Lerp (xpBefore, xpToLevelUp, time * 4);
				}
				xpText.text = xpBefore + " / " + xpToLevelUp;
				// Each completed ring raises the shown level by one and restarts the fill and the
				// count until lvlRaised is used up.
				if (ring.fillAmount >= 0.99f) {
					lvlBefore++;
					// The threshold for the newly shown level comes from TsTools.
					xpToLevelUp = TsTools.XpToLevelUp (lvlBefore);
					transform.Find ("Panel/Top/Lvl").GetComponent<Text> ().text = "Lvl " + lvlBefore;
					ring.fillAmount = 0;
					xpBefore = 0;
					lvlRaised--;
				}
			} else {
				// With no levels left, ring and counter ease toward the final values; within 0.01
				// of the ratio the exact text is written and the animation stops.
				ring.fillAmount = Mathf.Lerp (ring.fillAmount, xp / xp2lvl, time);
				xpBefore = (int)Mathf.Lerp (xpBefore, xp, time / 1.5f);
				xpText.text = xpBefore + " / " + xp2lvl;
				if (ring.fillAmount >= (xp / xp2lvl) - 0.01f) {
					xpText.text = xp + " / " + xp2lvl;
					startAnimate = false;
				}
			}
		}
	}

	public IEnumerator TimeStop () {
		// Waits in scaled time, before timeScale is lowered.
		yield return new WaitForSeconds (0.35f);
		var audios = FindObjectsOfType<AudioSource> ();
		foreach (AudioSource audio in audios) {
			audio.mute = true;
		}
		if (gameObject.GetComponent<AudioSource> ())
			Destroy (gameObject.GetComponent<AudioSource> ());
		// Added after the muting loop, so this music source is the only one left unmuted; any
		// earlier source on this object is destroyed first.
		AudioSource music = gameObject.AddComponent<AudioSource> ();
		music.clip = GameObject.Find ("UI/Pause").GetComponent<MenuEnable> ().song;
		music.volume = 0.5f;
		music.loop = true;
		music.Play ();
		// Slow motion at 2% speed; fixedDeltaTime shrinks by the same factor, so 0.0004 game
		// seconds still equals 0.02 real seconds per physics step.
		Time.timeScale = 0.02f;
		Time.fixedDeltaTime = 0.0004f;
		startAnimate = true;
	}

	public void ShowParkUi (string item) {
		GameObject ui = GameObject.Find ("UI").transform.Find ("Autopark").gameObject;
		ui.SetActive (true);
		// Exactly one of Wrong, Button and Slider is shown: "slider" and "wrong" pick their own,
		// and any other value shows the button.
		if (item == "slider") {
			ui.transform.Find ("Bg/Wrong").gameObject.SetActive (false);
			ui.transform.Find ("Bg/Button").gameObject.SetActive (false);
			ui.transform.Find ("Bg/Slider").gameObject.SetActive (true);
		} else if (item == "wrong") {
			ui.transform.Find ("Bg/Wrong").gameObject.SetActive (true);
			ui.transform.Find ("Bg/Button").gameObject.SetActive (false);
			ui.transform.Find ("Bg/Slider").gameObject.SetActive (false);
		} else {
			ui.transform.Find ("Bg/Wrong").gameObject.SetActive (false);
			ui.transform.Find ("Bg/Button").gameObject.SetActive (true);
			ui.transform.Find ("Bg/Slider").gameObject.SetActive (false);
		}
	}

	public void Continue () {
		// Destroys the object tagged Trailer, then refreshes the camera orbit and dashboard
		// labels.
		Destroy (GameObject.FindWithTag ("Trailer"));
		Camera.main.GetComponent<VehicleCameraController> ().mouseOrbit.SetTrailer ();
		GameObject.Find ("UI/DashBoard").GetComponent<RCC_DashboardInputs> ().SetLabels ();
		Resources.UnloadUnusedAssets ();
		// The sources TimeStop muted play again.
		foreach (AudioSource audio in FindObjectsOfType<AudioSource> ()) {
			audio.mute = false;
		}

		// Deactivating this object also stops the music source TimeStop added to it.
		gameObject.SetActive (false);
	}
}
