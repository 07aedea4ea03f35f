/*
 * Builds a still display of the current truck and job trailer in the background scene, fills the
 * header with the player name and level, and sets up the leaderboard and graphics quality. Awake
 * creates both vehicles and strips their driving and physics parts. It animates chosen wheels,
 * sizes the render texture from the stored screen size, then applies paint and upgrade parts
 * through SetUpgrade. Start loads the player-centred leaderboard and avatar when the social user
 * is authenticated, then runs SetQuality. Leaderboard rows are built through two chained Social
 * callbacks, LoadScores then LoadUsers, and lastLeaderBoard remembers the view shown so that
 * choosing it again does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class WelcomeInit : MonoBehaviour {

    /// <summary>
    /// Controller given to the Animator added on each chosen truck and trailer wheel model.
    /// </summary>
    public RuntimeAnimatorController spin;
    public RenderTexture rt;
    /// <summary>
    /// Display copy of the current truck, set in Awake and reused by SetUpgrade, which therefore
    /// must run after Awake.
    /// </summary>
    private GameObject truck;
    /// <summary>
    /// Row prefab, cloned once per shown score in SetLeaderList.
    /// </summary>
    public GameObject user;
    /// <summary>
    /// Row background sprite used for the local player's own score.
    /// </summary>
    public Sprite selected;
    /// <summary>
    /// Starts as "Me" because Start loads that view first; ChangeLeaderBoard compares against it to
    /// skip reloading the view already shown.
    /// </summary>
    private string lastLeaderBoard = "Me";
    #region Awake

    private void Awake() {
        AudioListener.volume = Prefs.Audio;
        // The prefab path comes from Prefs.CurrentTruck and the clone is parented under Bg; the
        // steps below remove controller, damage, physics, interior, sound and particle parts so it
        // stays a still model.
        truck = Instantiate(Resources.Load("Truck/" + Prefs.CurrentTruck), GameObject.Find("Bg").transform) as GameObject;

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
        Destroy(truck.transform.Find("Sounds").gameObject);
        Destroy(truck.transform.Find("All Contact Particles").gameObject);
        Destroy(truck.transform.Find("All Audio Sources").gameObject);
        // Only wheel models named FL and RL get an Animator with the spin controller; the rest
        // stay still.
        foreach (Transform t in truck.transform.Find("Wheel Models")) {
            if (t.name == "FL" || t.name == "RL") {
                t.gameObject.AddComponent<Animator>();
                t.gameObject.GetComponent<Animator>().runtimeAnimatorController = spin;
            }
        }

        string jobTrailer = Prefs.Job.Name;
        // An empty job name falls back to the Container trailer prefab.
        GameObject trailer = Instantiate(Resources.Load("Trailer/" + (jobTrailer != string.Empty ? jobTrailer : "Container")), GameObject.Find("Bg").transform) as GameObject;
        Destroy(trailer.transform.Find("Wheel Colliders").gameObject);
        trailer.GetComponent<Rigidbody>().isKinematic = true;
        Destroy(trailer.GetComponent<RCC_TruckTrailer>());
        Destroy(trailer.GetComponent<ConfigurableJoint>());
        Destroy(trailer.GetComponent<Rigidbody>());

        // cn is the truck hitch in world space and pos is the trailer hitch in trailer space; the
        // trailer is placed at cn plus that offset, with its height made positive and turned by
        // the trailer's yaw minus 180 degrees.
        Vector3 cn = truck.transform.Find("Static/ConnectPoint").transform.position;
        Vector3 pos = trailer.transform.Find("Static/ConnectPoint").localPosition;
        trailer.transform.position = cn + Quaternion.Euler(0, trailer.transform.eulerAngles.y - 180, 0) * new Vector3(0, Mathf.Abs(pos.y), pos.z);
        // Resets local x and y to the Bg origin and keeps only the computed z, so the trailer
        // lines up behind the truck along one axis.
        trailer.transform.localPosition = new Vector3(0, 0, trailer.transform.localPosition.z);

        foreach (Transform t in trailer.transform.Find("Wheel Models")) {
            if (t.name == "LF" || t.name == "LM" || t.name == "LR") {
                t.gameObject.AddComponent<Animator>();
                t.gameObject.GetComponent<Animator>().runtimeAnimatorController = spin;
            }
        }




        //设置背景尺寸
        if (PlayerPrefs.GetInt("width", 0) == 0) {
            // Reached only while the stored width is 0: the current screen size and a fixed set of
            // default string entries are written once.
            PlayerPrefs.SetInt("width", Screen.width);
            PlayerPrefs.SetInt("height", Screen.height);
            PlayerPrefs.SetString("sdm33433clrmrikelmRenault", "Yellow");
            PlayerPrefs.SetString("sdm33433clrmrikelmDaf", "Orange");
            PlayerPrefs.SetString("sdm33433clrmrikelmIveco", "Red");
            PlayerPrefs.SetString("sdm33433clrmrikelmVolvo", "Red");
            PlayerPrefs.SetString("sdm33433clrmrikelmFord", "Green");
            PlayerPrefs.SetString("sdm33433clrmrikelmMercedes", "Grey");
            PlayerPrefs.SetString("sdm33433clrmrikelmScania", "Blue");
            PlayerPrefs.SetString("sdm33433clrmrikelbmRenault", "Yellow");
            PlayerPrefs.SetString("sdm33433clrmrikelbmDaf", "Orange");
            PlayerPrefs.SetString("sdm33433clrmrikelbmIveco", "Red");
            PlayerPrefs.SetString("sdm33433clrmrikelbmVolvo", "Red");
            PlayerPrefs.SetString("sdm33433clrmrikelbmFord", "Green");
            PlayerPrefs.SetString("sdm33433clrmrikelbmMercedes", "Grey");
            PlayerPrefs.SetString("sdm33433clrmrikelbmScania", "Blue");
        }
        Screen.SetResolution(PlayerPrefs.GetInt("width"), PlayerPrefs.GetInt("height"), true);
        // The render texture gets half the stored size, with 240 taken off the height first: a
        // 1920 by 1080 screen gives 960 by 420.
        int w = (int)(PlayerPrefs.GetInt("width") * 0.5f);
        int h = (int)((PlayerPrefs.GetInt("height") - 240) * 0.5f);
        rt.width = w;
        rt.height = h;


        //头部玩家名
        GameObject.Find("UI/Header/Profile/Name").GetComponent<Text>().text = Prefs.Player;
        //头部等级
        GameObject.Find("UI/Header/Profile/LvlVal").GetComponent<Text>().text = Prefs.Level.ToString();


        // GameObject.Find only finds active objects, so after the camera is turned off it is
        // reached again through Bg's transform before being turned back on; Render then draws one
        // frame at once.
        GameObject.Find("Bg/RenderCam").GetComponent<Camera>().gameObject.SetActive(false);
        GameObject.Find("Bg").transform.Find("RenderCam").GetComponent<Camera>().gameObject.SetActive(true);
        GameObject.Find("Bg/RenderCam").GetComponent<Camera>().Render();


        //避免意外情况角色无法控制
        Time.timeScale = 1;
        // Restores the fixed physics step from RCC_Settings along with the time scale.
        Time.fixedDeltaTime = RCC_Settings.instance.fixedTimeStep;
        // Any exception in SetUpgrade, such as a missing child path or resource, is swallowed
        // here, so the truck may be left partly painted or fitted.
        try {
            SetUpgrade();
        } catch {
        }
    }

    #endregion

    /// <summary>
    /// Reapplies paint and the three upgrade slots from Prefs to the display truck.
    /// </summary>
    public void SetUpgrade() {
        string truckName = Prefs.CurrentTruck;
        // With different colours the body gets its own material instance, which Unity's material
        // property creates, so its detail texture affects only the body; with equal colours the
        // body shares the head's material and takes the top colour set below.
        if (Prefs.TruckBottomColor != Prefs.TruckTopColor) {
            // Grey clears the detail texture instead of loading one from Truck/Colors.
            if (Prefs.TruckBottomColor != "Grey") {
                truck.transform.Find("Chassis/Body").GetComponent<MeshRenderer>().material.SetTexture("_DetailAlbedoMap", Resources.Load("Truck/Colors/" + Prefs.TruckBottomColor) as Texture);
            } else {
                truck.transform.Find("Chassis/Body").GetComponent<MeshRenderer>().material.SetTexture("_DetailAlbedoMap", null);
            }
        } else {
            truck.transform.Find("Chassis/Body").GetComponent<MeshRenderer>().sharedMaterial = truck.transform.Find("Chassis/Head").GetComponent<MeshRenderer>().sharedMaterial;
        }
        if (Prefs.TruckTopColor != "Grey") {
            // This changes the shared material, so every renderer using it, including the body
            // when the colours match, shows the top colour.
            truck.transform.Find("Chassis/Head").GetComponent<MeshRenderer>().sharedMaterial.SetTexture("_DetailAlbedoMap", Resources.Load("Truck/Colors/" + Prefs.TruckTopColor) as Texture);
        } else {
            truck.transform.Find("Chassis/Head").GetComponent<MeshRenderer>().sharedMaterial.SetTexture("_DetailAlbedoMap", null);

        }

        // A nonzero item id replaces the slot's children with the prefab
        // Truck/Upgrade/Middle/<id>; 0 only empties the slot.
        if (Prefs.TruckMiddleItem != 0) {
            int item = Prefs.TruckMiddleItem;
            foreach (Transform t in truck.transform.Find("Chassis/Upgrade/Middle").transform) {
                // Destroy takes effect at the end of the frame, so the old parts still exist until
                // then.
                Destroy(t.gameObject);
            }
            GameObject part = Instantiate(Resources.Load("Truck/Upgrade/Middle/" + item), truck.transform.Find("Chassis/Upgrade/Middle").transform) as GameObject;
            // The first entry matching both truck name and item sets the part's local transform;
            // with no match the prefab's own transform is kept.
            foreach (Custom.UpgradePos c in Custom.MiddleItemsPos) {
                if (c.truck == truckName) {
                    if (item == c.item) {
                        part.transform.localPosition = c.pos;
                        part.transform.localRotation = Quaternion.Euler(c.rot);
                        part.transform.localScale = c.scale;
                        break;
                    }
                }
            }
        } else {
            foreach (Transform t in truck.transform.Find("Chassis/Upgrade/Middle").transform) {
                Destroy(t.gameObject);
            }
        }
        // Same replace-or-clear steps as the middle slot, using the bottom prefab folder and
        // position table.
        if (Prefs.TruckBottomItem != 0) {
            int item = Prefs.TruckBottomItem;
            foreach (Transform t in truck.transform.Find("Chassis/Upgrade/Bottom").transform) {
                Destroy(t.gameObject);
            }
            GameObject part = Instantiate(Resources.Load("Truck/Upgrade/Bottom/" + item), truck.transform.Find("Chassis/Upgrade/Bottom").transform) as GameObject;
            foreach (Custom.UpgradePos c in Custom.BottomItemsPos) {
                if (c.truck == truckName) {
                    if (item == c.item) {
                        part.transform.localPosition = c.pos;
                        part.transform.localRotation = Quaternion.Euler(c.rot);
                        part.transform.localScale = c.scale;
                        break;
                    }
                }
            }
        } else {
            foreach (Transform t in truck.transform.Find("Chassis/Upgrade/Bottom").transform) {
                Destroy(t.gameObject);
            }
        }

        // The top slot sits under the head rather than the chassis, and uses its own prefab folder
        // and table.
        if (Prefs.TruckTopItem != 0) {
            int item = Prefs.TruckTopItem;
            foreach (Transform t in truck.transform.Find("Chassis/Head/Upgrade/Top").transform) {
                Destroy(t.gameObject);
            }
            GameObject part = Instantiate(Resources.Load("Truck/Upgrade/Top/" + item), truck.transform.Find("Chassis/Head/Upgrade/Top").transform) as GameObject;
            foreach (Custom.UpgradePos c in Custom.TopItemsPos) {
                if (c.truck == truckName) {
                    if (item == c.item) {
                        part.transform.localPosition = c.pos;
                        part.transform.localRotation = Quaternion.Euler(c.rot);
                        part.transform.localScale = c.scale;
                        break;
                    }
                }
            }
        } else {
            foreach (Transform t in truck.transform.Find("Chassis/Head/Upgrade/Top").transform) {
                Destroy(t.gameObject);
            }
        }
    }


    /// <summary>
    /// The device score picks the quality only once, when IsQualitySet is 0. Scores up to 12 give
    /// Low, 12 to 15 give Medium, and above 15 give High.
    /// </summary>
    public void SetQuality() {
        // First-run path: rates the device, sets Prefs and post-processing, marks the matching
        // option, shows the Quality panel and stores qlty as 0, 1 or 2; an exception thrown before
        // the flags are written leaves them at 0, so the path runs again on the next call.
        if (PlayerPrefs.GetInt("IsQualitySet", 0) == 0) {
            try {
                transform.GetComponent<eageramoeba.DeviceRating.DeviceRating>().DetectScore();
                float score = transform.GetComponent<eageramoeba.DeviceRating.DeviceRating>().totalScore;
                // A score of exactly 12 meets this test first and counts as Low; 14 gives Medium
                // and 15.5 gives High.
                if (score <= 12) {
                    Prefs.Bloom = false;
                    Prefs.ColorGrading = false;
                    GetComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>().enabled = false;
                    Prefs.Quality = "Low";
                    PlayerPrefs.SetInt("qlty", 0);
                    Prefs.Shadows = "Off";
                    GameObject.Find("UI").transform.Find("Quality/Bg/Low/Green").gameObject.SetActive(true);
                    GameObject.Find("UI").transform.Find("Quality/Bg/Text").GetComponent<Text>().text = "通过设备分数将质量设置为低。";
                } else if (score >= 12 && score <= 15) {
                    Prefs.Bloom = true;
                    Prefs.ColorGrading = true;
                    PlayerPrefs.SetInt("qlty", 1);
                    GetComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>().enabled = true;
                    Prefs.Quality = "Medium";
                    Prefs.Shadows = "Off";
                    GameObject.Find("UI").transform.Find("Quality/Bg/Medium/Green").gameObject.SetActive(true);
                    GameObject.Find("UI").transform.Find("Quality/Bg/Text").GetComponent<Text>().text = "通过设备分数将质量设置为中。";
                } else if (score > 15) {
                    Prefs.Bloom = true;
                    Prefs.ColorGrading = true;
                    GetComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>().enabled = true;
                    Prefs.Quality = "High";
                    Prefs.Shadows = "On";
                    GameObject.Find("UI").transform.Find("Quality/Bg/High/Green").gameObject.SetActive(true);
                    GameObject.Find("UI").transform.Find("Quality/Bg/Text").GetComponent<Text>().text = "通过设备分数将质量设置为高。";
                    PlayerPrefs.SetInt("qlty", 2);
                }
                GameObject.Find("UI").transform.Find("Quality").gameObject.SetActive(true);
                PlayerPrefs.SetInt("IsQualitySet", 1);
                PlayerPrefs.SetInt("IsQualitySet1", 1);
                // Off Android, qlty is stored as 2 whatever the score, while Prefs.Quality and the
                // panel keep the score-based level.
                if (Application.platform != RuntimePlatform.Android) {
                    PlayerPrefs.SetInt("qlty", 2);
                }
            } catch {
            }
        } else if (PlayerPrefs.GetInt("IsQualitySet1", 0) == 0) {
            // Runs once when IsQualitySet is already 1 but IsQualitySet1 is not: it recomputes
            // only qlty from the score and turns bloom on when colour grading is on, without
            // touching the UI; this branch has no try, so a failure reaches the caller.
            transform.GetComponent<eageramoeba.DeviceRating.DeviceRating>().DetectScore();
            float score = transform.GetComponent<eageramoeba.DeviceRating.DeviceRating>().totalScore;
            if (score <= 12) {
                PlayerPrefs.SetInt("qlty", 0);
            } else if (score >= 12 && score <= 15) {
                PlayerPrefs.SetInt("qlty", 1);
            } else if (score > 15) {
                PlayerPrefs.SetInt("qlty", 2);
            }
            if (Prefs.ColorGrading) {
                Prefs.Bloom = true;
            }
            PlayerPrefs.SetInt("IsQualitySet1", 1);
        }

        // On every call the post-processing profile's colour grading and bloom are set to match
        // Prefs.
        if (Prefs.ColorGrading) {
            GetComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>().profile.colorGrading.enabled = true;
        } else {
            GetComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>().profile.colorGrading.enabled = false;
        }
        if (Prefs.Bloom) {
            GetComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>().profile.bloom.enabled = true;
        } else {
            GetComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>().profile.bloom.enabled = false;
        }

    }

    #region Start

    private void Start() {

        // The leaderboard and avatar load only for an authenticated social user, and the avatar is
        // fetched only on Android.
        if (!Social.localUser.authenticated) {
        } else {

            LoadLeaderBoard("Me");

            if (Application.platform == RuntimePlatform.Android) {
                StartCoroutine(LoadImage());
            }
        }

        // Quality setup is skipped while Prefs.Player still equals this fixed string.
        if (Prefs.Player != "玩家") {
            SetQuality();
        }
    }

    #endregion

    #region Change LeaderBoard

    /// <summary>
    /// The state of the Me toggle, not the argument, picks the view; picking the view already shown
    /// returns without reloading.
    /// </summary>
    public void ChangeLeaderBoard(string leader) {
        if (GameObject.Find("UI/LeaderBoard/Show/Me").GetComponent<Toggle>().isOn) {
            if (lastLeaderBoard == "Me") return;
            LoadLeaderBoard("Me");
            lastLeaderBoard = "Me";
        } else {
            if (lastLeaderBoard == "Top") return;
            LoadLeaderBoard("Top");
            lastLeaderBoard = "Top";
        }
    }

    #endregion

    #region Load LeaderBoard

    /// <summary>
    /// Shows Loading, or Error when the user is not authenticated; otherwise it clears the previous
    /// rows, keeping the child named User, and requests the distance scores, with "Me" trimming the
    /// list and "Top" keeping it as returned.
    /// </summary>
    private void LoadLeaderBoard(string type) {
        GameObject.Find("UI/LeaderBoard").transform.Find("Loading").gameObject.SetActive(true);
        if (!Social.localUser.authenticated) {
            GameObject.Find("UI/LeaderBoard").transform.Find("Loading").gameObject.SetActive(false);
            GameObject.Find("UI/LeaderBoard").transform.Find("Error").gameObject.SetActive(true);
        } else {
            GameObject.Find("UI/LeaderBoard").transform.Find("Error").gameObject.SetActive(false);
            //destroy objs
            foreach (Transform t in GameObject.Find("UI/LeaderBoard/Users").transform) {
                if (t.name != "User")
                    Destroy(t.gameObject);
            }
            //destroy objs
            string userId = Social.localUser.id;
            // Rows are built inside the callback that receives the scores.
            Social.LoadScores("LEADERBOARD_ID_DISTANCE_DRIVEN", scores => {
                // "Me" starts three places above the player's rank (Skip takes a negative count as 0: near the top, or no score).
                if (type == "Me")
                    scores = scores.Skip(System.Array.FindIndex(scores, s => s.userID == userId) - 3).ToArray();
                // For a player at index 10 the skip is 7, so the player lands on the fourth row;
                // the user ids of the kept scores are passed on for the name lookup.
                SetLeaderList(scores.Select(s => s.userID).ToList(), scores, userId);
            });

        }
    }

    void SetLeaderList(List<string> userIds, IScore[] scores, string userId) {
        // The list height less a 70 px top gap is split into seven rows, so a 560 px list gives
        // rows 70 high at y = -35, -115, -195 and so on, each step adding a 10 px gap.
        float ph = GameObject.Find("UI/LeaderBoard/Users").GetComponent<RectTransform>().rect.height - 70;//70 px top gap
        float ih = ph / (7);
        float y = -ih / 2;

        //get the playername of each id provided
        Social.LoadUsers(userIds.ToArray(), delegate (IUserProfile[] users) {

            int i = 1;
            foreach (IScore score in scores) {
                string playerName = "";

                GameObject go = Instantiate(user, GameObject.Find("UI/LeaderBoard/Users").transform) as GameObject;
                go.GetComponent<RectTransform>().sizeDelta = new Vector2(450, ih);

                foreach (IUserProfile playerTemp in users) {
                    if (playerTemp.id == score.userID) {
                        playerName = playerTemp.userName;

                        if (Application.platform == RuntimePlatform.Android) {
                            StartCoroutine(LoadImageLeaderBoard(playerTemp, go.transform.Find("Img").GetComponent<RawImage>()));
                        }
                    }
                }

                go.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, y);
                int rank = score.rank;
                go.transform.Find("Rank/Text").GetComponent<Text>().text = rank.ToString();
                // Ranks of two or more digits use a smaller font.
                if (rank > 9) {
                    go.transform.Find("Rank/Text").GetComponent<Text>().fontSize = 15;
                }
                go.transform.Find("Distance").GetComponent<Text>().text = "Distance Driven : <color=#22D800FF>" + TsTools.NumberStr(score.value) + " KM</color>";
                go.transform.Find("UserName").GetComponent<Text>().text = playerName;
                // The local player's row gets the selected sprite and swaps to white and black
                // text colours.
                if (userId == score.userID) {
                    go.GetComponent<Image>().sprite = selected;
                    go.GetComponent<Image>().color = new Color(1f, 1f, 1f);
                    go.transform.Find("Distance").GetComponent<Text>().text = "Distance Driven : <color=#ffffff>" + TsTools.NumberStr(score.value) + " KM</color>";
                    go.transform.Find("Distance").GetComponent<Text>().color = new Color(0f, 0f, 0f);
                    go.transform.Find("UserName").GetComponent<Text>().color = new Color(1f, 1f, 1f);
                    go.transform.Find("Rank/Text").GetComponent<Text>().color = new Color(1f, 1f, 1f);
                }
                go.SetActive(true);
                y -= ih + 10;
                i++;
                // i starts at 1 and the loop stops when it reaches 8, so at most seven rows are
                // shown.
                if (i >= 8) break;
            }

        });

        GameObject.Find("UI/LeaderBoard").transform.Find("Loading").gameObject.SetActive(false);
    }

    #endregion

    #region IMG of player name

    /// <summary>
    /// Checks the local user's avatar every 2 s and shows it in the header once it is non-null,
    /// giving up after 10 tries, about 20 s.
    /// </summary>
    IEnumerator LoadImage() {

        bool isImageLoaded = false;
        int tryTime = 0;
        while (!isImageLoaded) {
            yield return new WaitForSeconds(2f);
            tryTime++;

            //set the sprite to load image
            if (Social.localUser.image != null) {
                GameObject.Find("UI/Header/Profile/Image/Mask/Img").GetComponent<RawImage>().texture = Social.localUser.image;
                isImageLoaded = true;
            }

            if (tryTime >= 10) {
                isImageLoaded = true;
            }
        }
    }

    //For leaderboard
    IEnumerator LoadImageLeaderBoard(IUserProfile u, RawImage i) {

        // Same polling as LoadImage: every 2 s, up to 10 times, the profile's image is checked and
        // set on the row's RawImage once non-null.
        bool isImageLoaded = false;
        int tryTime = 0;
        while (!isImageLoaded) {
            yield return new WaitForSeconds(2f);
            tryTime++;

            //set the sprite to load image
            if (u.image != null) {
                i.texture = u.image;
                isImageLoaded = true;
            }

            if (tryTime >= 10) {
                isImageLoaded = true;
            }
        }
    }

    #endregion

}
