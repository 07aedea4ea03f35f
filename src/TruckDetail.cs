/*
 * Drives an upgrade preview screen for the current truck: SetTruck spawns a static copy of the
 * truck prefab, applies its saved colors and items, and marks each option as owned or priced.
 * ChangeColor, ChangeHeadColor, the Instiate* handlers and RemoveSelection then edit the preview
 * while keeping a running total of the cost of pending changes. ApplyChanges charges that total
 * and writes the selections to Prefs, and OnDisable restores the lighting and hides the preview.
 * All of these share the spawned truck, the selected* fields, the per-slot prices and the two
 * color flags, so SetTruck must run before any handler that touches truck.
 */
using UnityEngine;
using UnityEngine.UI;

public class TruckDetail: MonoBehaviour {
    /// <summary>
    /// Preview instance spawned under Assets/TruckDetail; null until SetTruck first runs, so the
    /// color and item handlers depend on it.
    /// </summary>
    private GameObject truck;
    /// <summary>
    /// Name of the truck the preview was built for; SetTruck compares it with Prefs.CurrentTruck to
    /// decide whether to rebuild or keep the pending edits.
    /// </summary>
    private string truckName = string.Empty;

    /// <summary>
    /// Sum of pending charges: 500 per changed color part plus the parsed price of each unbought
    /// item currently chosen.
    /// </summary>
    private float total = 0;

    /// <summary>
    /// Pending color choices; empty means no change, so ApplyChanges leaves the saved color as it
    /// is.
    /// </summary>
    private string selectedHeadColor = string.Empty;
    private string selectedBottomColor = string.Empty;

    // Light Dir reflection intencity, for scene display
    private float refIntencity;

    /// <summary>
    /// Whether the 500 color fee for each part is already in total, so repeated color clicks add it
    /// at most once.
    /// </summary>
    private bool bottomPriceAdded = false;
    private bool topPriceAdded = false;

    /// <summary>
    /// Item id shown in each slot, 0 for none; ApplyChanges saves these values, so a slot left at 0
    /// clears the saved item.
    /// </summary>
    private int selectedMiddle = 0;
    private int selectedBottom = 0;
    private int selectedTop = 0;

    /// <summary>
    /// Price of the item currently counted in total for each slot, subtracted again before a new
    /// item is priced or when the slot is cleared.
    /// </summary>
    private float TopPrice = 0;
    private float MiddlePrice = 0;
    private float BottomPrice = 0;

    public void SetTruck() {
        GameObject.Find("Assets").transform.Find("TruckDetail").gameObject.SetActive(true);
        // The previous intensity is saved so OnDisable can restore it.
        refIntencity = RenderSettings.reflectionIntensity;
        RenderSettings.reflectionIntensity = 1;

        // The preview is rebuilt only when the current truck differs from the one last shown;
        // otherwise the existing preview, selections and total are kept.
        if (truckName != Prefs.CurrentTruck) { 
            foreach(Transform child in GameObject.Find("Assets/TruckDetail").transform) {
                // Unity names instantiated objects with a "(Clone)" suffix, so this removes
                // earlier spawned trucks while leaving the camera and other fixed children.
                if(child.name.Contains("Clone")) {
                    Destroy(child.gameObject);
                }
            }

            truckName = Prefs.CurrentTruck;
            truck = Instantiate(Resources.Load("Truck/" + Prefs.CurrentTruck), GameObject.Find("Assets/TruckDetail").transform) as GameObject;

            // The physics, driving, damage, audio and helper parts are stripped so the prefab sits
            // still as a display model.
            truck.GetComponent<Rigidbody>().isKinematic = true;
            Destroy(truck.transform.Find("Wheel Colliders").gameObject);
            Destroy(truck.GetComponent<RCC_CarControllerV3>());
            Destroy(truck.GetComponent<TruckDamage>());
            Destroy(truck.GetComponent<Rigidbody>());
            Destroy(truck.transform.Find("PlayerTraffic").gameObject);
            Destroy(truck.transform.Find("Chassis/Head").Find("Interior").gameObject);
            Destroy(truck.transform.Find("Chassis").GetComponent<RCC_Chassis>()); 
            Destroy(truck.transform.Find("Chassis/Head").GetComponent<ConfigurableJoint>());
            Destroy(truck.transform.Find("Chassis/Head").GetComponent<Rigidbody>());
            Destroy(truck.transform.Find("Chassis/Shadow").gameObject);
            Destroy(truck.transform.Find("Sounds").gameObject);
            Destroy(truck.transform.Find("All Contact Particles").gameObject);
            Destroy(truck.transform.Find("All Audio Sources").gameObject);
            Destroy(truck.transform.Find("CameraPos").gameObject);
            Destroy(truck.transform.Find("Static").gameObject);
            Destroy(truck.transform.Find("COM").gameObject);

            truck.tag = "Untagged";
            int layer = LayerMask.NameToLayer("Upgrade");
            // The true argument includes inactive children, so every part of the model gets the
            // Upgrade layer and no tag.
            foreach(Transform trans in truck.GetComponentsInChildren<Transform>(true)) {
                trans.gameObject.layer = layer;
                trans.tag = "Untagged";
            }

            GameObject.Find("Assets/TruckDetail/Camera").GetComponent<MouseOrbit>().target = truck.transform;

            // "Grey" clears the detail texture; any other name loads the texture of that name from
            // Truck/Colors.
            if(Prefs.TruckBottomColor != "Grey") {
                truck.transform.Find("Chassis/Body").GetComponent<MeshRenderer>().material.SetTexture("_DetailAlbedoMap", Resources.Load("Truck/Colors/" + Prefs.TruckBottomColor) as Texture);
            } else {
                truck.transform.Find("Chassis/Body").GetComponent<MeshRenderer>().material.SetTexture("_DetailAlbedoMap", null);
            }

            if(Prefs.TruckTopColor != "Grey") {
                truck.transform.Find("Chassis/Head").GetComponent<MeshRenderer>().material.SetTexture("_DetailAlbedoMap", Resources.Load("Truck/Colors/" + Prefs.TruckTopColor) as Texture);
            } else {
                truck.transform.Find("Chassis/Head").GetComponent<MeshRenderer>().material.SetTexture("_DetailAlbedoMap", null);
            }

            selectedBottomColor = string.Empty;
            selectedHeadColor = string.Empty;

            // Clears the Selected markers in all three option lists; the Remove and Close children
            // are skipped because they have no Selected child.
            foreach(Transform item in transform.Find("Options/Top")) {
                if(item.name != "Remove" && item.name != "Close")
                    item.Find("Selected").gameObject.SetActive(false);
            }
            foreach(Transform item in transform.Find("Options/Middle")) {
                if(item.name != "Remove" && item.name != "Close")
                    item.Find("Selected").gameObject.SetActive(false);
            }
            foreach(Transform item in transform.Find("Options/Bottom")) {
                if(item.name != "Remove" && item.name != "Close")
                    item.Find("Selected").gameObject.SetActive(false);
            }

            // The selections are zeroed and then rebuilt from the saved items, so they start out
            // equal to what the truck already has.
            selectedMiddle = selectedBottom = selectedTop = 0;
            if(Prefs.TruckMiddleItem != 0) {
                InstiateItem(Prefs.TruckMiddleItem, "Middle");
            }

            if(Prefs.TruckBottomItem != 0) {
                InstiateItem(Prefs.TruckBottomItem, "Bottom");
            }

            if(Prefs.TruckTopItem != 0) {
                InstiateItem(Prefs.TruckTopItem, "Top");
            }

            // Prices and fees are reset after the saved items are placed, since InstiateItem does
            // not change total and those items are not charged again.
            bottomPriceAdded = false;
            topPriceAdded = false;

            TopPrice = 0;
            MiddlePrice = 0;
            BottomPrice = 0;
            total = 0;
            SetPrice();
        }

        // Runs on every open, even without a rebuild, so ownership labels follow purchases made
        // since the last visit.
        string[] arr = new string[] { "Middle", "Bottom", "Top" };
        for(int a = 0; a < arr.Length; a++) { 
            foreach(Transform item in transform.Find("Options/" + arr[a])) {
                // Every other child must be named by an integer item id, because int.Parse throws
                // on any other name.
                if(item.name != "Remove" && item.name != "Close") {
                    bool bought;

                    if(arr[a] == "Top") {
                        bought = Prefs.GetBoughtTopItem(truckName, int.Parse(item.name));
                    } else if(arr[a] == "Middle") {
                        bought = Prefs.GetBoughtMiddleItem(truckName, int.Parse(item.name));
                    } else {
                        bought = Prefs.GetBoughtBottomItem(truckName, int.Parse(item.name));
                    }

                    item.Find("Price").gameObject.SetActive(!bought);
                    item.Find("Owned").gameObject.SetActive(bought);
                }
            }
        }

        // The color panel is hidden for this one truck.
        if(truckName == "Renault") {
            transform.Find("Colors").gameObject.SetActive(false);
        } else {
            transform.Find("Colors").gameObject.SetActive(true);
        }

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Nothing is saved or charged when the balance is below total; only the NoMoney panel is
    /// shown.
    /// </summary>
    public void ApplyChanges() {
        if(Prefs.Money < total) {
            transform.Find("NoMoney").gameObject.SetActive(true);
        } else {
            if(selectedBottomColor != string.Empty) {
                Prefs.TruckBottomColor = selectedBottomColor;
            }

            if(selectedHeadColor != string.Empty) {
                Prefs.TruckTopColor = selectedHeadColor;
            }

            // Each chosen item is both equipped and recorded as bought, so a later visit shows it
            // as owned and InstiateTop and its peers price it at 0.
            if(selectedMiddle != 0) {
                Prefs.TruckMiddleItem = selectedMiddle;
                Prefs.SetBoughtMiddleItem(truckName, selectedMiddle);
            } else {
                Prefs.TruckMiddleItem = 0;
            }

            if(selectedBottom != 0) {
                Prefs.TruckBottomItem = selectedBottom;
                Prefs.SetBoughtBottomItem(truckName, selectedBottom);
            } else {
                Prefs.TruckBottomItem = 0;
            }

            if(selectedTop != 0) {
                Prefs.TruckTopItem = selectedTop;
                Prefs.SetBoughtTopItem(truckName, selectedTop);
            } else {
                Prefs.TruckTopItem = 0;
            }

            Camera.main.GetComponent<Init>().SetUpgrade();
            GameObject.Find("Assets/TruckDetail").gameObject.SetActive(false);

            // Money is taken only after the prefs are written, and the same amount is added to
            // MoneySpent.
            Prefs.Money -= total;
            Prefs.MoneySpent += total;

            transform.parent.parent.Find("Navigation/Panel/Profile/Panel/Balance").GetComponent<Text>().text = TsTools.MoneyStr(Prefs.Money);

            // Pending state is cleared after saving so that a reopen of the same truck starts from
            // zero cost.
            total = 0;
            SetPrice();
            selectedHeadColor = string.Empty;
            selectedBottomColor = string.Empty;
            // Deactivating this object triggers OnDisable, which also hides the 3D preview and
            // restores the reflection intensity.
            gameObject.SetActive(false);

            bottomPriceAdded = false;
            topPriceAdded = false;

            TopPrice = 0;
            MiddlePrice = 0;
            BottomPrice = 0;
        }
    }

    /// <summary>
    /// Runs whenever the panel is disabled, whether by ApplyChanges or by outside code, so lighting
    /// is restored either way.
    /// </summary>
    void OnDisable() {
        RenderSettings.reflectionIntensity = refIntencity;
        GameObject.Find("Assets").transform.Find("TruckDetail").gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Changes the body color of the preview; the fee depends only on whether the choice differs
    /// from the saved color.
    /// </summary>
    public void ChangeColor(string color) {
        if(color != "Grey") {
            truck.transform.Find("Chassis/Body").GetComponent<MeshRenderer>().material.SetTexture("_DetailAlbedoMap", Resources.Load("Truck/Colors/" + color) as Texture);
        } else {
            truck.transform.Find("Chassis/Body").GetComponent<MeshRenderer>().material.SetTexture("_DetailAlbedoMap", null);
        }

        selectedBottomColor = color;

        // Example: saved Red, choose Blue adds 500, then Green adds nothing, then Red subtracts
        // 500 and clears the flag.
        if(Prefs.TruckBottomColor != selectedBottomColor) {
            if(!bottomPriceAdded) total += 500;
            bottomPriceAdded = true;
        } else if(bottomPriceAdded) {
            total -= 500;
            bottomPriceAdded = false;
        }

        SetPrice();
    }

    /// <summary>
    /// Same flow as ChangeColor, for the head part and the saved top color.
    /// </summary>
    public void ChangeHeadColor(string color) {
        if(color != "Grey") {
            truck.transform.Find("Chassis/Head").GetComponent<MeshRenderer>().material.SetTexture("_DetailAlbedoMap", Resources.Load("Truck/Colors/" + color) as Texture);
        } else {
            truck.transform.Find("Chassis/Head").GetComponent<MeshRenderer>().material.SetTexture("_DetailAlbedoMap", null);
        }

        selectedHeadColor = color;

        if(Prefs.TruckTopColor != selectedHeadColor) {
            if(!topPriceAdded) total += 500;
            topPriceAdded = true;
        } else if(topPriceAdded) {
            total -= 500;
            topPriceAdded = false;
        }

        SetPrice();
    }

    /// <summary>
    /// Both the apply button text and the confirmation text are refreshed from total.
    /// </summary>
    private void SetPrice() {
        transform.Find("Apply/Text").GetComponent<Text>().text = "需支付的金钱 : " + TsTools.MoneyStr(total);
        transform.Find("Sure/Bg/Text").GetComponent<Text>().text = "你确定吗？是否要为应用更改 " + TsTools.MoneyStr(total) + " ?";
    }

    /// <summary>
    /// Replaces whatever model sits in the slot's mount point, then places the new one with the
    /// offset stored for this truck and item.
    /// </summary>
    public void InstiateItem(int item, string type) {
        // Top items mount under Chassis/Head/Upgrade/Top, the other slots under
        // Chassis/Upgrade/<type>.
        foreach(Transform child in truck.transform.Find("Chassis/" + (type == "Top" ? "Head/" : string.Empty) + "Upgrade/" + type).transform) {
            Destroy(child.gameObject);
        }

        GameObject obj = Instantiate(Resources.Load("Truck/Upgrade/" + type + "/" + item), truck.transform.Find("Chassis/" + (type == "Top" ? "Head/" : string.Empty) + "Upgrade/" + type).transform) as GameObject;
        int layer = LayerMask.NameToLayer("Upgrade");
        foreach(Transform trans in obj.GetComponentsInChildren<Transform>(true)) {
            trans.gameObject.layer = layer;
        }

        // The selection is recorded only when a position entry matches both the truck and the
        // item; with no match the model stays at its default transform and the slot field is left
        // unchanged.
        foreach(Custom.UpgradePos posit in (type == "Top") ? Custom.TopItemsPos : ((type == "Middle") ? Custom.MiddleItemsPos : Custom.BottomItemsPos)) {
            if(posit.truck == Prefs.CurrentTruck && item == posit.item) {
                obj.transform.localPosition = posit.pos;
                obj.transform.localRotation = Quaternion.Euler(posit.rot);
                obj.transform.localScale = posit.scale;

                if(type == "Bottom") {
                    selectedBottom = item;
                } else if(type == "Middle") {
                    selectedMiddle = item;
                } else if(type == "Top") {
                    selectedTop = item;
                }
                break;
            }
        }

        foreach(Transform itemo in transform.Find("Options/" + type)) {
            if(itemo.name != "Remove" && itemo.name != "Close")
                itemo.Find("Selected").gameObject.SetActive(false);
        }

        // Highlights the chosen option and shows the slot's Remove button.
        transform.Find("Options/" + type + "/" + item + "/Selected").gameObject.SetActive(true);
        transform.Find("Options/" + type + "/Remove").gameObject.SetActive(true);
    }

    /// <summary>
    /// Handler for a top option: places the model, then swaps the slot's previous price out of
    /// total.
    /// </summary>
    public void InstiateTop(int item) {
        InstiateItem(item, "Top");

        if(!Prefs.GetBoughtTopItem(truckName, item)) {
            if(TopPrice != 0) total -= TopPrice;
            // The price is read from the option's label; for example "$1,500" becomes "1500" and
            // then 1500, and a dot is stripped too, so "1.500" also gives 1500.
            string str = transform.Find("Options/Top/" + item + "/Price").GetComponent<Text>().text;
            str = str.Trim().Replace(",", string.Empty).Replace(".", string.Empty).Replace("$", string.Empty).Replace("€", string.Empty);
            TopPrice = float.Parse(str);
            total += TopPrice;
            SetPrice();
        } else {
            // An item already bought costs nothing, so only the earlier price for this slot is
            // taken back out.
            if(TopPrice != 0) total -= TopPrice;
            TopPrice = 0;
            SetPrice();
        }
    }

    /// <summary>
    /// Same pricing flow as InstiateTop, for the middle slot.
    /// </summary>
    public void InstiateMiddle(int item) {
        InstiateItem(item, "Middle");

        if(!Prefs.GetBoughtMiddleItem(truckName, item)) {
            if(MiddlePrice != 0) total -= MiddlePrice;
            string str = transform.Find("Options/Middle/" + item + "/Price").GetComponent<Text>().text;
            str = str.Trim().Replace(",", string.Empty).Replace(".", string.Empty).Replace("$", string.Empty).Replace("€", string.Empty);
            MiddlePrice = float.Parse(str);
            total += MiddlePrice;
            SetPrice();
        } else {
            if(MiddlePrice != 0) total -= MiddlePrice;
            MiddlePrice = 0;
            SetPrice();
        }
    }

    /// <summary>
    /// Same pricing flow as InstiateTop, for the bottom slot.
    /// </summary>
    public void InstiateBottom(int item) {
        InstiateItem(item, "Bottom");

        if(!Prefs.GetBoughtBottomItem(truckName, item)) {
            if(BottomPrice != 0) total -= BottomPrice;
            string str = transform.Find("Options/Bottom/" + item + "/Price").GetComponent<Text>().text;
            str = str.Trim().Replace(",", string.Empty).Replace(".", string.Empty).Replace("$", string.Empty).Replace("€", string.Empty);
            BottomPrice = float.Parse(str);
            total += BottomPrice;
            SetPrice();
        } else {
            if(BottomPrice != 0) total -= BottomPrice;
            BottomPrice = 0;
            SetPrice();
        }
    }

    /// <summary>
    /// Refunds the slot's price from total and clears its highlights; an unknown type leaves
    /// selected at 0 and changes no price.
    /// </summary>
    public void RemoveSelection(string type) {
        int selected = 0;
        if(type == "Bottom") {
            if(BottomPrice != 0) total -= BottomPrice;
            BottomPrice = 0;
            selected = selectedBottom;
        } else if(type == "Middle") {
            if(MiddlePrice != 0) total -= MiddlePrice;
            MiddlePrice = 0;
            selected = selectedMiddle;
        } else if(type == "Top") {
            if(TopPrice != 0) total -= TopPrice;
            TopPrice = 0;
            selected = selectedTop;
        }

        SetPrice();

        foreach(Transform itemo in transform.Find("Options/" + type)) {
            if(itemo.name != "Remove" && itemo.name != "Close")
                itemo.Find("Selected").gameObject.SetActive(false);
        }

        // The mounted model is destroyed only when a selection existed, and the slot id is then
        // set to 0 so ApplyChanges clears the saved item.
        if(selected != 0) {
            foreach(Transform child in truck.transform.Find("Chassis/" + (type == "Top" ? "Head/" : string.Empty) + "Upgrade/" + type).transform) {
                Destroy(child.gameObject);
            }

            if(type == "Bottom") {
                selectedBottom = 0;
            } else if(type == "Middle") {
                selectedMiddle = 0;
            } else if(type == "Top") {
                selectedTop = 0;
            }
        }

        transform.Find("Options/" + type + "/Remove").gameObject.SetActive(false);
    }
}
