/*
 * Exposes an editable array of materials on a component, without behaviour.
 */
using UnityEngine;

public class SplatChange : MonoBehaviour {

	public Material[] materials;
}
