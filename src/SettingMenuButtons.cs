/*
 * Settings-menu controls pick their action from the Button string set on each instance. OnClicked
 * runs as the callback of a Toggle or Slider on the same GameObject: it reads that control's
 * state, changes scene objects found by name, tag or type, and saves several choices in Prefs.
 * Toggle cases act only when the toggle is now on, so in a toggle group only the newly chosen
 * option is applied. Quality choices go through the static SetQuality, which sets the Unity
 * quality level, swaps shaders on the shared materials of the player car, AI cars, trailers and
 * road materials, and then records Prefs.Quality.
 */
using UnityEngine.UI;
using UnityEngine;

public class SettingMenuButtons : MonoBehaviour {

    /// <summary>
    /// Selects the case in OnClicked and must match a case label exactly, including case; any other
    /// value makes a click do nothing.
    /// </summary>
    public string Button;
	/// <summary>
	/// When false, OnClicked returns at once, so setting the control's value from code applies
	/// nothing.
	/// </summary>
	public bool triggerChange = true;

	/// <summary>
	/// Toggle cases read a Toggle and slider cases a Slider on this GameObject; if that component
	/// is absent, reading it throws before any change is made.
	/// </summary>
	public void OnClicked(){
		if(!triggerChange)
			return;

        switch(Button) {
            case "QualityLow":
                // The isOn check skips the callback a grouped toggle fires when it switches off,
                // so only the selected quality reaches SetQuality.
                if(GetComponent<Toggle>().isOn)
                    SetQuality("QualityLow");
                break;
            case "QualityMedium":
                if(GetComponent<Toggle>().isOn)
                    SetQuality("QualityMedium");
                break;
            case "QualityHigh":
                if(GetComponent<Toggle>().isOn)
                    SetQuality("QualityHigh");
                break;
            case "Res50":
                if(GetComponent<Toggle>().isOn)
                    GameObject.FindWithTag("MainCamera").GetComponent<Init>().SetResolution(2);
                break;
            case "Res75":
                if(GetComponent<Toggle>().isOn)
                    GameObject.FindWithTag("MainCamera").GetComponent<Init>().SetResolution(1.5f);
                break;
            case "Res100":
                if(GetComponent<Toggle>().isOn)
                    GameObject.FindWithTag("MainCamera").GetComponent<Init>().SetResolution(1);
                break;
            case "Sound":
                // The same slider value becomes both the live listener volume, which Unity takes
                // in the range 0 to 1, and the saved Prefs.Audio, so the two always match.
                AudioListener.volume = GetComponent<Slider>().value;
                Prefs.Audio = GetComponent<Slider>().value;
                break;
            case "ShadowOff":
                if(GetComponent<Toggle>().isOn) {
                    // The light is found by its hierarchy path on every click; if that object or
                    // its Light is missing, this throws and Prefs.Shadows is not written.
                    GameObject.Find("Assets/Sky Dome/Light").GetComponent<Light>().shadows = LightShadows.None;
                    Prefs.Shadows = "Off";
                }
                    
                break;
            case "ShadowOn":
                if(GetComponent<Toggle>().isOn) {
                    // On means hard shadows; soft shadows are never chosen here.
                    GameObject.Find("Assets/Sky Dome/Light").GetComponent<Light>().shadows = LightShadows.Hard;
                    Prefs.Shadows = "On";
                }
                break;
            case "ColorOn":
                if(GetComponent<Toggle>().isOn) {
                    // Prefs is written first and then _setPostEffects is called on the main
                    // camera's Init; the color and bloom cases all follow this same order.
                    Prefs.ColorGrading = true;
                    Camera.main.GetComponent<Init>()._setPostEffects();
                }
                    
                break;
            case "ColorOff":
                if(GetComponent<Toggle>().isOn) {
                    Prefs.ColorGrading = false;
                    Camera.main.GetComponent<Init>()._setPostEffects();
                }
                    
                break;
            case "BloomOn":
                if(GetComponent<Toggle>().isOn) {
                    Prefs.Bloom = true;
                    Camera.main.GetComponent<Init>()._setPostEffects();
                }
                    
                break;
            case "BloomOff":
                if(GetComponent<Toggle>().isOn) {
                    Prefs.Bloom = false;
                    Camera.main.GetComponent<Init>()._setPostEffects();
                }   
                break;
            case "ControllerButton":
                if(GetComponent<Toggle>().isOn)
                    GameObject.Find("UI/Controls").GetComponent<RCC_MobileButtons>().ChangeController(0);
                break;
            case "ControllerSteer":
                if(GetComponent<Toggle>().isOn)
                    GameObject.Find("UI/Controls").GetComponent<RCC_MobileButtons>().ChangeController(2);
                break;
            case "ControllerTilt":
                if(GetComponent<Toggle>().isOn)
                    GameObject.Find("UI/Controls").GetComponent<RCC_MobileButtons>().ChangeController(1);
				break;
			case "Sensitivity":
                // The mobile controls get the new sensitivity, it is saved, and only then is
                // SetChanges called on the wheel, after the value is already in place.
                GameObject.Find("UI/Controls").GetComponent<RCC_MobileButtons>().sensitivity = GetComponent<Slider>().value;
                Prefs.Sensitivity = GetComponent<Slider>().value;
                // The child path SteeeringWheel/Steering Wheel must match the scene hierarchy
                // exactly, or Find returns null and this line throws.
                GameObject.Find("UI/Controls").transform.Find("SteeeringWheel/Steering Wheel").GetComponent<SteeringWheel>().SetChanges();                
				break;
            case "GearAutomatic":
                if(GetComponent<Toggle>().isOn) {
                    Prefs.Gear = "Auto";
                    // FindObjectOfType returns a single car, so with several controllers in the
                    // scene only that one changes; with none, only the panels switch.
                    if (GameObject.FindObjectOfType<RCC_CarControllerV3>())
                        GameObject.FindObjectOfType<RCC_CarControllerV3>().automaticGear = true;
                    // Automatic shows the Gear panel and hides ManualGear; GearManual does the
                    // reverse, so after either case exactly one of the two panels is active.
                    GameObject.Find("UI/Controls").transform.Find("Gear").gameObject.SetActive(true);
                    GameObject.Find("UI/Controls").transform.Find("ManualGear").gameObject.SetActive(false);
                }
                
             
                break;
            case "GearManual":
                if(GetComponent<Toggle>().isOn) {
                    Prefs.Gear = "Manual";
                    if (GameObject.FindObjectOfType<RCC_CarControllerV3>())
                        GameObject.FindObjectOfType<RCC_CarControllerV3>().automaticGear = false;
                    GameObject.Find("UI/Controls").transform.Find("Gear").gameObject.SetActive(false);
                    GameObject.Find("UI/Controls").transform.Find("ManualGear").gameObject.SetActive(true);
                }               
				break;            
            case "Time":                
                // Each click adds one hour to the sky cycle; no wrap past the end of the day is
                // done here, and the hour is not saved to Prefs.
                GameObject.Find("Assets/Sky Dome").GetComponent<TOD_Sky>().Cycle.Hour+=1;
				break;
        }
    }

    /// <summary>
    /// Being static, it can be called without a menu instance. Each branch needs a
    /// RCC_CarControllerV3 in the scene, and a string matching no branch changes nothing.
    /// </summary>
    public static void SetQuality(string quality) {
        if(quality == "QualityLow") {
            // With no player car, Low and Medium return before anything changes, as High does.
            if(!FindObjectOfType<RCC_CarControllerV3>())
                return;

            // Low, Medium and High use quality level indices 0, 3 and 6 in the project's Quality
            // Settings list.
            QualitySettings.SetQualityLevel(0);
            // sharedMaterial is the material asset itself, so these edits reach every renderer
            // using that material, not just this car.
            FindObjectOfType<RCC_CarControllerV3>().transform.Find("Chassis/Body").GetComponent<MeshRenderer>().sharedMaterial.shader = Shader.Find("Standard (Specular setup)");
            FindObjectOfType<RCC_CarControllerV3>().transform.Find("Chassis/Head").GetComponent<MeshRenderer>().sharedMaterial.shader = Shader.Find("Standard (Specular setup)");
            // Low turns specular highlights off twice over, through the shader keyword and through
            // the _SpecularHighlights float; Medium and High undo both.
            FindObjectOfType<RCC_CarControllerV3>().transform.Find("Chassis/Body").GetComponent<MeshRenderer>().sharedMaterial.EnableKeyword("_SPECULARHIGHLIGHTS_OFF");
            FindObjectOfType<RCC_CarControllerV3>().transform.Find("Chassis/Head").GetComponent<MeshRenderer>().sharedMaterial.EnableKeyword("_SPECULARHIGHLIGHTS_OFF");
            FindObjectOfType<RCC_CarControllerV3>().transform.Find("Chassis/Body").GetComponent<MeshRenderer>().sharedMaterial.SetFloat("_SpecularHighlights",0);
            FindObjectOfType<RCC_CarControllerV3>().transform.Find("Chassis/Head").GetComponent<MeshRenderer>().sharedMaterial.SetFloat("_SpecularHighlights",0);

            // AI
            foreach(TSSimpleCar2 aiCar in FindObjectsOfType<TSSimpleCar2>()) {
                // Low gives ordinary AI cars Legacy Diffuse but keeps trucks on Standard; Medium
                // and High put every AI chassis on Standard.
                if(!aiCar.IsTruck)
                    aiCar.transform.Find("Chassis").GetComponent<MeshRenderer>().sharedMaterials[0].shader = Shader.Find("Legacy Shaders/Diffuse");
                else
                    aiCar.transform.Find("Chassis").GetComponent<MeshRenderer>().sharedMaterials[0].shader = Shader.Find("Standard");

                // Only the first material of each renderer changes. For an AI trailer, every
                // direct child of Chassis is expected to carry a MeshRenderer, as the loop reads
                // it without checking.
                if(aiCar.hasTrailer) {
                    aiCar.trailer.transform.Find("Chassis").GetComponent<MeshRenderer>().sharedMaterials[0].shader = Shader.Find("Legacy Shaders/Diffuse");
                    if(aiCar.trailer.transform.Find("Chassis").childCount > 0) {
                        foreach(Transform subchildTrailer in aiCar.trailer.transform.Find("Chassis")) {
                            subchildTrailer.GetComponent<MeshRenderer>().sharedMaterials[0].shader = Shader.Find("Legacy Shaders/Diffuse");
                        }
                    }   
                }
            }

            // AI Trucks with attached trailers
            if(GameObject.FindGameObjectWithTag("Trailer")) {
                // Only the first object tagged Trailer is handled, looked up again on each line;
                // children of its Chassis/Body without a MeshRenderer are skipped.
                GameObject.FindGameObjectWithTag("Trailer").transform.Find("Chassis/Body").GetComponent<MeshRenderer>().sharedMaterials[0].shader = Shader.Find("Mobile/Diffuse");

                if(GameObject.FindWithTag("Trailer").transform.Find("Chassis/Body").childCount > 0) {
                    foreach(Transform subchild in GameObject.FindWithTag("Trailer").transform.Find("Chassis/Body")) {
                        if(subchild.GetComponent<MeshRenderer>()) {
                            subchild.GetComponent<MeshRenderer>().sharedMaterials[0].shader = Shader.Find("Mobile/Diffuse");
                        }
                        
                    }
                }
            }
            
            
            // Road materials come from the WeatherTs list on Assets/Weather: Low uses
            // Mobile/Diffuse, while Medium and High use Standard (Specular setup).
            foreach(var roadMaterial in GameObject.Find("Assets/Weather").GetComponent<WeatherTs>().RoadMaterials) {
                roadMaterial.shader = Shader.Find("Mobile/Diffuse");
            }
            // Prefs.Quality is written last, so an exception in any earlier lookup leaves the
            // saved quality as it was, even though the quality level may already have changed.
            Prefs.Quality = "Low";

        } else if(quality == "QualityMedium") {
            if(!FindObjectOfType<RCC_CarControllerV3>())
                return;

            // Medium differs from High only in the quality level index; every material change
            // matches High.
            QualitySettings.SetQualityLevel(3);
            FindObjectOfType<RCC_CarControllerV3>().transform.Find("Chassis/Body").GetComponent<MeshRenderer>().sharedMaterial.shader = Shader.Find("Standard (Specular setup)");
            FindObjectOfType<RCC_CarControllerV3>().transform.Find("Chassis/Head").GetComponent<MeshRenderer>().sharedMaterial.shader = Shader.Find("Standard (Specular setup)");
            FindObjectOfType<RCC_CarControllerV3>().transform.Find("Chassis/Body").GetComponent<MeshRenderer>().sharedMaterial.DisableKeyword("_SPECULARHIGHLIGHTS_OFF");
            FindObjectOfType<RCC_CarControllerV3>().transform.Find("Chassis/Head").GetComponent<MeshRenderer>().sharedMaterial.DisableKeyword("_SPECULARHIGHLIGHTS_OFF");
            FindObjectOfType<RCC_CarControllerV3>().transform.Find("Chassis/Body").GetComponent<MeshRenderer>().sharedMaterial.SetFloat("_SpecularHighlights",1);
            FindObjectOfType<RCC_CarControllerV3>().transform.Find("Chassis/Head").GetComponent<MeshRenderer>().sharedMaterial.SetFloat("_SpecularHighlights",1);

            // AI
            foreach(TSSimpleCar2 aiCar in FindObjectsOfType<TSSimpleCar2>()) {
                aiCar.transform.Find("Chassis").GetComponent<MeshRenderer>().sharedMaterials[0].shader = Shader.Find("Standard");

                if(aiCar.hasTrailer) {
                    aiCar.trailer.transform.Find("Chassis").GetComponent<MeshRenderer>().sharedMaterials[0].shader = Shader.Find("Standard");
                    if(aiCar.trailer.transform.Find("Chassis").childCount > 0) {
                        foreach(Transform subchildTrailer in aiCar.trailer.transform.Find("Chassis")) {
                            subchildTrailer.GetComponent<MeshRenderer>().sharedMaterials[0].shader = Shader.Find("Standard");
                        }
                    }
                }
                
            }

            // AI Trucks with attached trailers
            if(GameObject.FindGameObjectWithTag("Trailer")) {
                GameObject.FindGameObjectWithTag("Trailer").transform.Find("Chassis/Body").GetComponent<MeshRenderer>().sharedMaterials[0].shader = Shader.Find("Standard");

                if(GameObject.FindWithTag("Trailer").transform.Find("Chassis/Body").childCount > 0) {
                    foreach(Transform subchild in GameObject.FindWithTag("Trailer").transform.Find("Chassis/Body")) {
                        if(subchild.GetComponent<MeshRenderer>()) {
                            subchild.GetComponent<MeshRenderer>().sharedMaterials[0].shader = Shader.Find("Standard");
                        }
                        
                    }
                }
            }
            
            foreach(var roadMaterial in GameObject.Find("Assets/Weather").GetComponent<WeatherTs>().RoadMaterials) {
                roadMaterial.shader = Shader.Find("Standard (Specular setup)");
            }
            Prefs.Quality = "Medium";

        } else if(quality == "QualityHigh") {

            if(!FindObjectOfType<RCC_CarControllerV3>())
                return;

            // High handles the tagged trailer before the AI loop, unlike the other branches; both
            // set Standard, so the order does not change the result.
            QualitySettings.SetQualityLevel(6);
            FindObjectOfType<RCC_CarControllerV3>().transform.Find("Chassis/Body").GetComponent<MeshRenderer>().sharedMaterial.shader = Shader.Find("Standard (Specular setup)");
            FindObjectOfType<RCC_CarControllerV3>().transform.Find("Chassis/Head").GetComponent<MeshRenderer>().sharedMaterial.shader = Shader.Find("Standard (Specular setup)");
            FindObjectOfType<RCC_CarControllerV3>().transform.Find("Chassis/Body").GetComponent<MeshRenderer>().sharedMaterial.DisableKeyword("_SPECULARHIGHLIGHTS_OFF");
            FindObjectOfType<RCC_CarControllerV3>().transform.Find("Chassis/Head").GetComponent<MeshRenderer>().sharedMaterial.DisableKeyword("_SPECULARHIGHLIGHTS_OFF");
            FindObjectOfType<RCC_CarControllerV3>().transform.Find("Chassis/Body").GetComponent<MeshRenderer>().sharedMaterial.SetFloat("_SpecularHighlights",1);
            FindObjectOfType<RCC_CarControllerV3>().transform.Find("Chassis/Head").GetComponent<MeshRenderer>().sharedMaterial.SetFloat("_SpecularHighlights",1);

            // AI Trucks with attached trailers
            if(GameObject.FindGameObjectWithTag("Trailer")) {
                GameObject.FindGameObjectWithTag("Trailer").transform.Find("Chassis/Body").GetComponent<MeshRenderer>().sharedMaterials[0].shader = Shader.Find("Standard");

                if(GameObject.FindWithTag("Trailer").transform.Find("Chassis/Body").childCount > 0) {
                    foreach(Transform subchild in GameObject.FindWithTag("Trailer").transform.Find("Chassis/Body")) {
                        if(subchild.GetComponent<MeshRenderer>()) {
                            subchild.GetComponent<MeshRenderer>().sharedMaterials[0].shader = Shader.Find("Standard");
                        }
                        
                    }
                }
            }

            // AI
            foreach(TSSimpleCar2 aiCar in FindObjectsOfType<TSSimpleCar2>()) {
                aiCar.transform.Find("Chassis").GetComponent<MeshRenderer>().sharedMaterials[0].shader = Shader.Find("Standard");

                if(aiCar.hasTrailer) {
                    aiCar.trailer.transform.Find("Chassis").GetComponent<MeshRenderer>().sharedMaterials[0].shader = Shader.Find("Standard");
                    if(aiCar.trailer.transform.Find("Chassis").childCount > 0) {
                        foreach(Transform subchildTrailer in aiCar.trailer.transform.Find("Chassis")) {
                            subchildTrailer.GetComponent<MeshRenderer>().sharedMaterials[0].shader = Shader.Find("Standard");
                        }
                    }
                }
            }


            foreach(var roadMaterial in GameObject.Find("Assets/Weather").GetComponent<WeatherTs>().RoadMaterials) {
                roadMaterial.shader = Shader.Find("Standard (Specular setup)");
            }
            // The saved label is Low, Medium or High, not the QualityLow style string this method
            // receives.
            Prefs.Quality = "High";
        }
    }
}
