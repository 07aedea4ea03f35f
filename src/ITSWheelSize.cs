/*
 * Draws a yellow wire sphere in the editor matching the WheelCollider's radius.
 */
using UnityEngine;

public class ITSWheelSize : MonoBehaviour {

	void OnDrawGizmos () {
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere (transform.position, transform.GetComponent<WheelCollider> ().radius);
	}

}
