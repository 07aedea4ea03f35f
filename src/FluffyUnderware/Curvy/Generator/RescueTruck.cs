/*
 * Moves the player's vehicle back onto the road and tracks which city trigger the player is in.
 * ShowUI freezes time and opens a rescue menu. Rescue is called with false for a paid rescue, or
 * through ADRescue after the rewarded video that Video requests. It relocates the vehicle, and
 * also its trailer when Prefs.IsTrailerContacted is set, charges 500 unless rewarded, then calls
 * HideUI to restore time. SetCity stores the name of the trigger the player is inside in
 * Prefs.CurrentCity. The two Curvy structs describe ranges of sample points and per-vertex U
 * coordinates.
 */
using UnityEngine;
using UnityEngine.UI;

public class RescueTruck : MonoBehaviour
{
    public void ShowUI()
    {
        // Setting both the time scale and the fixed step to zero stops time-based updates and
        // physics while the menu is open; HideUI undoes both.
        Time.timeScale = 0;
        Time.fixedDeltaTime = 0;
        // GameObject.Find only returns active objects, so the inactive RescueMenu is reached
        // through Transform.Find on the UI root.
        GameObject.Find("UI").transform.Find("RescueMenu").gameObject.SetActive (true);

        if (Prefs.IsTrailerContacted)
        {
            GameObject.Find("UI/RescueMenu/Window/Text").GetComponent<Text>().text = "Road assistance will take your vehicle to the road for " + 500f.MoneyStr () + " \r\n\r\n Alternatively you can watch an ad video for <color=#008000ff>free</color> assistance";
        }
        else 
        {
            string city = string.Empty;
            // The starting distance acts as a sentinel: only a spawn area closer than 1,500,000
            // units replaces it, and if none does, city stays empty in the text.
            float distance = 1500000;
            Transform truck = GameObject.FindObjectOfType<RCC_CarControllerV3>().transform;
            foreach (Transform area in GameObject.Find("Areas/SpawnPoints").transform)
            {
                // Every child of Areas/SpawnPoints needs a TrailerSpawn child; its distance to the
                // vehicle picks the nearest area, whose name is shown as the city.
                float newDistance = Vector3.Distance (area.Find("TrailerSpawn").transform.position, truck.position);
                if (newDistance < distance)
                {
                    distance = newDistance;
                    city = area.name;
                }
            }
            GameObject.Find("UI/RescueMenu/Window/Text").GetComponent<Text>().text = "道路援助将使您的车辆到达目的地 " + city + " 或者 " + 500f.MoneyStr () + " \r\n\r\n 或者，你也可以观看广告视频 <color=#008000ff>免费</color> 帮助";
        }
        // The labels and the Video button's interactable state are reset each time the menu opens,
        // whatever state they were in before.
        GameObject.Find("UI/RescueMenu/Window/Yes/Text").GetComponent<Text> ().text = "支付 " + 500f.MoneyStr();
        GameObject.Find("UI/RescueMenu/Window/Video/Text").GetComponent<Text>().text = "观看视频";
        GameObject.Find("UI/RescueMenu/Window/Video").GetComponent<Button>().interactable = true;
    }
    /// <summary>
    /// Restores the normal time scale and the fixed step from RCC_Settings, the inverse of ShowUI,
    /// and hides the menu.
    /// </summary>
    public void HideUI()
    {
        Time.timeScale = 1;
        Time.fixedDeltaTime = RCC_Settings.instance.fixedTimeStep;
        GameObject.Find ("UI").transform.Find ("RescueMenu").gameObject.SetActive (false);
    }
    /// <summary>
    /// Its name is the string that Video passes to ADManager.Instance.ShowVideo; it rescues without
    /// charging.
    /// </summary>
    public void ADRescue()
    {
        Rescue (true);
    }
    public void Video ()
    {
        ADManager.Instance.ShowVideo("Rescue", "RescueMenu", "ADRescue");
    }

    /// <summary>
    /// Both branches move the vehicle; isRewarded only decides whether 500 is taken from Money and
    /// added to MoneySpent.
    /// </summary>
    public void Rescue (bool isRewarded)
    {
        GameObject vehicle = GameObject.FindObjectOfType<RCC_CarControllerV3> ().gameObject;
        if (!Prefs.IsTrailerContacted)
        {
            string city = string.Empty;
            Transform startpoint = null;
            float distance = 1500000;
            // This is the same nearest-area search as in ShowUI, but it also keeps that area's
            // TruckSpawn transform as the placement target.
            foreach (Transform area in GameObject.Find("Areas/SpawnPoints").transform)
            {
                float newDistance = Vector3.Distance (area.Find("TrailerSpawn").transform.position, vehicle.transform.position);
                if (newDistance < distance)
                {
                    distance = newDistance;
                    city = area.name;
                    startpoint = area.Find("TruckSpawn").transform;
                }
            }

            // The body is put to sleep and its velocities zeroed before the teleport so earlier
            // momentum does not carry over; WakeUp at the end restarts simulation at the new pose.
            vehicle.GetComponent <Rigidbody> ().Sleep ();
            vehicle.GetComponent <Rigidbody> ().velocity = new Vector3 (0, 0, 0);;
            vehicle.transform.Find ("Chassis/Head").GetComponent <Rigidbody> ().velocity = new Vector3 (0, 0, 0);
            vehicle.transform.position = startpoint.position;
            vehicle.transform.rotation = startpoint.rotation;
            // The Chassis/Head child is reset to a fixed local offset; the five listed vehicle
            // names get a -90° X rotation, all others none.
            vehicle.transform.Find ("Chassis/Head").transform.localPosition = new Vector3 (0, 1.85f, 1.7f);
            vehicle.transform.Find ("Chassis/Head").transform.localRotation = vehicle.name == "Daf" || vehicle.name == "Iveco" || vehicle.name == "Ford" || vehicle.name == "Renault" || vehicle.name == "Scania" ? Quaternion.Euler (-90, 0, 0) : Quaternion.Euler (0, 0, 0);
            
            vehicle.GetComponent <Rigidbody> ().WakeUp ();
        }
        else 
        {
            GameObject trailer = GameObject.FindWithTag ("Trailer");

            float distance = 1500000;
            Transform closestPoint = null;
            bool reversed = false;

            // Every point of every child path under NavigationPath is checked, and the closest to
            // the vehicle is kept; reversed is recomputed only when a point wins, so it always
            // belongs to the winning point's path.
            foreach (Transform path in GameObject.Find("NavigationPath").transform)
            {
                foreach (Transform point in path.transform)
                {
                    float newDistance = Vector3.Distance (point.position, vehicle.transform.position);
                    if (newDistance < distance)
                    {
                        distance = newDistance;
                        closestPoint = point;
                        // A path counts as reversed when its NavigationPath has IsArrowsStraight
                        // false, or when its name contains "enter" in any letter case.
                        reversed = (path.GetComponent<NavigationPath>() && !path.GetComponent<NavigationPath>().IsArrowsStraight) || path.name.ToLower().Contains("enter");
                    }
                }
            }
            // The point's orientation is baked before its rotation is copied onto the vehicle
            // below.
            closestPoint.GetComponent<FluffyUnderware.Curvy.CurvySplineSegment> ().BakeOrientation (true);
            
            vehicle.GetComponent <Rigidbody> ().velocity = Vector3.zero;
            vehicle.GetComponent <Rigidbody> ().Sleep ();
            vehicle.transform.Find ("Chassis/Head").GetComponent <Rigidbody> ().velocity = Vector3.zero;
            vehicle.transform.Find ("Chassis/Head").GetComponent <Rigidbody> ().Sleep ();
            trailer.GetComponent <Rigidbody> ().velocity = Vector3.zero;
            trailer.GetComponent <Rigidbody> ().Sleep ();

            // The vehicle is placed 3 units below the point; for example, a point at y=10 puts it
            // at y=7.
            vehicle.transform.position = new Vector3(closestPoint.position.x, closestPoint.position.y - 3, closestPoint.position.z);
            vehicle.transform.Find ("Chassis/Head").transform.localPosition = new Vector3 (0, 1.85f, 1.7f);
            vehicle.transform.Find ("Chassis/Head").transform.localRotation = vehicle.name == "Daf" || vehicle.name == "Iveco" || vehicle.name == "Ford" || vehicle.name == "Renault" || vehicle.name == "Scania" ? Quaternion.Euler (-90, 0, 0) : Quaternion.Euler (0, 0, 0);
            vehicle.transform.rotation = closestPoint.rotation;

            vehicle.GetComponent <Rigidbody> ().WakeUp ();
            vehicle.transform.Find ("Chassis/Head").GetComponent <Rigidbody> ().WakeUp ();
            trailer.GetComponent <Rigidbody> ().WakeUp ();

            // On a reversed path the vehicle is turned 180° about Y from the point's rotation.
            if (reversed)
            {
                vehicle.transform.Rotate (0, 180, 0);
            }

            // The trailer copies the vehicle's final heading, so this must come after the optional
            // 180° turn.
            trailer.transform.rotation = vehicle.transform.rotation;
            Vector3 connectPoint = vehicle.transform.Find ("Static/ConnectPoint").transform.position;
            Vector3 trailerConnection = trailer.transform.Find ("Static/ConnectPoint").localPosition;
            // Placement starts at the vehicle's world ConnectPoint and adds the trailer's
            // ConnectPoint offset (absolute y, local z), rotated by the trailer's yaw minus 180°.
            // With yaw 0 and offset (0,-1,4), the trailer origin lands at connectPoint + (0,1,-4).
            trailer.transform.position = connectPoint +  Quaternion.Euler (0, trailer.transform.eulerAngles.y - 180, 0) * new Vector3(0, Mathf.Abs(trailerConnection.y), trailerConnection.z);

            trailer.GetComponent<Rigidbody> ().isKinematic = false;
            // The joint anchor uses the vehicle ConnectPoint's local y and z, with x forced to 0.
            trailer.GetComponent<ConfigurableJoint> ().connectedAnchor = new Vector3 (0, vehicle.transform.Find ("Static/ConnectPoint").transform.localPosition.y, vehicle.transform.Find ("Static/ConnectPoint").transform.localPosition.z);

            // Any collider named "Player Sensor" within 15 units of the chosen point has its
            // parent object deactivated.
            foreach (Collider obj in Physics.OverlapSphere (closestPoint.position, 15))
            {
                if (obj.name == "Player Sensor")
                {
                    obj.transform.parent.gameObject.SetActive (false);
                }
            }
        }

        if (!isRewarded)
        {
            Prefs.Money -= 500;
            Prefs.MoneySpent += 500;
        }

        // HideUI runs last on both paths, restoring time so the relocated bodies resume
        // simulating.
        HideUI ();
    }
}
/// <summary>
/// This trigger writes its own object name to Prefs.CurrentCity when a Player-tagged collider
/// enters, and clears it on exit; jobs holds serialized City/Km pairs.
/// </summary>
public class SetCity : MonoBehaviour
{
    public Job[] jobs = new Job[0];

    [System.Serializable]
    public class Job
    {
        public Custom.Cities City;
        public int Km;
    }

    void OnTriggerEnter (Collider c) 
    {
        if (c.tag == "Player")
        { 
            Prefs.CurrentCity = transform.name;
        }
    }
    void OnTriggerExit (Collider c) 
    {
        if (c.tag == "Player")
        { 
            // Any player exit clears the value to empty, whichever trigger set it.
            Prefs.CurrentCity = string.Empty;
        }
    }
}
namespace FluffyUnderware.Curvy.Generator
{
	/// <summary>
	/// General data for a spline patch
	/// </summary>
	public struct SamplePointsPatch
	{
		/// <summary>First SP in this Patch</summary>
		public int Start;
		/// <summary>Number of SPs in this Patch</summary>
		public int Count;
		
		/// <summary>
		/// A new patch starts empty at start; Count is then set directly or through End.
		/// </summary>
		public SamplePointsPatch(int start)
		{
			Start=start;
			Count=0;
		}

		public int End
		{
			get { return Start+Count; }
			// Setting End below Start clamps Count to 0: with Start=5, End=3 gives Count 0 and
			// End=9 gives Count 4.
			set { Count = Mathf.Max(0, value-Start); }
		}
		
		public int TriangleCount
		{
			// Two triangles per sample point, so Count 6 gives 12.
			get { return Count*2; }
		}

		public override string ToString()
		{
			return string.Format("Size={0} ({1}-{2}, {3} Tris)",Count,Start,End,TriangleCount);
		}
	}
	
	/// <summary>
	/// A utility structure to relate Vertices to UV data
	/// </summary>
	public struct SamplePointUData
	{
		/// <summary>Vertex Index of this UData</summary>
		public int Vertex;
		/// <summary>Is this a UV Edge?</summary>
		public bool UVEdge;
		/// <summary>First U coordinate</summary>
		public float FirstU;
		/// <summary>Second U coordinate</summary>
		public float SecondU;
		
		public SamplePointUData(int vt, bool uvEdge, float uv0, float uv1)
		{
			Vertex=vt;
			UVEdge=uvEdge;
			FirstU=uv0;
			SecondU=uv1;
		}
		
		public override string ToString()
		{
			return string.Format("SamplePointUData (Vertex={0},Edge={1},FirstU={2},SecondU={3}",Vertex,UVEdge,FirstU,SecondU);
		}
	}
}
