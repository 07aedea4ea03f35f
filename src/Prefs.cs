/*
 * Every property reads or writes its PlayerPrefs key on each access, with no cached copy, so a
 * value one script sets is seen by every other script at once, and a key that was never written
 * returns the default given in its getter. The key strings are the save format: renaming a key
 * makes existing saves read defaults. Per-truck keys are built from CurrentTruck at the moment of
 * the call. The nested Job class groups the taken delivery, and the private helpers at the end do
 * the type conversions the public properties share.
 */
using UnityEngine;

// The save data, kept in PlayerPrefs. Bools are stored as ints, longs as strings, vectors and
// rotations as float components (rotations as euler angles, so nothing saved reads as identity).
public static class Prefs {

	/// <summary>
	/// Read-only here; the default applies only while no name has been stored.
	/// </summary>
	public static string Player { get { return PlayerPrefs.GetString ("Player", "玩家"); } }
	public static bool FirstRun { get { return GetBool ("FirstRun", true); } set { SetBool ("FirstRun", value); } }
	/// <summary>
	/// Read-only here, false unless something else has stored a nonzero int under this key.
	/// </summary>
	public static bool member { get { return GetBool ("member", false); } }

	public static float Money { get { return PlayerPrefs.GetFloat ("Money", 0); } set { PlayerPrefs.SetFloat ("Money", value); } }
	public static float MoneySpent { get { return PlayerPrefs.GetFloat ("MoneySpent", 0); } set { PlayerPrefs.SetFloat ("MoneySpent", value); } }
	public static float MoneyEarnt { get { return PlayerPrefs.GetFloat ("MoneyEarnt", 0); } set { PlayerPrefs.SetFloat ("MoneyEarnt", value); } }
	public static int Xp { get { return PlayerPrefs.GetInt ("Xp", 0); } set { PlayerPrefs.SetInt ("Xp", value); } }
	/// <summary>
	/// Not stored: it is worked out from the saved Level by TsTools on each read, so it changes as
	/// soon as Level is set.
	/// </summary>
	public static int XpToLevelUp { get { return TsTools.XpToLevelUp (Level); } }
	public static int Level { get { return PlayerPrefs.GetInt ("Level", 1); } set { PlayerPrefs.SetInt ("Level", value); } }
	/// <summary>
	/// The property and its key are spelled differently; existing saves depend on the key, so keep
	/// it unchanged.
	/// </summary>
	public static int CompetedJobs { get { return PlayerPrefs.GetInt ("CompletedJobs", 0); } set { PlayerPrefs.SetInt ("CompletedJobs", value); } }
	public static int DistanceDriven { get { return PlayerPrefs.GetInt ("DistanceDriven", 0); } set { PlayerPrefs.SetInt ("DistanceDriven", value); } }

	public static string CurrentTruck { get { return PlayerPrefs.GetString ("CurrentTruck", "Renault"); } set { PlayerPrefs.SetString ("CurrentTruck", value); } }
	public static string CurrentCity { get { return PlayerPrefs.GetString ("CurrentCity", ""); } set { PlayerPrefs.SetString ("CurrentCity", value); } }

	// Colours and items belong to the current truck. The colour keys are the ones WelcomeInit seeds.
	public static string TruckTopColor { get { return PlayerPrefs.GetString ("sdm33433clrmrikelm" + CurrentTruck, "Grey"); } set { PlayerPrefs.SetString ("sdm33433clrmrikelm" + CurrentTruck, value); } }
	/// <summary>
	/// The key is a fixed prefix plus the truck name; with CurrentTruck "Daf" this reads
	/// "sdm33433clrmrikelbmDaf". Switching CurrentTruck therefore switches which colour is read,
	/// and a truck never painted gets "Grey".
	/// </summary>
	public static string TruckBottomColor { get { return PlayerPrefs.GetString ("sdm33433clrmrikelbm" + CurrentTruck, "Grey"); } set { PlayerPrefs.SetString ("sdm33433clrmrikelbm" + CurrentTruck, value); } }
	/// <summary>
	/// With CurrentTruck "Renault" this reads key "TopItemRenault", giving 0 until an item is
	/// chosen.
	/// </summary>
	public static int TruckTopItem { get { return PlayerPrefs.GetInt ("TopItem" + CurrentTruck, 0); } set { PlayerPrefs.SetInt ("TopItem" + CurrentTruck, value); } }
	public static int TruckMiddleItem { get { return PlayerPrefs.GetInt ("MiddleItem" + CurrentTruck, 0); } set { PlayerPrefs.SetInt ("MiddleItem" + CurrentTruck, value); } }
	public static int TruckBottomItem { get { return PlayerPrefs.GetInt ("BottomItem" + CurrentTruck, 0); } set { PlayerPrefs.SetInt ("BottomItem" + CurrentTruck, value); } }

	/// <summary>
	/// ParkSpot and CameraMouseOrbit.SetTrailer both check this flag before looking for the
	/// trailer.
	/// </summary>
	public static bool IsTrailerContacted { get { return GetBool ("IsTrailerContacted", false); } set { SetBool ("IsTrailerContacted", value); } }
	/// <summary>
	/// Defaults to 1 when never saved; TrailerDamage and Fuel do the same.
	/// </summary>
	public static float TruckDamage { get { return PlayerPrefs.GetFloat ("TruckDamage", 1); } set { PlayerPrefs.SetFloat ("TruckDamage", value); } }
	public static float TrailerDamage { get { return PlayerPrefs.GetFloat ("TrailerDamage", 1); } set { PlayerPrefs.SetFloat ("TrailerDamage", value); } }
	public static float Fuel { get { return PlayerPrefs.GetFloat ("Fuel", 1); } set { PlayerPrefs.SetFloat ("Fuel", value); } }
	/// <summary>
	/// Read through GetLong, so a missing or unparsable string reads as 0.
	/// </summary>
	public static long Time { get { return GetLong ("Time"); } set { PlayerPrefs.SetString ("Time", value.ToString ()); } }
	public static string NavPercentage { get { return PlayerPrefs.GetString ("NavPercentage", ""); } set { PlayerPrefs.SetString ("NavPercentage", value); } }
	/// <summary>
	/// Stored under the three keys LastPositionX, LastPositionY and LastPositionZ, each 0 if
	/// absent.
	/// </summary>
	public static Vector3 LastPosition { get { return GetVector ("LastPosition"); } set { SetVector ("LastPosition", value); } }
	/// <summary>
	/// The setter keeps eulerAngles and the getter rebuilds with Quaternion.Euler, so a set
	/// followed by a get gives back the same orientation, within float rounding.
	/// </summary>
	public static Quaternion LastRotation { get { return Quaternion.Euler (GetVector ("LastRotation")); } set { SetVector ("LastRotation", value.eulerAngles); } }
	public static Quaternion LastTrailerRotation { get { return Quaternion.Euler (GetVector ("LastTrailerRotation")); } set { SetVector ("LastTrailerRotation", value.eulerAngles); } }

	public static float Resolution { get { return PlayerPrefs.GetFloat ("Resolution", 1); } set { PlayerPrefs.SetFloat ("Resolution", value); } }
	public static string Quality { get { return PlayerPrefs.GetString ("Quality", ""); } set { PlayerPrefs.SetString ("Quality", value); } }
	public static string Shadows { get { return PlayerPrefs.GetString ("Shadows", ""); } set { PlayerPrefs.SetString ("Shadows", value); } }
	public static bool ColorGrading { get { return GetBool ("ColorGrading", false); } set { SetBool ("ColorGrading", value); } }
	public static bool Bloom { get { return GetBool ("Bloom", false); } set { SetBool ("Bloom", value); } }
	public static float Audio { get { return PlayerPrefs.GetFloat ("Audio", 1); } set { PlayerPrefs.SetFloat ("Audio", value); } }
	public static float Sensitivity { get { return PlayerPrefs.GetFloat ("Sensitivity", 1); } set { PlayerPrefs.SetFloat ("Sensitivity", value); } }
	public static string Gear { get { return PlayerPrefs.GetString ("Gear", "Auto"); } set { PlayerPrefs.SetString ("Gear", value); } }
	// 0 buttons, 1 tilt, 2 steering wheel (RCC_MobileButtons.ChangeController).
	public static int Controller { get { return PlayerPrefs.GetInt ("Controller", 0); } set { PlayerPrefs.SetInt ("Controller", value); } }
	// (int)VehicleCameraController.CameraMode; 0 = never set, taken as TruckBack.
	public static int Camera { get { return PlayerPrefs.GetInt ("Camera", 0); } set { PlayerPrefs.SetInt ("Camera", value); } }

	// One flag per name, for trucks and trailers alike.
	public static bool GetTruckBought (string name) { return GetBool ("Bought" + name, false); }
	/// <summary>
	/// Only ever sets the flag to true; nothing here clears a purchase.
	/// </summary>
	public static void SetTruckBought (string name) { SetBool ("Bought" + name, true); }
	/// <summary>
	/// The key joins prefix, truck and item number with no separator: truck "Daf" and item 2 give
	/// "BoughtTopDaf2".
	/// </summary>
	public static bool GetBoughtTopItem (string truck, int item) { return GetBool ("BoughtTop" + truck + item, false); }
	public static bool GetBoughtMiddleItem (string truck, int item) { return GetBool ("BoughtMiddle" + truck + item, false); }
	public static bool GetBoughtBottomItem (string truck, int item) { return GetBool ("BoughtBottom" + truck + item, false); }
	public static void SetBoughtTopItem (string truck, int item) { SetBool ("BoughtTop" + truck + item, true); }
	public static void SetBoughtMiddleItem (string truck, int item) { SetBool ("BoughtMiddle" + truck + item, true); }
	public static void SetBoughtBottomItem (string truck, int item) { SetBool ("BoughtBottom" + truck + item, true); }

	// The job taken; JobID 0 means none.
	public static class Job {
		/// <summary>
		/// Set to 0 when no job is taken; the other Job keys keep their last values unless written.
		/// </summary>
		public static int JobID { get { return PlayerPrefs.GetInt ("JobID", 0); } set { PlayerPrefs.SetInt ("JobID", value); } }
		public static string Name { get { return PlayerPrefs.GetString ("JobName", ""); } set { PlayerPrefs.SetString ("JobName", value); } }
		public static string From { get { return PlayerPrefs.GetString ("JobFrom", ""); } set { PlayerPrefs.SetString ("JobFrom", value); } }
		public static string To { get { return PlayerPrefs.GetString ("JobTo", ""); } set { PlayerPrefs.SetString ("JobTo", value); } }
		public static int Km { get { return PlayerPrefs.GetInt ("JobKm", 0); } set { PlayerPrefs.SetInt ("JobKm", value); } }
		public static float Reward { get { return PlayerPrefs.GetFloat ("JobReward", 0); } set { PlayerPrefs.SetFloat ("JobReward", value); } }
		/// <summary>
		/// Same string storage as Prefs.Time, under its own key "JobTime".
		/// </summary>
		public static long Time { get { return GetLong ("JobTime"); } set { PlayerPrefs.SetString ("JobTime", value.ToString ()); } }
	}

	/// <summary>
	/// Any stored nonzero int reads as true; the bool default is turned into 1 or 0 only for the
	/// missing-key case.
	/// </summary>
	static bool GetBool (string key, bool def) { return PlayerPrefs.GetInt (key, def ? 1 : 0) != 0; }
	static void SetBool (string key, bool value) { PlayerPrefs.SetInt (key, value ? 1 : 0); }

	static long GetLong (string key) {
		long value;
		// The fallback "0" covers a missing key, and a failed parse also gives 0, so reading never
		// throws.
		return long.TryParse (PlayerPrefs.GetString (key, "0"), out value) ? value : 0L;
	}

	/// <summary>
	/// Each component falls back to 0 on its own, so a partly written vector reads back with zeros
	/// in the missing axes.
	/// </summary>
	static Vector3 GetVector (string key) {
		return new Vector3 (PlayerPrefs.GetFloat (key + "X", 0), PlayerPrefs.GetFloat (key + "Y", 0), PlayerPrefs.GetFloat (key + "Z", 0));
	}

	static void SetVector (string key, Vector3 value) {
		PlayerPrefs.SetFloat (key + "X", value.x);
		PlayerPrefs.SetFloat (key + "Y", value.y);
		PlayerPrefs.SetFloat (key + "Z", value.z);
	}
}
