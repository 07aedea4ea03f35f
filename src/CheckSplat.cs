/*
 * Gives objects on layer 10 that carry a SplatChange that component's material array while they
 * are inside this trigger, and the single grass material after they leave.
 */
using UnityEngine;

public class CheckSplat : MonoBehaviour
{
	public Material grass;

	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.layer == 10 && other.gameObject.GetComponent<SplatChange>())
		{
			other.gameObject.GetComponent<MeshRenderer>().sharedMaterials = other.gameObject.GetComponent<SplatChange>().materials;
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.gameObject.layer == 10 && other.gameObject.GetComponent<SplatChange>())
		{
			other.gameObject.GetComponent<MeshRenderer>().sharedMaterial = grass;
		}
	}
}
