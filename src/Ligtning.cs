using UnityEngine;

// The lightning of the rain; WeatherTs eases rainIntensity (0..1). The flash is drawn by its renderer.
public class Ligtning : MonoBehaviour {

	public float rainIntensity;
}
