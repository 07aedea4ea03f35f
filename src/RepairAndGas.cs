/*
 * Runs a repair or refuelling station. When a PlayerTraffic collider enters, it opens the shared
 * RepairGas panel, rewires its Pay and Watch buttons to this station, and shows a cost scaled by
 * price. Pay calls Repair(false) or Gas(false), which charge money. Watch requests a video naming
 * RepairService or GasService, which call the same methods with true and charge nothing. Both set
 * Prefs.TruckDamage or Prefs.Fuel to 1, fill the dashboard gauge and show a message that
 * HideMessage hides after three seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RepairAndGas : MonoBehaviour
{
    /// <summary>
    /// A Type of "Repair" selects repairing; any other value, including empty, selects refuelling.
    /// </summary>
    public string Type = string.Empty;
    /// <summary>
    /// This multiplies the base rates of 500 for repair and 800 for fuel.
    /// </summary>
    public float price = 1;

    /// <summary>
    /// This blocks repeated enter events from rebuilding the panel until the player exits.
    /// </summary>
    bool hasEntered = false;

    void OnTriggerEnter (Collider c) 
    {
        if (c.tag == "PlayerTraffic" && !hasEntered)
        { 
            hasEntered = true;
            GameObject.Find("UI").transform.Find("RepairGas").gameObject.SetActive (true); 
            GameObject.Find("UI/RepairGas/Bg/Watch/Text").GetComponent<Text>().text = "观看视频";
            GameObject.Find("UI/RepairGas/Bg/Watch/").GetComponent<Button> ().interactable = true;

            if (Type == "Repair")
            {
                // Listeners are cleared before adding so the shared buttons call only this
                // station.
                GameObject.Find("UI/RepairGas/Bg/Pay").GetComponent<Button>().onClick.RemoveAllListeners();
                GameObject.Find("UI/RepairGas/Bg/Pay").GetComponent<Button>().onClick.AddListener(() => Repair(false));
                GameObject.Find("UI/RepairGas/Bg/Watch").GetComponent<Button>().onClick.RemoveAllListeners();
                GameObject.Find("UI/RepairGas/Bg/Watch").GetComponent<Button>().onClick.AddListener(() => ADManager.Instance.ShowVideo ("Repair", "DashBoard", "RepairService"));

                // Cost grows as TruckDamage falls below 1, the fully repaired value: with damage
                // 0.6 and price 1, (1-0.6)*500 = 200, truncated to an int.
                int cost = (int)((1 - Prefs.TruckDamage) * (price * 500));
                GameObject.Find ("UI/RepairGas/Bg/Pay/Text").GetComponent<Text> ().text = "支付 " + cost.MoneyStr();
                // Pay works only while the money covers the cost.
                GameObject.Find("UI/RepairGas/Bg/Pay").GetComponent<Button>().interactable = Prefs.Money >= cost;
                GameObject.Find ("UI/RepairGas/Bg/Text").GetComponent<Text> ().text = "你想修卡车吗？这要花很多钱 " + cost.MoneyStr() + " \r\n\r\n 或者，你可以观看广告视频 或者 <color=#008000ff>免费</color> 修理";
            }
            else
            {
                // Prefs.Fuel is first synced from the dashboard gauge fill, so the cost matches
                // the displayed level.
                Prefs.Fuel = GameObject.Find("UI/DashBoard/Fuel/Radial").GetComponent<Image>().fillAmount;

                GameObject.Find("UI/RepairGas/Bg/Pay").GetComponent<Button>().onClick.RemoveAllListeners();
                GameObject.Find("UI/RepairGas/Bg/Pay").GetComponent<Button>().onClick.AddListener(() => Gas(false));
                GameObject.Find("UI/RepairGas/Bg/Watch").GetComponent<Button>().onClick.RemoveAllListeners();
                GameObject.Find("UI/RepairGas/Bg/Watch").GetComponent<Button>().onClick.AddListener(() => ADManager.Instance.ShowVideo("Service", "DashBoard", "GasService"));

                // With fuel 0.25 and price 2, cost is 0.75*1600 = 1200, and the litres shown are
                // cost/price = 600.
                int cost = (int)((1 - Prefs.Fuel) * (price * 800));
                GameObject.Find ("UI/RepairGas/Bg/Pay/Text").GetComponent<Text> ().text = "支付 " + cost.MoneyStr();
                GameObject.Find("UI/RepairGas/Bg/Pay").GetComponent<Button>().interactable = Prefs.Money >= cost;
                GameObject.Find("UI/RepairGas/Bg/Text").GetComponent<Text>().text = "你想给你的卡车加油吗?\n\n 所需燃料 : " + (int)(cost / price) + " L\n总成本 : " + cost.MoneyStr() + " \r\n\r\n 或者，你也可以观看广告视频 <color=#008000ff>免费</color> 加油";
            }
        }
    }
    /// <summary>
    /// Only the player leaving hides the panel.
    /// </summary>
    void OnTriggerExit (Collider other) 
    {
        if (other.tag != "PlayerTraffic")
            return;
        // Clearing the flag lets the next entry reopen the panel.
        hasEntered = false; 
        GameObject.Find("UI").transform.Find("RepairGas").gameObject.SetActive (false);
    }
    public void GasService()
    {
        Gas(true);
    }
    public void RepairService()
    {
        Repair(true);
    }
    /// <summary>
    /// The cost is recomputed from Prefs.TruckDamage at call time, so it equals the shown price
    /// only if damage is unchanged since the panel opened.
    /// </summary>
    public void Repair (bool isRewarded)
    {
        GameObject.Find("UI/DashBoard/TruckDamage/Radial").GetComponent<Image>().fillAmount = 1;
        GameObject.Find("UI/RepairGas").gameObject.SetActive(false);
        if (!isRewarded)
        {
            int cost = (int)((1 - Prefs.TruckDamage) * (price * 500));
            Prefs.Money -= cost;
            Prefs.MoneySpent += cost;
        }
        Prefs.TruckDamage = 1;

        GameObject.Find("UI/DashBoard/TruckDamage/Message/Image/Text").GetComponent<Text>().text = "卡车\r\n修复！";
        GameObject.Find("UI/DashBoard/TruckDamage/Message").gameObject.SetActive(true);
        // The coroutine runs on this component and hides the message after three seconds.
        StartCoroutine(HideMessage("Repair"));
    }
    public void Gas (bool isRewarded)
    {
        GameObject.Find("UI/DashBoard/Fuel/Radial").GetComponent<Image>().fillAmount = 1;
        GameObject.Find("UI/RepairGas").gameObject.SetActive(false);
        if (!isRewarded)
        {
            // Uses the Prefs.Fuel value synced from the gauge when the panel opened.
            int cost = (int)((1 - Prefs.Fuel) * (price * 800));
            Prefs.Money -= cost;
            Prefs.MoneySpent += cost;
        }

        Prefs.Fuel = 1;
        GameObject.Find("UI/DashBoard/Fuel/Message").gameObject.SetActive(true);
        GameObject.Find("UI/DashBoard/Fuel/Message/Image/Text").GetComponent<Text>().text = "卡车\r\n加油！";
        StartCoroutine(HideMessage("Fuel"));
    }

    /// <summary>
    /// Any Type other than "Repair" hides the fuel message.
    /// </summary>
    IEnumerator HideMessage(string Type)
    {
        yield return new WaitForSeconds(3);
        if (Type == "Repair")
        {
            GameObject.Find("UI/DashBoard/TruckDamage/Message").gameObject.SetActive(false);
        }
        else
        {
            GameObject.Find("UI/DashBoard/Fuel/Message").gameObject.SetActive(false);
        }
    }
}
