/*
 * Builds and drives a job board for a truck game: it lists randomly priced deliveries from the
 * current city, lets the player pick and accept one, and shows progress on a navigation map.
 * SetList is the entry point; it clears old rows, loads the trailer list from the garage, and
 * calls RefreshList, which pairs each city destination with a trailer and creates one clickable
 * row per job. Clicking a row calls ShowJob, and its GetJob button runs GetJob, which either asks
 * for confirmation, explains why the job is locked, or writes the job into Prefs.Job and starts
 * it. SetCurrentJobMenu and Update then place a marker on the route spline from the stored job and
 * its progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FluffyUnderware.Curvy;
using FluffyUnderware.Curvy.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class JobList : MonoBehaviour
{
	/// <summary>
	/// Jobs from the latest RefreshList; cleared and rebuilt on each refresh, and searched by
	/// GetJobByID.
	/// </summary>
	private List<JobList.Job> jobs = new List<JobList.Job>();
	/// <summary>
	/// Trailer definitions copied from the garage TruckList in SetList; RefreshList picks the
	/// trailer for each job from these.
	/// </summary>
	private TruckList.Truck[] trailers = new TruckList.Truck[0];
	/// <summary>
	/// Seconds left on the refresh block shown in the header; SetBlock counts it down and puts it
	/// back to 3 when it reaches zero.
	/// </summary>
	private int blockCountdown = 3;
	/// <summary>
	/// Cleared on the first SetList call; after that, SetList skips rebuilding unless the current
	/// city has changed.
	/// </summary>
	private bool canRefresh = true;
	/// <summary>
	/// City the list was last built for, or empty when SetList found no current city.
	/// </summary>
	private string city = string.Empty;
	[HideInInspector]
	public int refreshedTime;
	/// <summary>
	/// Job the player last tried to take, so GetJobFromAd can take it after an ad without the ID
	/// being passed again.
	/// </summary>
	private int lastJobID;
	/// <summary>
	/// Waits using realtimeSinceStartup, so the delay still runs when Time.timeScale is 0.
	/// </summary>
	public static IEnumerator WaitForRealTime(float delay)
	{
		float pauseEndTime = Time.realtimeSinceStartup + delay;
		while (Time.realtimeSinceStartup < pauseEndTime)
		{
			yield return 0;
		}
	}
	/// <summary>
	/// Counts the header block down once per real-time second by starting a new copy of itself
	/// until the count hits zero; from 3 that takes three steps, showing 2, 1, then 0, after which
	/// the block hides and the label and counter return to 3.
	/// </summary>
	private IEnumerator SetBlock()
	{
		yield return base.StartCoroutine(JobList.WaitForRealTime(1f));
		this.blockCountdown--;
		this.transform.Find("Jobs/Header/Block/Text").GetComponent<Text>().text = this.blockCountdown.ToString();
		if (this.blockCountdown == 0)
		{
			this.transform.Find("Jobs/Header/Block").gameObject.SetActive(false);
			this.transform.Find("Jobs/Header/Block/Text").GetComponent<Text>().text = "3";
			this.blockCountdown = 3;
		}
		else
		{
			base.StartCoroutine(this.SetBlock());
		}
	}
	/// <summary>
	/// Maps the known city keys to the labels shown in the UI; any other key gives an empty string,
	/// so a row for an unknown city shows only the prefix.
	/// </summary>
	public string DisplayName(string str)
	{
		switch (str)
		{
		case "Berlin":
			return "柏林";
		case "Bremen":
			return "不来梅";
		case "Frankfurt":
			return "法兰克福";
		case "Leipzig":
			return "莱比锡市";
		case "Milan":
			return "米兰";
		case "Munich":
			return "慕尼黑";
		case "Prague":
			return "布拉格";
		case "Vienna":
			return "维也纳";
		case "Venice":
			return "威尼斯";
		default:
			return string.Empty;
		}
	}
	/// <summary>
	/// Does nothing when no city is set; SetList calls this only after clearing the old rows, so
	/// the rows made here don't pile up on older ones.
	/// </summary>
	public void RefreshList()
	{
		if (Prefs.CurrentCity == string.Empty)
		{
			return;
		}
		int count = 1;
		int posY = -175;
		int level = Prefs.Level;
		this.jobs.Clear();
		string currentCity = Prefs.CurrentCity;
		// Destinations and distances come from the SetCity component on the scene object named
		// after the current city.
		SetCity.Job[] jobs = GameObject.Find("Areas/Cities/" + Prefs.CurrentCity).GetComponent<SetCity>().jobs;
		List<int> truckIndexes = new List<int>();
		int availableCount = 0;
		// Counts the trailers the player's level unlocks; the random picks below only use indexes
		// below this count.
		foreach (TruckList.Truck truck in this.trailers)
		{
			if (level >= truck.Level)
			{
				availableCount++;
			}
		}
		// Draws one more index than there are jobs; the first draw is never read, because the job
		// loop below starts reading at index 1.
		for (int j = 0; j <= jobs.Length; j++)
		{
			// Unity's integer Range excludes the upper bound, so indexes run from 0 to
			// availableCount - 1; when availableCount is 0 the result is 0.
			int index = UnityEngine.Random.Range(0, availableCount);
			int tries = 0;
			// Tries up to ten more times to avoid repeating a trailer; once that limit is passed,
			// the repeated index is kept.
			while (truckIndexes.Contains(index))
			{
				index = UnityEngine.Random.Range(0, availableCount);
				tries++;
				if (tries > 10)
				{
					break;
				}
			}
			truckIndexes.Add(index);
		}
		// Fisher-Yates shuffle: each pass swaps the last unshuffled slot with a random slot at or
		// below it, so the destination order changes on each refresh.
		int remaining = jobs.Length;
		System.Random random = new System.Random();
		while (remaining > 1)
		{
			remaining--;
			int swapIndex = random.Next(remaining + 1);
			SetCity.Job job = jobs[swapIndex];
			jobs[swapIndex] = jobs[remaining];
			jobs[remaining] = job;
		}
		// Job IDs start at 1 and are also used to index truckIndexes, which is why that list holds
		// one extra leading entry.
		int jobID = 1;
		foreach (SetCity.Job cityJob in jobs)
		{
			TruckList.Truck trailer = this.trailers[truckIndexes[jobID]];
			// Pay is distance times a random rate from 8 to 12.1, then raised by trailer level /
			// 50; for example 100 km at rate 10 with a level-10 trailer gives 1000 + 200 = 1200.
			float reward = cityJob.Km * UnityEngine.Random.Range(8f, 12.1f);
			reward += reward * (trailer.Level / 50f);
			Debug.Log(cityJob.City.ToString());
			this.jobs.Add(new JobList.Job
			{
				To = cityJob.City.ToString(),
				From = currentCity,
				JobID = jobID,
				Km = cityJob.Km,
				RequiredLevel = trailer.Level,
				Reward = reward,
				Name = trailer.Name,
				TrailerSprite = trailer.Image
			});
			jobID++;
		}
		foreach (JobList.Job job in this.jobs)
		{
			// A foreach variable is new on each pass, so each row's click delegate captures its
			// own job.
			GameObject row = UnityEngine.Object.Instantiate<GameObject>(this.sampleJob, base.transform.Find("Jobs/ScrollView/Viewport/Content"));
			row.SetActive(true);
			row.name = "Job" + job.JobID;
			// Rows start 175 units down and each one is placed 168 units below the previous one.
			row.GetComponent<RectTransform>().anchoredPosition = new Vector2(25f, posY);
			row.transform.Find("Header/Text").GetComponent<Text>().text = "到 " + this.DisplayName(job.To);
			row.transform.Find("Reward/Value").GetComponent<Text>().text = TsTools.MoneyStr(job.Reward);
			row.transform.Find("Distance/Value").GetComponent<Text>().text = job.Km + " 千米";
			row.transform.Find("Load/Value").GetComponent<Text>().text = job.Load;
			// Shows reward per kilometre; for example 1200 over 100 km is shown as 12 per km.
			row.transform.Find("Rating").GetComponent<Text>().text = TsTools.MoneyStr(job.Reward / job.Km, true) + " / 千米";
			if (level >= job.RequiredLevel)
			{
				row.transform.Find("Lvl").gameObject.SetActive(false);
			}
			else
			{
				row.transform.Find("Lvl/Text").GetComponent<Text>().text = "Lvl " + job.RequiredLevel;
			}
			// The OK marker appears only when the level requirement is met and that trailer has
			// been bought; otherwise the row keeps whatever the prefab shows.
			if (level >= job.RequiredLevel && Prefs.GetTruckBought(job.Name))
			{
				row.transform.Find("IsOk/Ok").gameObject.SetActive(true);
				row.transform.Find("IsOk/NotOk").gameObject.SetActive(false);
			}
			row.transform.Find("Trailer").GetComponent<Image>().sprite = job.TrailerSprite;
			// Clears old listeners before adding one, so each click opens this row's job only
			// once.
			row.GetComponent<Button>().onClick.RemoveAllListeners();
			row.GetComponent<Button>().onClick.AddListener(delegate()
			{
				this.ShowJob(job.JobID, false);
			});
			count++;
			posY += -168;
		}
		// Content height is 170 units per row so the scroll view covers every row; for example 5
		// jobs make count 6 and a height of 850.
		base.transform.Find("Jobs/ScrollView/Viewport/Content").GetComponent<RectTransform>().sizeDelta = new Vector2(1f, (count - 1) * 170);
		// Drops any selection, highlight or bound accept action left from the previous list.
		this.CancelSelection();
		if (this.refreshedTime != 0)
		{
			base.StartCoroutine(this.SetBlock());
			base.transform.Find("Jobs/Header/Block").gameObject.SetActive(true);
		}
		this.refreshedTime++;
	}
	/// <summary>
	/// Shows the job list panel and rebuilds it on the first call or after the player has moved to
	/// another city; otherwise the existing rows are kept.
	/// </summary>
	public void SetList()
	{
		base.transform.Find("Jobs").gameObject.SetActive(true);
		base.transform.Find("Jobs/ScrollView/Viewport/Content").GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
		base.transform.Find("Company").gameObject.SetActive(false);
		base.transform.Find("Panel").gameObject.SetActive(false);
		if (!this.canRefresh && this.city == Prefs.CurrentCity)
		{
			return;
		}
		this.canRefresh = false;
		// Destroy is deferred until the end of the frame, so the old rows stay in place while
		// RefreshList adds the new ones.
		foreach (Transform row in base.transform.Find("Jobs/ScrollView/Viewport/Content"))
		{
			UnityEngine.Object.Destroy(row.gameObject);
		}
		this.trailers = base.transform.parent.Find("Garage/Garage").GetComponent<TruckList>().Trailers;
		if (Prefs.CurrentCity != string.Empty)
		{
			base.transform.Find("Jobs").transform.Find("GoToCity").gameObject.SetActive(false);
			this.city = Prefs.CurrentCity;
			this.RefreshList();
		}
		else
		{
			this.city = string.Empty;
			base.transform.Find("Jobs").transform.Find("GoToCity").gameObject.SetActive(true);
		}
	}
	/// <summary>
	/// Highlights the chosen row, shows only route objects whose names contain both the origin and
	/// the destination, marks the destination pin, and binds the accept button to this job.
	/// </summary>
	private void ShowJob(int JobID, bool sure)
	{
		JobList.Job jobByID = this.GetJobByID(JobID);
		string to = jobByID.To;
		string from = jobByID.From;
		foreach (Transform row in base.transform.Find("Jobs/ScrollView/Viewport/Content").transform)
		{
			row.GetComponent<Image>().enabled = false;
		}
		// Finds the row by the "Job" + ID name that RefreshList gave it.
		base.transform.Find("Jobs/ScrollView/Viewport/Content/Job" + JobID).GetComponent<Image>().enabled = true;
		foreach (Transform route in GameObject.Find("Assets/MenuNavigation/Navs").transform)
		{
			if (route.name.Contains(to) && route.name.Contains(from))
			{
				route.gameObject.SetActive(true);
			}
			else
			{
				route.gameObject.SetActive(false);
			}
		}
		foreach (Transform pin in GameObject.Find("Assets/MenuNavigation/Canvas/Pins").transform)
		{
			pin.Find("To").gameObject.SetActive(false);
			pin.Find("Image").gameObject.SetActive(true);
		}
		Debug.Log(to);
		GameObject.Find("Assets/MenuNavigation/Canvas/Pins/" + to + "/To").gameObject.SetActive(true);
		GameObject.Find("Assets/MenuNavigation/Canvas/Pins/" + to + "/Image").gameObject.SetActive(false);
		base.transform.Find("Jobs/GetJob/Button").GetComponent<Button>().interactable = true;
		base.transform.Find("Jobs/GetJob/Button").GetComponent<Button>().onClick.RemoveAllListeners();
		// The accept button calls GetJob with sure false, so it opens the confirmation step first.
		base.transform.Find("Jobs/GetJob/Button").GetComponent<Button>().onClick.AddListener(delegate()
		{
			this.GetJob(jobByID.JobID, false, false);
		});
	}
	/// <summary>
	/// Puts the list and map back to a no-selection state: the accept button is disabled with no
	/// listeners, all routes are hidden, all pins show their default image and every row highlight
	/// is off.
	/// </summary>
	public void CancelSelection()
	{
		base.transform.Find("Jobs/GetJob/Button").GetComponent<Button>().interactable = false;
		base.transform.Find("Jobs/GetJob/Button").GetComponent<Button>().onClick.RemoveAllListeners();
		foreach (Transform route in GameObject.Find("Assets/MenuNavigation/Navs").transform)
		{
			route.gameObject.SetActive(false);
		}
		foreach (Transform pin in GameObject.Find("Assets/MenuNavigation/Canvas/Pins").transform)
		{
			pin.Find("To").gameObject.SetActive(false);
			pin.Find("Image").gameObject.SetActive(true);
		}
		foreach (Transform row in base.transform.Find("Jobs/ScrollView/Viewport/Content"))
		{
			row.GetComponent<Image>().enabled = false;
		}
	}
	/// <summary>
	/// Has three outcomes: a confirmation prompt when sure is false, starting the job when sure is
	/// true, or a message explaining why the job is locked; isRewarded skips both the level and
	/// trailer checks.
	/// </summary>
	private void GetJob(int JobID, bool sure, bool isRewarded)
	{
		// GetJobByID returns null for an unknown ID, and the lines below read from the result
		// without checking it.
		JobList.Job jobByID = this.GetJobByID(JobID);
		this.lastJobID = JobID;
		bool hasLevel = Prefs.Level >= jobByID.RequiredLevel;
		bool truckBought = Prefs.GetTruckBought(jobByID.Name);
		if (hasLevel && truckBought || isRewarded)
		{
			if (!sure)
			{
				base.transform.Find("Jobs/Warn").gameObject.SetActive(true);
				base.transform.Find("Jobs/Warn/Sure").gameObject.SetActive(true);
				base.transform.Find("Jobs/Warn/NotOk").gameObject.SetActive(false);
				base.transform.Find("Jobs/Warn/Sure/Yes").GetComponent<Button>().onClick.RemoveAllListeners();
				// The Yes button calls back into this method with sure true, which takes the
				// branch that starts the job.
				base.transform.Find("Jobs/Warn/Sure/Yes").GetComponent<Button>().onClick.AddListener(delegate()
				{
					this.GetJob(jobByID.JobID, true, false);
				});
				return;
			}
			// A non-zero Prefs.Job.JobID means a job is active; SetCurrentJobMenu and CancelJob
			// both test or reset it.
			Prefs.Job.JobID = JobID;
			base.transform.Find("Jobs/Warn").gameObject.SetActive(false);
			base.transform.Find("Jobs").gameObject.SetActive(false);
			base.transform.Find("Panel").gameObject.SetActive(true);
			Prefs.Job.Name = jobByID.Name;
			Prefs.Job.From = jobByID.From;
			Prefs.Job.To = jobByID.To;
			Prefs.Job.Km = jobByID.Km;
			Prefs.Job.Reward = jobByID.Reward;
			// Stores the start time from the sky cycle's tick count alongside the job.
			Prefs.Job.Time = UnityEngine.Object.FindObjectOfType<TOD_Sky>().Cycle.Ticks;
			Prefs.IsTrailerContacted = false;
			// The Prefs.Job fields are all written before these calls, so the trailer spawn,
			// navigation and job panel can read the new job.
			Camera.main.GetComponent<Init>().SpawnTrailer();
			Camera.main.GetComponent<Init>().SetNavigation(true, false);
			this.SetCurrentJobMenu();
			GameObject.Find("Map").transform.Find("Cities/" + Prefs.CurrentCity + "/" + Prefs.CurrentCity + "Repair/Jobs").gameObject.SetActive(false);
		}
		else
		{
			// Picks one message for each case: level and trailer both missing, level missing, or
			// trailer missing; every message also offers the ad.
			if (!hasLevel && !truckBought)
			{
				base.transform.Find("Jobs/Warn/NotOk/Text").GetComponent<Text>().text = "你需要等级 " + jobByID.RequiredLevel + " 和一辆适合这项工作的拖车\r\n\r\n <color=green>你可以免费观看一次解锁拖车的广告</color>";
			}
			else if (!hasLevel)
			{
				base.transform.Find("Jobs/Warn/NotOk/Text").GetComponent<Text>().text = "你需要等级 " + jobByID.RequiredLevel + " 为了得到这份工作 \r\n\r\n <color=green>你可以免费观看一次解锁拖车的广告</color>";
			}
			else if (!truckBought)
			{
				base.transform.Find("Jobs/Warn/NotOk/Text").GetComponent<Text>().text = "你没有适合这份工作的拖车，你可以从车库里买这辆拖车 \r\n\r\n <color=green>你可以免费观看一次解锁拖车的广告</color>";
			}
			base.transform.Find("Jobs/Warn/NotOk/Ad/Text").GetComponent<Text>().text = "看广告";
			base.transform.Find("Jobs/Warn/NotOk/Ad").GetComponent<Button>().interactable = true;
			base.transform.Find("Jobs/Warn").gameObject.SetActive(true);
			base.transform.Find("Jobs/Warn/NotOk").gameObject.SetActive(true);
			base.transform.Find("Jobs/Warn/Sure").gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Abandons the active job: clears its ID, removes the trailer and delivery spot, and charges a
	/// fifth of the reward; for example a 1200 reward costs 240.
	/// </summary>
	public void CancelJob()
	{
		UnityEngine.Object.FindObjectOfType<RCC_CarControllerV3>().transform.Find("Static").gameObject.SetActive(true);
		Prefs.Job.JobID = 0;
		UnityEngine.Object.Destroy(GameObject.FindWithTag("Trailer"));
		Prefs.Money -= Prefs.Job.Reward / 5f;
		base.transform.Find("Panel/Profile/Panel/Balance").GetComponent<Text>().text = TsTools.MoneyStr(Prefs.Money);
		Prefs.IsTrailerContacted = false;
		GameObject.Find("UI/DashBoard").GetComponent<RCC_DashboardInputs>().SetLabels();
		if (GameObject.Find("Truck/Arrow"))
		{
			GameObject.Find("Truck/Arrow").gameObject.SetActive(false);
		}
		Camera.main.GetComponent<VehicleCameraController>().mouseOrbit.SetTrailer();
		// Runs after JobID is reset to 0, so the panel shows its no-job state.
		this.SetCurrentJobMenu();
		UnityEngine.Object.Destroy(GameObject.Find("Areas/DeliverAreas/" + Prefs.Job.To + "/ParkSpot(Clone)"));
		// Trailer damage goes back to 1, which the job panel shows as 0% cargo damage (100 -
		// floor(1 * 100)).
		Prefs.TrailerDamage = 1f;
		Camera.main.GetComponent<Init>().FinishJob();
		if (Prefs.CurrentCity != string.Empty)
		{
			GameObject.Find("Map").transform.Find("Cities/" + Prefs.CurrentCity + "/" + Prefs.CurrentCity + "Repair/Jobs").gameObject.SetActive(true);
		}
		Resources.UnloadUnusedAssets();
	}
	public void WatchAd()
	{
		ADManager.Instance.ShowVideo("GetJobFromAd", "Navigation", "ADGetJob");
	}
	public void ADGetJob()
	{
		this.GetJobFromAd(true);
	}
	/// <summary>
	/// With true, takes the job remembered in lastJobID as a rewarded job, skipping the checks;
	/// with false, replaces the warning with the ad panel.
	/// </summary>
	public void GetJobFromAd(bool getJobNow)
	{
		if (getJobNow)
		{
			base.transform.Find("Jobs/JobFromAd").gameObject.SetActive(false);
			this.GetJob(this.lastJobID, true, true);
			return;
		}
		base.transform.Find("Jobs/Warn").gameObject.SetActive(false);
		base.transform.Find("Jobs/JobFromAd").gameObject.SetActive(true);
	}
	/// <summary>
	/// Caches the spline controller and map marker that SetCurrentJobMenu and Update move along a
	/// route.
	/// </summary>
	private void Awake()
	{
		this.sc = GameObject.Find("Assets").transform.Find("MenuNavigation/Tractor").GetComponent<SplineController>();
		this.tractor = GameObject.Find("Assets").transform.Find("MenuNavigation/Tractor");
	}
	/// <summary>
	/// Redraws the job panel and map from Prefs.Job. With no job it resets the panel and centres
	/// the map on the current city; with a job it picks the route, sets travel direction and
	/// progress, and starts Update moving the marker.
	/// </summary>
	public void SetCurrentJobMenu()
	{
		if (this.tractor == null)
		{
			this.tractor = GameObject.Find("Assets").transform.Find("MenuNavigation/Tractor");
		}
		this.tractor.gameObject.SetActive(false);
		// Saves the hidden marker's position; Update shows the marker again once its position
		// differs from this one.
		this.tracPos = this.tractor.transform.position;
		this.orbitNav = base.transform.Find("Nav/RawImage").GetComponent<OrbitMap>();
		this.orbitNav.distance = 70f;
		this.orbitNav.m_orbitX = 1039f;
		this.orbitNav.m_orbitY = -1065f;
		foreach (Transform pin in GameObject.Find("Assets/MenuNavigation/Canvas/Pins").transform)
		{
			pin.Find("To").gameObject.SetActive(false);
			pin.Find("Image").gameObject.SetActive(true);
			pin.Find("Image").GetComponent<Image>().color = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
		}
		if (Prefs.CurrentCity != string.Empty)
		{
			GameObject.Find("Assets/MenuNavigation/Canvas/Pins/" + Prefs.CurrentCity + "/Image").GetComponent<Image>().color = new Color32(83, byte.MaxValue, 0, byte.MaxValue);
		}
		if (Prefs.Job.JobID == 0)
		{
			base.transform.Find("Panel/NoJob").gameObject.SetActive(true);
			base.transform.Find("Panel/CurrentJob").gameObject.SetActive(false);
			base.transform.Find("Panel/CurrentJob/Perc").GetComponent<Slider>().value = 0f;
			base.transform.Find("Panel/CurrentJob/Perc/Fill Area/Fill/Km").gameObject.SetActive(false);
			GameObject.Find("Assets/MenuNavigation").transform.Find("Tractor").gameObject.SetActive(false);
			foreach (Transform route in GameObject.Find("Assets/MenuNavigation/Navs").transform)
			{
				route.gameObject.SetActive(false);
			}
			GameObject.Find("UI/DashBoard/BottomBg/CurrentJob").GetComponent<Text>().text = string.Empty;
			if (Prefs.CurrentCity != string.Empty)
			{
				// Map offsets are pin coordinates shifted by -17000 on x and -332 on z, the same
				// shifts used for the midpoint between two pins below.
				this.orbitNav.m_orbitX = GameObject.Find("Assets/MenuNavigation/Canvas/Pins/" + Prefs.CurrentCity).transform.position.x - 17000f;
				this.orbitNav.m_orbitY = GameObject.Find("Assets/MenuNavigation/Canvas/Pins/" + Prefs.CurrentCity).transform.position.z + -332f;
				this.orbitNav.distance = 50f;
				return;
			}
		}
		else
		{
			string to = Prefs.Job.To;
			string from = Prefs.Job.From;
			CurvySpline curvySpline = null;
			this.isDirectionCorrect = false;
			foreach (Transform route in GameObject.Find("Assets/MenuNavigation/Navs").transform)
			{
				if (route.name.Contains(to) && route.name.Contains(from))
				{
					route.gameObject.SetActive(true);
					curvySpline = route.GetComponent<CurvySpline>();
					// A route named starting with the origin runs from origin to destination;
					// otherwise the marker faces backward and its position is counted from the
					// other end.
					if (route.name.StartsWith(from))
					{
						this.isDirectionCorrect = true;
					}
				}
				else
				{
					route.gameObject.SetActive(false);
				}
			}
			GameObject.Find("Assets/MenuNavigation/Canvas/Pins/" + to + "/To").gameObject.SetActive(true);
			GameObject.Find("Assets/MenuNavigation/Canvas/Pins/" + to + "/Image").gameObject.SetActive(false);
			this.sc.Spline = curvySpline;
			Transform toPin = GameObject.Find("Assets/MenuNavigation/Canvas/Pins/" + to).transform;
			Transform fromPin = GameObject.Find("Assets/MenuNavigation/Canvas/Pins/" + from).transform;
			this.orbitNav.m_orbitX = (toPin.position.x + fromPin.position.x) / 2f - 17000f;
			this.orbitNav.m_orbitY = (toPin.position.z + fromPin.position.z) / 2f + -332f;
			this.orbitNav.distance = 50f;
			if (!this.isDirectionCorrect)
			{
				this.sc.OrientationAxis = OrientationAxisEnum.Backward;
			}
			else
			{
				this.sc.OrientationAxis = OrientationAxisEnum.Forward;
			}
			Init init = Camera.main.GetComponent<Init>();
			float km = Prefs.Job.Km;
			float navYuzde = init._navYuzde;
			// Remaining distance comes from the progress percentage; for example 200 km at 30%
			// gives floor(200 - 2 * 30) = 140.
			float remainingKm = Mathf.Floor(km - km / 100f * navYuzde);
			base.transform.Find("Panel/CurrentJob/Perc").GetComponent<Slider>().value = navYuzde;
			base.transform.Find("Panel/CurrentJob/Perc/Fill Area/Fill/Km").GetComponent<Text>().text = remainingKm + " 千米";
			// The distance label inside the fill bar is hidden below 15%.
			if (navYuzde < 15f)
			{
				base.transform.Find("Panel/CurrentJob/Perc/Fill Area/Fill/Km").gameObject.SetActive(false);
			}
			else
			{
				base.transform.Find("Panel/CurrentJob/Perc/Fill Area/Fill/Km").gameObject.SetActive(true);
			}
			// Turns progress into a 0–1 spline position: forward at 30% gives |0 - 0.3| = 0.3,
			// backward gives 1 - 0.3 = 0.7.
			this.pos = (this.isDirectionCorrect ? 0 : 1) - navYuzde / 100f;
			if (this.pos < 0f)
			{
				this.pos *= -1f;
			}
			this._update = true;
			base.transform.Find("Panel/NoJob").gameObject.SetActive(false);
			base.transform.Find("Panel/CurrentJob").gameObject.SetActive(true);
			// If several trailers share the job's name, the last match sets the image.
			foreach (TruckList.Truck truck in base.transform.parent.Find("Garage/Garage").GetComponent<TruckList>().Trailers)
			{
				if (truck.Name == Prefs.Job.Name)
				{
					base.transform.Find("Panel/CurrentJob/Trailer").GetComponent<Image>().sprite = truck.Image;
				}
			}
			base.transform.Find("Panel/CurrentJob/Path").GetComponent<Text>().text = this.DisplayName(Prefs.Job.From) + " 到 " + this.DisplayName(Prefs.Job.To);
			base.transform.Find("Panel/CurrentJob/Reward/Value").GetComponent<Text>().text = TsTools.MoneyStr(Prefs.Job.Reward);
			base.transform.Find("Panel/CurrentJob/Km/Value").GetComponent<Text>().text = Prefs.Job.Km + " 千米";
			base.transform.Find("Panel/CurrentJob/CargoDamage/Value").GetComponent<Text>().text = "% " + (100f - Mathf.Floor(Prefs.TrailerDamage * 100f));
			// Pay per km is cast to int, which drops the fraction: 1200 over 100 km shows $ 12.
			base.transform.Find("Panel/CurrentJob/KMP/Value").GetComponent<Text>().text = "$ " + (int)(Prefs.Job.Reward / Prefs.Job.Km);
			base.transform.Find("Panel/CurrentJob/Warn/Sure/Text").GetComponent<Text>().text = "你想取消工作吗 \r\n处以罚款 " + TsTools.MoneyStr(Prefs.Job.Reward / 5f) + "?";
			GameObject.Find("UI/DashBoard/BottomBg/CurrentJob").GetComponent<Text>().text = "到: " + this.DisplayName(Prefs.Job.To) + ", " + TsTools.MoneyStr(Prefs.Job.Reward);
		}
	}
	/// <summary>
	/// Each frame while _update is set, writes pos to the spline controller and moves it by 0.00001
	/// in the travel direction; once the marker has moved away from the saved position, it shows
	/// the marker and stops.
	/// </summary>
	private void Update()
	{
		if (this._update)
		{
			this.sc.InitialPosition = this.pos;
			if (this.isDirectionCorrect)
			{
				this.pos += 1E-05f;
			}
			else
			{
				this.pos -= 1E-05f;
			}
			this.newTracPos = this.tractor.transform.position;
			if (this.newTracPos != this.tracPos)
			{
				this.tractor.gameObject.SetActive(true);
				this._update = false;
			}
		}
	}
	/// <summary>
	/// Linear search of the current list; returns null when no job has that ID, for example after a
	/// refresh has replaced the list.
	/// </summary>
	private JobList.Job GetJobByID(int ID)
	{
		foreach (JobList.Job job in this.jobs)
		{
			if (job.JobID == ID)
			{
				return job;
			}
		}
		return null;
	}
	/// <summary>
	/// Row template cloned for each job; RefreshList turns each clone on, because the template may
	/// be inactive.
	/// </summary>
	public GameObject sampleJob;
	private SplineController sc;
	/// <summary>
	/// Spline position between 0 and 1 that Update writes to the controller.
	/// </summary>
	private float pos;
	private OrbitMap orbitNav;
	private Transform tractor;
	private Vector3 tracPos;
	/// <summary>
	/// True when the active route's name starts with the job's origin; sets the marker's facing and
	/// whether pos grows or shrinks.
	/// </summary>
	private bool isDirectionCorrect;
	/// <summary>
	/// Set by SetCurrentJobMenu for an active job; Update clears it once the marker has moved.
	/// </summary>
	private bool _update;
	private Vector3 newTracPos = default(Vector3);
	[Serializable]
	public class Job
	{
		/// <summary>
		/// Trailer name; used to check ownership with Prefs.GetTruckBought and to find the trailer
		/// image.
		/// </summary>
		public string Name;
		public int JobID;
		public int RequiredLevel;
		public string From;
		public string To;
		/// <summary>
		/// Computed pay; also the base of the one-fifth cancellation charge.
		/// </summary>
		public float Reward;
		public int Km;
		public string Load;
		public Sprite TrailerSprite;
	}
}
