using UnityEngine;

// The mobile controls on UI/Controls (the game's own version).
public class RCC_MobileButtons : MonoBehaviour {

	public float sensitivity = 1f;
	// Cruise-control throttle, set by DashboardButtons.
	public float ccInput;
	public RCC_CarControllerV3 carController;

	void Start () {
		SetController ();
		ChangeController (Prefs.Controller);
	}

	// Re-finds the player truck after a hitch or a truck swap.
	public void SetController () {
		carController = FindObjectOfType<RCC_CarControllerV3> ();
	}

	// 0 buttons, 1 tilt, 2 steering wheel.
	public void ChangeController (int controller) {
		Prefs.Controller = controller;
		Transform wheel = transform.Find ("SteeeringWheel");
		if (wheel)
			wheel.gameObject.SetActive (controller == 2);
	}
}
