/*
 * Runs a shop screen for trucks and trailers built from two inspector-filled arrays, stores
 * purchases and the active truck through Prefs, and swaps the driven vehicle in the scene. SetList
 * clones sample UI items into a truck grid and a trailer column. Each truck item opens ShowDetail,
 * whose buttons lead to Buy, a two-step confirm, or to Drive; trailer items call BuyTrailer
 * directly. The list item names, GetTruckByName, the Prefs purchase checks and the Truck/<Name>
 * resource path all key on the entry's Name, so these must match. Drive replaces the
 * car-controller object with a newly loaded prefab and rewires the dependent systems, and
 * SetNavTruck builds a stripped preview of it for the menu map.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// The caches isListSet/lastLevel and isNavTruckSet make SetList skip rebuilding while the player
/// level is unchanged, and make SetNavTruck skip rebuilding until Drive clears its flag.
/// </summary>
public class TruckList : MonoBehaviour {

	/// <summary>
	/// Template that SetList clones once per entry of Trucks; each clone is set active and its
	/// children are found by path (Header/Driving, Truck, Lvl, Price, HP).
	/// </summary>
	public GameObject sampleTruck;
	/// <summary>
	/// Template for each Trailers entry, found the same way but placed in the sibling Trailers
	/// panel.
	/// </summary>
	public GameObject sampleTrailer;
	public GameObject title;
	/// <summary>
	/// Array order sets grid order. Name is the key for ownership in Prefs, for the list item's
	/// object name and for Resources path Truck/&lt;Name&gt; in Drive.
	/// </summary>
	public TruckList.Truck[] Trucks = new TruckList.Truck [] {};
	/// <summary>
	/// Trailers reuse the Truck type. GetTruckByName searches Trucks first, so a trailer with the
	/// same Name as a truck resolves to the truck.
	/// </summary>
	public TruckList.Truck[] Trailers = new TruckList.Truck [] {};
    /// <summary>
    /// Set once SetList has built both lists; together with lastLevel it lets later calls skip the
    /// rebuild.
    /// </summary>
    bool isListSet = false;
    int lastLevel;
    /// <summary>
    /// Guards SetNavTruck against rebuilding the preview; Drive resets it before calling so a new
    /// truck is shown.
    /// </summary>
    bool isNavTruckSet = false;

    [System.Serializable]
    public class Truck{
        public string Name;
        public float Price;
        public int Hp;
        public Sprite Image;
        public int Level;
    }

    /// <summary>
    /// Maps known truck and trailer names to a display label. Any other name falls to default and
    /// returns an empty string, which leaves the header blank. SetList uses it only for trailer
    /// headers.
    /// </summary>
    public string DisplayName(string str){
		string ss = string.Empty;

		switch(str){
			// Trucks
			case "Renault":
				ss = "雷诺";
			break;

			case "Daf":
				ss = "达夫";
				break;

			case "Iveco":
				ss = "依维柯";
			break;

			case "Volvo":
				ss = "沃尔沃";
			break;

			case "Ford":
				ss = "福特";
			break;

			case "Mercedes":
				ss = "梅赛德斯";
			break;

			case "Scania":
				ss = "斯堪尼亚";
			break;

			// Trailers
			case "CurtainSide":
				ss = "卷帘";
			break;

			case "Container":
				ss = "集装箱";
			break;

			case "FoodTank":
				ss = "食物罐";
			break;
		
			case "CementTank":
				ss = "水泥罐";
			break;
		
			case "Refrigerated":
				ss = "冷冻柜";
			break;

			case "Woods":
				ss = "伍兹";
			break;
		
			case "FlatBed":
				ss = "平板拖车";
			break;
		
			case "CarTransporter":
				ss = "汽车运输";
			break;

			case "OpenTop":
				ss = "敞篷车";
			break;

			case "Gooseneck":
				ss = "鹅颈管";
			break;

			case "Tipper":
				ss = "翻斗车";
			break;

			case "Overweight":
				ss = "重型拖车";
			break;

			default:
			break;
		}
		return ss;
	}

	/// <summary>
	/// The panel is always shown and scrolled to the top, even when the cached lists are reused.
	/// </summary>
	public void SetList(){
        gameObject.SetActive(true);
        transform.Find("ScrollView/Viewport/Content").GetComponent<RectTransform>().anchoredPosition = new Vector2(0,0);
        int lvl = Prefs.Level;
        // Example: two calls at level 5 rebuild once; the second returns after the scroll reset.
        // Purchases don't change the level, so Buy and BuyTrailer patch the existing items instead
        // of relying on a rebuild.
        if (isListSet && lastLevel == lvl) return;
        lastLevel = lvl;
        foreach (Transform child in transform.Find("ScrollView/Viewport/Content")) {
			GameObject.Destroy(child.gameObject);
		}
		// Trucks use two columns at x 50 and 520 with rows stepping down by 210. Trace: first
		// truck (count 1) at (50,-200), second at (520,-200); count then hits 3, resets to 1, posY
		// becomes -410, and the third sits at (50,-410).
		int posY = -200;
		int count = 1;
		foreach(Truck t in Trucks){
			GameObject truckObj = Instantiate(sampleTruck, transform.Find("ScrollView/Viewport/Content")) as GameObject;
			truckObj.SetActive(true);
			// Marks the truck currently driven, which Drive later moves to the new truck.
			if(Prefs.CurrentTruck == t.Name) {
				truckObj.transform.Find("Header/Driving").gameObject.SetActive(true);
			}
			truckObj.GetComponent<RectTransform>().anchoredPosition = new Vector2((count % 2 !=0 ? 50 : 520), posY);
			truckObj.transform.Find("Truck").GetComponent<Image>().sprite = t.Image;
			// An unbought truck shows its price. If its Level is above the player's, it also gets
			// the level badge and its image is faded to alpha 150. An owned truck shows Owned in
			// place of the price.
			if (!Prefs.GetTruckBought(t.Name)){
				if(t.Level > lvl) {
					truckObj.transform.Find("Lvl").gameObject.SetActive(true);
					truckObj.transform.Find("Lvl/Text").GetComponent<Text>().text = "等级 " + t.Level;
					truckObj.transform.Find("Truck").GetComponent<Image>().color = new Color32(255,255,255,150);
				}
				truckObj.transform.Find("Price/Value").GetComponent<Text>().text = TsTools.MoneyStr(t.Price);
			}
			else{
				truckObj.transform.Find("Price/Owned").gameObject.SetActive(true);
				truckObj.transform.Find("Price/Value").gameObject.SetActive(false);
			}
			truckObj.transform.Find("HP/Value").GetComponent<Text>().text = t.Hp + " 耐久度";
			truckObj.name = t.Name;
			// The lambda captures the foreach variable t. Since C# 5 each iteration has its own
			// variable, so each button opens its own truck.
			truckObj.GetComponent<Button>().onClick.RemoveAllListeners();
			truckObj.GetComponent<Button>().onClick.AddListener(()=> {
				ShowDetail(t.Name);
			});

            count ++;
            if(count == 3) {
				count = 1;
				posY += - 210;
			}
		}
        
		// Content height is one 210 row per pair plus 40. Example: 7 trucks make ceil(3.5)=4 rows,
		// so 4*210+40 = 880.
		transform.Find("ScrollView/Viewport/Content").GetComponent<RectTransform>().sizeDelta = new Vector2(0,(float)System.Math.Ceiling(Trucks.Length / 2d) * 210 + 40);
		// Trailers list
		GameObject trailers = transform.parent.Find("Trailers").gameObject;
		foreach (Transform child in trailers.transform.Find("ScrollView/Viewport/Content")) {
			GameObject.Destroy(child.gameObject);
		}
		// Trailers form one column at x 25, starting at -140 and stepping down 150 each.
		posY = -140;
		foreach(Truck t in Trailers){
			GameObject trailerObj = Instantiate(sampleTrailer, trailers.transform.Find("ScrollView/Viewport/Content")) as GameObject;
			trailerObj.SetActive(true);
			trailerObj.name = t.Name;
			trailerObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(25, posY);
			trailerObj.transform.Find("Header/Text").GetComponent<Text>().text = DisplayName(t.Name);
			trailerObj.transform.Find("Truck").GetComponent<Image>().sprite = t.Image;
			// A purchase handler is added only when the trailer is unbought and its level is met,
			// so owned or locked trailer items do nothing on click. Trailers have no detail view.
			trailerObj.GetComponent<Button>().onClick.RemoveAllListeners();
			
            if ( !Prefs.GetTruckBought(t.Name)){
				if(t.Level > lvl){
					trailerObj.transform.Find("Lvl").gameObject.SetActive(true);
					trailerObj.transform.Find("Lvl/Text").GetComponent<Text>().text = "Lvl " + t.Level;
					trailerObj.transform.Find("Truck").GetComponent<Image>().color = new Color32(255,255,255,120);
				}
				else trailerObj.GetComponent<Button>().onClick.AddListener(()=> {
						BuyTrailer(t.Name, false);
					});
				trailerObj.transform.Find("Price/Value").GetComponent<Text>().text = TsTools.MoneyStr(t.Price);
			}
			else {
				trailerObj.transform.Find("Price/Owned").gameObject.SetActive(true);
				trailerObj.transform.Find("Price/Value").gameObject.SetActive(false);
			}
			count ++;
			posY += -150;
		}
		// The count is already whole, so height is count*150+20; 5 trailers give 770.
		trailers.transform.Find("ScrollView/Viewport/Content").GetComponent<RectTransform>().sizeDelta = new Vector2(0, Mathf.Ceil(Trailers.Length) * 150 + 20);
        isListSet = true;
    }
	/// <summary>
	/// Hides only the truck list; the Detail child keeps whatever state it last had.
	/// </summary>
	public void Close(){
		gameObject.SetActive(false);
	}
	/// <summary>
	/// Fills the shared Detail panel for one entry. A Name not found in either array makes
	/// GetTruckByName return null, and reading t.Name then throws.
	/// </summary>
	public void ShowDetail(string Name){
		transform.Find("Detail").gameObject.SetActive(true);
		Truck t = GetTruckByName(Name);
		bool bought = Prefs.GetTruckBought(t.Name);
		transform.Find("Detail/Panel/Image").GetComponent<Image>().sprite = t.Image;
		// Balance and price appear only for an unbought truck; an owned one shows Owned.
		if(!bought) {
			transform.Find("Detail/Panel/Header/Balance").gameObject.SetActive(true);
			transform.Find("Detail/Panel/Header/Balance").GetComponent<Text>().text = "Balance: " + TsTools.MoneyStr(Prefs.Money);
			transform.Find("Detail/Panel/Price/Value").GetComponent<Text>().text = TsTools.MoneyStr(t.Price);
			transform.Find("Detail/Panel/Price/Value").gameObject.SetActive(true);
			transform.Find("Detail/Panel/Price/Owned").gameObject.SetActive(false);
		}
		else {
			transform.Find("Detail/Panel/Header/Balance").gameObject.SetActive(false);
			transform.Find("Detail/Panel/Price/Value").gameObject.SetActive(false);
			transform.Find("Detail/Panel/Price/Owned").gameObject.SetActive(true);
		}
		// The lock badge is hidden first and shown again below only if needed, so a previously
		// viewed locked truck doesn't leave it on.
		transform.Find("Detail/Panel").transform.Find("Lvl").gameObject.SetActive(false);
		transform.Find("Detail/Panel/Hp/Value").GetComponent<Text>().text = t.Hp.ToString();
		// The panel's buttons are reused for every truck. Without clearing, one press would also
		// run the handlers of every truck viewed before.
		transform.Find("Detail/Panel/BuyButton").GetComponent<Button>().onClick.RemoveAllListeners();
		transform.Find("Detail/Panel/DriveButton").GetComponent<Button>().onClick.RemoveAllListeners();
		// A truck above the player's level hides both buttons. Otherwise exactly one shows: Buy
		// when unowned, Drive when owned.
		if (Prefs.Level < t.Level) {
			transform.Find("Detail/Panel/Lvl").gameObject.SetActive(true);
			transform.Find("Detail/Panel/Lvl/Text").GetComponent<Text>().text = "Lvl " + t.Level;
			transform.Find("Detail/Panel/BuyButton").gameObject.SetActive(false);
			transform.Find("Detail/Panel/DriveButton").gameObject.SetActive(false);
		}
		else {
			transform.Find("Detail/Panel/BuyButton").GetComponent<Button>().onClick.AddListener(()=> {
				Buy(t.Name, false);
			});
			transform.Find("Detail/Panel/DriveButton").GetComponent<Button>().onClick.AddListener(()=> {
				Drive(t.Name);
			});
			transform.Find("Detail/Panel/BuyButton").gameObject.SetActive(!bought);
			
			transform.Find("Detail/Panel/DriveButton").gameObject.SetActive(bought);
		}
		// Drive is visible but disabled for the truck already being driven.
		if(Prefs.CurrentTruck == Name) transform.Find("Detail/Panel/DriveButton").GetComponent<Button>().interactable = false;
		else transform.Find("Detail/Panel/DriveButton").GetComponent<Button>().interactable = true;
	}
	/// <summary>
	/// The first call with isSure false only shows a confirm dialog whose Yes calls back with
	/// isSure true. Money is read again on that second call, so a balance change in between is
	/// respected.
	/// </summary>
	public void Buy(string Name, bool isSure){
		Truck t = GetTruckByName(Name);
		float money = Prefs.Money;
		transform.parent.Find("Buy").gameObject.SetActive(true);
		// Equal funds are enough. Example: 50000 in hand buys a 50000 truck and leaves 0.
		if(money >= t.Price) {
			if(!isSure){
				transform.parent.Find("Buy/NeedMoney").gameObject.SetActive(false);
				transform.parent.Find("Buy/Sure").gameObject.SetActive(true);
				transform.parent.Find("Buy/Sure/Text").GetComponent<Text>().text = "Do you want to buy this truck for " + TsTools.MoneyStr(t.Price) + " ?";
				transform.parent.Find("Buy/Sure/Yes").GetComponent<Button>().onClick.RemoveAllListeners();
				transform.parent.Find("Buy/Sure/Yes").GetComponent<Button>().onClick.AddListener(()=> { Buy(t.Name, true); });
			}
			else {
				// Rechecked so that a repeated confirm on an owned truck charges nothing.
				if(!Prefs.GetTruckBought(t.Name)){
					Prefs.Money = money - t.Price;
					Prefs.MoneySpent += t.Price;
					Prefs.SetTruckBought(t.Name);

					transform.parent.Find("Buy").gameObject.SetActive(false);
					transform.Find("Detail/Panel/BuyButton").gameObject.SetActive(false);
					transform.Find("Detail/Panel/DriveButton").gameObject.SetActive(true);
					// Patches the list item in place by the path Content/<Name>, which works
					// because SetList names each item after its truck.
					transform.Find("ScrollView/Viewport/Content/" + Name + "/Price/Value").gameObject.SetActive(false);
					transform.Find("ScrollView/Viewport/Content/" + Name + "/Price/Owned").gameObject.SetActive(true);
					transform.parent.parent.Find("Navigation/Panel/Profile/Panel/Balance").GetComponent<Text>().text = TsTools.MoneyStr(Prefs.Money);
					// The all-trucks achievement is reported only while its PlayerPrefs flag is 0
					// and the player is signed in. The flag is set to 1 only when the report
					// succeeds, and a different ID is used on iPhone.
					if (PlayerPrefs.GetInt("trnasdbaoogn2sd", 0) == 0 && Social.localUser.authenticated)
					{
						bool FullAchivement = true;
						foreach (Truck truck in Trucks)
						{
							if (!Prefs.GetTruckBought(truck.Name))
							{
								FullAchivement = false;
								break;
							}
						}
						bool isIOS = Application.platform == RuntimePlatform.IPhonePlayer;
						if (FullAchivement) Social.ReportProgress(isIOS ? "ACHIEVEMENT_ID_ALL_TRUCKS"  : "truckstacker", 100, (bool success) =>
						{
							if (success) PlayerPrefs.SetInt("trnasdbaoogn2sd", 1);
						});
					}
				}
			}
		}
		else {
			// Too little money shows NeedMoney, hides the confirm part and changes nothing.
			transform.parent.Find("Buy/NeedMoney").gameObject.SetActive(true);
			transform.parent.Find("Buy/Sure").gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Same two-step flow as Buy, but it patches the Trailers panel. It also removes the item's
	/// click handler so an owned trailer becomes inert, as SetList would leave it.
	/// </summary>
	public void BuyTrailer(string Name, bool isSure){
		Truck t = GetTruckByName(Name);
		float money = Prefs.Money;
		transform.parent.Find("Buy").gameObject.SetActive(true);

		if(money >= t.Price) {
			if(!isSure){
				transform.parent.Find("Buy/NeedMoney").gameObject.SetActive(false);
				transform.parent.Find("Buy/Sure").gameObject.SetActive(true);
				transform.parent.Find("Buy/Sure/Text").GetComponent<Text>().text = "Do you want to buy this trailer for " + TsTools.MoneyStr(t.Price) + " ?";
				transform.parent.Find("Buy/Sure/Yes").GetComponent<Button>().onClick.RemoveAllListeners();
				transform.parent.Find("Buy/Sure/Yes").GetComponent<Button>().onClick.AddListener(()=> { BuyTrailer(t.Name, true); });
			}
			else {
				if(!Prefs.GetTruckBought(t.Name)){
					Prefs.Money = money - t.Price;
					Prefs.MoneySpent += t.Price;
					Prefs.SetTruckBought(t.Name);

					transform.parent.Find("Buy").gameObject.SetActive(false);
					transform.parent.Find("Trailers/ScrollView/Viewport/Content/" + Name).GetComponent<Button>().onClick.RemoveAllListeners();
					transform.parent.Find("Trailers/ScrollView/Viewport/Content/" + Name + "/Price/Value").gameObject.SetActive(false);
					transform.parent.Find("Trailers/ScrollView/Viewport/Content/" + Name + "/Price/Owned").gameObject.SetActive(true);
					transform.parent.parent.Find("Navigation/Panel/Profile/Panel/Balance").GetComponent<Text>().text = TsTools.MoneyStr(Prefs.Money);
					// Uses its own flag key and checks Trailers instead of Trucks.
					if (PlayerPrefs.GetInt("tra3xnasdbaoogn2sd", 0) == 0 && Social.localUser.authenticated)
					{
						bool FullAchivement = true;
						foreach (Truck truck in Trailers)
						{
							if (!Prefs.GetTruckBought(truck.Name))
							{
								FullAchivement = false;
								break;
							}
						}
						bool isIOS = Application.platform == RuntimePlatform.IPhonePlayer;
						if (FullAchivement) Social.ReportProgress(isIOS ? "ACHIEVEMENT_ID_ALL_TRAILERS" : "trailerstacker", 100, (bool success) =>
						{
							if (success) PlayerPrefs.SetInt("tra3xnasdbaoogn2sd", 1);
						});
					}
				}
			}
		}
		else {
			transform.parent.Find("Buy/NeedMoney").gameObject.SetActive(true);
			transform.parent.Find("Buy/Sure").gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Runs only for a different truck than the current one, and refuses with the Warn panel while
	/// a trailer is attached.
	/// </summary>
	void Drive(string Name){
		if(Prefs.CurrentTruck != Name) {
			if (Prefs.IsTrailerContacted) {
				transform.parent.Find("Warn").gameObject.SetActive(true);
				return;
			}

			transform.Find("ScrollView/Viewport/Content/" + Prefs.CurrentTruck + "/Header/Driving").gameObject.SetActive(false);
			transform.Find("ScrollView/Viewport/Content/" + Name + "/Header/Driving").gameObject.SetActive(true);
			
			// The fuel gauge value is saved to Prefs before the old truck is destroyed.
			Prefs.Fuel = GameObject.Find("UI/DashBoard/Fuel/Radial").GetComponent<Image>().fillAmount;
			Prefs.CurrentTruck = Name;

			// TrafficSpawner is moved under the Truck root so destroying the old car doesn't
			// destroy it too. It is moved under the new car at the next step below.
			if (FindObjectOfType<RCC_CarControllerV3>().transform.Find("TrafficSpawner")) 			
				FindObjectOfType<RCC_CarControllerV3>().transform.Find("TrafficSpawner").parent = GameObject.Find("Truck").transform;
			
			// Destroy takes effect at the end of the frame, so trans can still be read for the
			// position and rotation copied onto the new car.
			Transform trans = FindObjectOfType<RCC_CarControllerV3>().transform;
			
			Destroy(FindObjectOfType<RCC_CarControllerV3>().gameObject);
			
			GameObject Car = Instantiate(Resources.Load("Truck/" + Name), GameObject.Find("Truck").transform) as GameObject;
			Car.name = Name;
			Car.transform.position = trans.position;
			Car.transform.rotation = trans.rotation;
			// A non-zero JobID means a job is active: the new car's Static child is enabled, and
			// the tagged trailer and each of its wheel colliders are pointed at the new
			// controller.
			if (Prefs.Job.JobID != 0) {
				Car.transform.Find("Static").gameObject.SetActive(true);

				GameObject.FindWithTag("Trailer").GetComponent<RCC_TruckTrailer>().carController = Car.GetComponent<RCC_CarControllerV3>();

				foreach(Transform trWheel in GameObject.FindWithTag("Trailer").transform.Find("Wheel Colliders")) {
					trWheel.GetComponent<RCC_WheelCollider>().SetCarController();
				}
			}
			if (GameObject.Find("Truck/Arrow")) GameObject.Find("Truck/Arrow").GetComponent<UnityStandardAssets.Utility.FollowTarget>().target = Car.transform.Find("Chassis/Head").transform;
			if (GameObject.Find("Truck/TrafficSpawner")) GameObject.Find("Truck/TrafficSpawner").transform.parent = Car.transform;

			// Every child of TrafficCarsContainer is expected to carry TSSimpleCar2; a child
			// without it makes GetComponent return null and the call throws.
			if (GameObject.Find("TrafficCarsContainer")) {
				foreach(Transform trCar in GameObject.Find("TrafficCarsContainer").transform) {
					trCar.GetComponent<TSSimpleCar2>().UpdateTS();
				}
			}

			GameObject.Find("UI/DashBoard/TruckDamage/Radial").GetComponent<Image>().fillAmount = Prefs.TruckDamage;


			// These edits go to sharedMaterial, so they reach every renderer using those
			// materials. Both branches set the keyword and float, so the result always follows the
			// current Quality.
			if (Prefs.Quality == "Low") {
				Car.transform.Find("Chassis/Body").GetComponent<MeshRenderer>().sharedMaterial.EnableKeyword ("_SPECULARHIGHLIGHTS_OFF");
				Car.transform.Find("Chassis/Head").GetComponent<MeshRenderer>().sharedMaterial.EnableKeyword ("_SPECULARHIGHLIGHTS_OFF");
				Car.transform.Find("Chassis/Body").GetComponent<MeshRenderer>().sharedMaterial.SetFloat("_SpecularHighlights", 0f);
				Car.transform.Find("Chassis/Head").GetComponent<MeshRenderer>().sharedMaterial.SetFloat("_SpecularHighlights", 0f);
			  } else {
				Car.transform.Find("Chassis/Body").GetComponent<MeshRenderer>().sharedMaterial.DisableKeyword ("_SPECULARHIGHLIGHTS_OFF");
				Car.transform.Find("Chassis/Head").GetComponent<MeshRenderer>().sharedMaterial.DisableKeyword ("_SPECULARHIGHLIGHTS_OFF");
				Car.transform.Find("Chassis/Body").GetComponent<MeshRenderer>().sharedMaterial.SetFloat("_SpecularHighlights", 1);
				Car.transform.Find("Chassis/Head").GetComponent<MeshRenderer>().sharedMaterial.SetFloat("_SpecularHighlights", 1);
			  }
			
			// These components are re-synced only after the new car exists.
			GameObject.FindWithTag("MainCamera").GetComponent<VehicleCameraController>().SetCamera();
			GameObject.FindWithTag("MainCamera").GetComponent<Init>().SetTruck();
			FindObjectOfType<RCC_MobileButtons>().SetController();
			FindObjectOfType<DashboardButtons>().SetButtons();
			FindObjectOfType<RCC_DashboardInputs>().SetLabels();
			FindObjectOfType<NavigationCamera>().target = Car.transform;
			FindObjectOfType<WeatherTs>().SetWipers();

			// The new car starts with its engine running and full fuel input, and gear mode
			// follows Prefs.Gear ("Auto" means automatic).
			Car.GetComponent<RCC_CarControllerV3>().engineRunning = true;
			Car.GetComponent<RCC_CarControllerV3>().fuelInput = 1;
			transform.Find("Detail").gameObject.SetActive(false);
			if(Prefs.Gear == "Auto") Car.GetComponent<RCC_CarControllerV3>().automaticGear = true;
			else Car.GetComponent<RCC_CarControllerV3>().automaticGear = false;
			// Cleared so SetNavTruck rebuilds the preview for the new truck.
			isNavTruckSet = false;
            SetNavTruck(Name);
            // Lets Unity free assets no longer referenced, such as the destroyed truck's.
            Resources.UnloadUnusedAssets();
        }
	}
    /// <summary>
    /// Builds a non-physical copy of the truck for the menu map under
    /// Assets/MenuNavigation/Tractor: Chassis and Wheel Models are cloned from the prefab onto a
    /// new object at scale 7, local z 3.94 and rotated 90° about x. An unknown name makes
    /// Resources.Load return null, and the Find on it throws.
    /// </summary>
    public void SetNavTruck(string Truck)
    {
        if (isNavTruckSet) return;
        GameObject TruckPrefab = (GameObject)Resources.Load("Truck/" + Truck);
        GameObject ChassisPrefab = TruckPrefab.transform.Find("Chassis").gameObject;
        foreach (Transform child in GameObject.Find("Assets/MenuNavigation/Tractor").transform)
        {
            // Every old preview child is removed except the one named Shadow.
            if (child.name != "Shadow") Destroy(child.gameObject);
            
        }
        GameObject NewTruck = new GameObject();
        NewTruck.name = Truck;
        NewTruck.transform.parent = GameObject.Find("Assets/MenuNavigation/Tractor").transform;
        NewTruck.transform.localScale = new Vector3(7f, 7f, 7f);
        NewTruck.transform.localPosition = new Vector3(0, 0, 3.94f);
        NewTruck.transform.localRotation = Quaternion.Euler(90,0,0);
        Instantiate(TruckPrefab.transform.Find("Chassis"), NewTruck.transform);
        Instantiate(TruckPrefab.transform.Find("Wheel Models"), NewTruck.transform);
        // Instantiate adds "(Clone)" to the copy's name, which is why these paths use
        // Chassis(Clone). Physics, joint, colliders, interior, lights and the inner shadow are
        // removed so the copy is only a visual.
        Destroy(NewTruck.transform.Find("Chassis(Clone)").GetComponent<RCC_Chassis>());
        Destroy(NewTruck.transform.Find("Chassis(Clone)/Head").GetComponent<ConfigurableJoint>());
        Destroy(NewTruck.transform.Find("Chassis(Clone)/Head").GetComponent<Rigidbody>());
        Destroy(NewTruck.transform.Find("Chassis(Clone)/Head/Interior").gameObject);
        foreach (BoxCollider box in NewTruck.transform.Find("Chassis(Clone)/Body").GetComponents<BoxCollider>())
            Destroy(box);
        Destroy(NewTruck.transform.Find("Chassis(Clone)/Lights").gameObject);
        Destroy(NewTruck.transform.Find("Chassis(Clone)/Shadow").gameObject);
        NewTruck.layer = LayerMask.NameToLayer("UI");
        // Passing true includes inactive children, so every part of the copy ends up on the UI
        // layer.
        foreach (Transform trans in NewTruck.GetComponentsInChildren<Transform>(true))
        {
            trans.gameObject.layer = LayerMask.NameToLayer("UI");
        }
        isNavTruckSet = true;
    }
	/// <summary>
	/// Linear search of Trucks, then Trailers; returns the first exact Name match, or null when
	/// there is none.
	/// </summary>
	Truck GetTruckByName(string Name){
		foreach(Truck t in Trucks) {
			if (t.Name == Name) return t;
		}
		foreach(Truck tt in Trailers) {
			if (tt.Name == Name) return tt;
		}
		return null;
	}
}
