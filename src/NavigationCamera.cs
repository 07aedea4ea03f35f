using UnityEngine;

// The top-down navigation map camera: above the truck, turning with it.
public class NavigationCamera : MonoBehaviour {

	public Transform target;
	public float height = 100f;

	void LateUpdate () {
		if (!target)
			return;
		transform.position = target.position + new Vector3 (0, height, 0);
		transform.rotation = Quaternion.Euler (90, target.eulerAngles.y, 0);
	}
}
