using UnityEngine;

// The main camera's view of the player truck. Init switches it off during the intro.
public class VehicleCameraController : MonoBehaviour {

	// The number is what the camera button shows as "n/3"; a stored 0 counts as TruckBack.
	public enum CameraMode { INSIDE = 1, TruckTop = 2, TruckBack = 3 }

	public CameraMode mode = CameraMode.TruckBack;
	public CameraMode[] m_cameraModes = { CameraMode.TruckBack, CameraMode.INSIDE, CameraMode.TruckTop };
	public CameraMouseOrbit mouseOrbit = new CameraMouseOrbit ();
	public float height = 3f;
	// TruckTop is a higher and farther orbit than TruckBack.
	public float topHeight = 9f;
	public float topDistance = 6f;
	public float followSpeed = 4f;

	Transform target;
	Quaternion orbit = Quaternion.identity;

	void Awake () {
		mode = System.Array.IndexOf (m_cameraModes, (CameraMode)Prefs.Camera) < 0 ? CameraMode.TruckBack : (CameraMode)Prefs.Camera;
		SetInside ();
	}

	void OnEnable () {
		// Starts from wherever the camera is looking, so the hand-over from the intro is smooth.
		orbit = Quaternion.Euler (0, transform.eulerAngles.y, 0);
	}

	public void NextCameraMode () {
		mode = m_cameraModes[(System.Array.IndexOf (m_cameraModes, mode) + 1) % m_cameraModes.Length];
		SetInside ();
	}

	// Re-targets the player truck, e.g. after TruckList swapped the prefab.
	public void SetCamera () {
		RCC_CarControllerV3 car = FindObjectOfType<RCC_CarControllerV3> ();
		target = car ? car.transform : null;
	}

	void LateUpdate () {
		if (!target)
			SetCamera ();
		if (!target)
			return;

		if (mode == CameraMode.INSIDE) {
			Transform pos = target.Find ("CameraPos") ? target.Find ("CameraPos") : target;
			transform.position = pos.position;
			transform.rotation = pos.rotation;
			return;
		}

		bool top = mode == CameraMode.TruckTop;
		float distance = mouseOrbit.distance + mouseOrbit._distance + (top ? topDistance : 0);
		orbit = Quaternion.Slerp (orbit, Quaternion.Euler (0, target.eulerAngles.y, 0), Time.deltaTime * followSpeed);
		transform.position = target.position + orbit * new Vector3 (0, top ? topHeight : height, -distance);
		transform.LookAt (target);
	}

	// Init and the dashboard show the inside labels while the view is INSIDE.
	void SetInside () {
		bool inside = mode == CameraMode.INSIDE;
		Init init = GetComponent<Init> ();
		if (init)
			init.isInside = inside;
		RCC_DashboardInputs inputs = FindObjectOfType<RCC_DashboardInputs> ();
		if (inputs)
			inputs.isInside = inside;
	}
}

// Orbit settings of the follow camera.
[System.Serializable]
public class CameraMouseOrbit {

	public float distance = 10f;
	// Extra follow distance while a trailer is hitched; _distance holds it or 0 (SetTrailer).
	public float trailerDistance = 8f;
	public float _distance;
	// The _ speeds are the plain ones times the resolution divisor (Init.SetResolution).
	public float horizontalSpeed = 1f;
	public float _horizontalSpeed = 1f;
	public float verticalSpeed = 1f;
	public float _verticalSpeed = 1f;

	public void SetTrailer () {
		_distance = Prefs.IsTrailerContacted && GameObject.FindWithTag ("Trailer") != null ? trailerDistance : 0;
	}
}
