/*
 * Hides its GameObject on the first EndFrame call after off, then clears that request.
 */
using UnityEngine;

public class WiperAnim : MonoBehaviour {

    private bool setOff;

    public void EndFrame() {
        if (setOff) {
            gameObject.SetActive(false);
            setOff = false;
        }
    }

    public void StartFrame() {

    }

    public void off() {
        setOff = true;
    }
}
