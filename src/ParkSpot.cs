using UnityEngine;

// On the ParkSpot prefab root, whose trigger BoxCollider marks the spot. A hitched trailer at rest
// inside it finishes the job with the parking bonus; one parked the wrong way round is told so.
public class ParkSpot : MonoBehaviour {

	public float maxSpeed = 0.5f;
	public float minDot = 0.9f;

	bool parked;
	bool wrong;

	void Update () {
		GameObject trailer = GameObject.FindWithTag ("Trailer");
		if (parked || !Prefs.IsTrailerContacted || trailer == null)
			return;

		Rigidbody body = trailer.GetComponent<Rigidbody> ();
		bool inside = GetComponent<BoxCollider> ().bounds.Contains (trailer.transform.position) && (body == null || body.velocity.magnitude < maxSpeed);
		float dot = Vector3.Dot (trailer.transform.forward, transform.forward);

		if (inside && dot > minDot) {
			parked = true;
			JobDone ().AutoPark (false);
		} else if (inside && dot < -minDot && !wrong) {
			JobDone ().ShowParkUi ("wrong");
		}
		wrong = inside && dot < -minDot;
	}

	JobFunctions JobDone () {
		return GameObject.Find ("UI").transform.Find ("JobDone").GetComponent<JobFunctions> ();
	}
}
