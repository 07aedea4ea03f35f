using UnityEngine;

// On UI/Pause. The music clip, also played on the job-done screen.
public class MenuEnable : MonoBehaviour {

	public AudioClip song;
}
