/*
 * Reacts to a player vehicle entering or leaving this trigger zone, matching the zone's GameObject
 * name against the current job in Prefs. A collider counts only when its parent is tagged Player
 * and an RCC_CarControllerV3 sits above it. Entering hides the truck's guide arrow and, if the job
 * ends here and the trailer is attached, shows the Autopark panel wired to AutoPark(true). Leaving
 * the job's origin without the trailer points the arrow at the trailer, and leaving any zone with
 * the trailer attached hides the panel.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DeliverArea : MonoBehaviour
{
    private void OnTriggerEnter(Collider collider)
    {
        if (collider.transform.parent.tag != "Player" || collider.transform.GetComponentInParent<RCC_CarControllerV3>() == null)
            return;

        GameObject.Find("Truck").transform.Find("Arrow").gameObject.SetActive(false);
        if (Prefs.Job.JobID != 0 && Prefs.Job.To == this.name && Prefs.IsTrailerContacted)
        {
            GameObject.Find("UI").transform.Find("Autopark").gameObject.SetActive(true);
            GameObject.Find("UI").transform.Find("JobDone").GetComponent<JobFunctions>().ShowParkUi("button");
            GameObject.Find("UI").transform.Find("Autopark").GetComponent<Animation>().Play();
            // Clearing first stops repeated entries from stacking handlers that would each call
            // AutoPark.
            GameObject.Find("UI").transform.Find("Autopark/Bg/Button").GetComponent<Button>().onClick.RemoveAllListeners();
            GameObject.Find("UI").transform.Find("Autopark/Bg/Button").GetComponent<Button>().onClick.AddListener(() => GameObject.Find("UI").transform.Find("JobDone").GetComponent<JobFunctions>().AutoPark(true));
        }
    }

    private void OnTriggerExit(Collider collider)
    {
        if (collider.transform.parent.tag != "Player" || collider.transform.GetComponentInParent<RCC_CarControllerV3>() == null)
            return;
        if (Prefs.Job.JobID != 0 && !Prefs.IsTrailerContacted && Prefs.Job.From == this.name)
        {
            // The arrow rides on the truck's Chassis/Head while turning to face the Trailer-tagged
            // object.
            GameObject.Find("Truck").transform.Find("Arrow").GetComponent<UnityStandardAssets.Cameras.LookatTarget>().SetTarget(GameObject.FindWithTag("Trailer").transform);
            GameObject.Find("Truck").transform.Find("Arrow").GetComponent<UnityStandardAssets.Utility.FollowTarget>().target = collider.transform.GetComponentInParent<RCC_CarControllerV3>().transform.Find("Chassis/Head");
            GameObject.Find("Truck").transform.Find("Arrow").gameObject.SetActive(true);
        }
        else
        {
            if (Prefs.Job.JobID == 0 || !Prefs.IsTrailerContacted)
                return;

            GameObject.Find("UI").transform.Find("Autopark").gameObject.SetActive(false);
            GameObject.Find("UI").transform.Find("Autopark/Bg/Button").GetComponent<Button>().onClick.RemoveAllListeners();
        }
    }
}
