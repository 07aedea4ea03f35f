using UnityEngine;

// The customisation preview camera: circles the preview truck.
public class MouseOrbit : MonoBehaviour {

	public Transform target;
	public float distance = 10f;
	public float height = 3f;
	// Degrees per second.
	public float speed = 10f;

	float angle;

	void LateUpdate () {
		if (!target)
			return;
		angle += speed * Time.deltaTime;
		transform.position = target.position + Quaternion.Euler (0, angle, 0) * new Vector3 (0, height, -distance);
		transform.LookAt (target);
	}
}
