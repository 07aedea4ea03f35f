using UnityEngine;

// On UI/SettingsPanel: opening the settings shows an ad, unless showAd was cleared.
public class OnSettingsEnable : MonoBehaviour {

	public bool showAd = true;

	void OnEnable () {
		if (showAd)
			ADManager.Instance.ShowYS ();
	}
}
