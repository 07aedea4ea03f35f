using UnityEngine;

// The on-screen steering wheel.
public class SteeringWheel : MonoBehaviour {

	public float sensitivity = 1f;

	// After a resolution or sensitivity change. Init stored the first-run position at native
	// resolution, so it is divided by the resolution divisor.
	public void SetChanges () {
		if (PlayerPrefs.GetFloat ("steerx", 0) != 0) {
			RectTransform rect = GetComponent<RectTransform> ();
			rect.position = new Vector3 (PlayerPrefs.GetFloat ("steerx", 0) / Prefs.Resolution, PlayerPrefs.GetFloat ("steery", 0) / Prefs.Resolution, rect.position.z);
		}
		sensitivity = Prefs.Sensitivity;
	}
}
