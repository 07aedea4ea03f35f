/*
 * Shows the ConnectTrailer control while a collider named ConnectCollider overlaps this trigger,
 * and hides it when that collider leaves.
 */
using UnityEngine;

public class ConnectCollider : MonoBehaviour
{
    GameObject connectTrailerButton;

    void Start()
    {
        // The button is looked up once, so UI/Controls must exist when Start runs.
        connectTrailerButton = GameObject.Find("UI/Controls").transform.Find("ConnectTrailer").gameObject;
    }

    void OnTriggerEnter(Collider collider)
    {
        if (collider.name == "ConnectCollider")
        {
            connectTrailerButton.SetActive(true);
        }
    }

	void OnTriggerExit(Collider collider)
	{
		if (collider.name == "ConnectCollider")
		{
			connectTrailerButton.SetActive(false);
		}
	}
}
