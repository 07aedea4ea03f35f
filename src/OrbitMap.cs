using UnityEngine;

// The job board's mini-map: places the map camera above the point JobList chose.
public class OrbitMap : MonoBehaviour {

	public Camera mapCamera;
	// Height above the map (zoom) and pan in map units, offset from the map's origin.
	public float distance = 70f;
	public float m_orbitX;
	public float m_orbitY;

	void LateUpdate () {
		if (!mapCamera)
			return;
		mapCamera.transform.position = new Vector3 (m_orbitX + 17000f, distance, m_orbitY + 332f);
		mapCamera.transform.rotation = Quaternion.Euler (90, 0, 0);
	}
}
