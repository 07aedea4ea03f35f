using UnityEngine;

// Sits on each road and junction piece of the Navigation prefab: the routes that use the piece.
public class NavigationPath : MonoBehaviour {

	// False when the piece's spline runs against the driving direction.
	public bool IsArrowsStraight = true;
	public Navigate[] NavigateTo = new Navigate[0];

	[System.Serializable]
	public class Navigate {
		public Custom.Cities From;
		public Custom.Cities[] To;
	}
}
