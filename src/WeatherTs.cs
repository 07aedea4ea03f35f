/*
 * Runs a repeating random rain cycle and the car's windshield wipers. Awake saves the sky's
 * starting cloud, brightness and fog values, rolls a first delay, duration and target intensity,
 * and starts a coroutine that ticks once a second. The coroutine turns rain on after the delay,
 * flags it to stop after the duration, re-rolls all three values, and applies changes to the wiper
 * speed. Update eases the current intensity toward the target, or toward zero, and SetRain turns
 * that one value into lightning, particles, sky, fog, windshield drops and road materials. The
 * wiper objects and drop material are looked up by SetWipers, which Start calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeatherTs : MonoBehaviour
{
    TOD_Sky sky;
    Ligtning ligtning;

    DigitalRuby.RainMaker.RainScript rainParticle;
    public float rainMinute;
    public Material[] RoadMaterials=new Material[0];
    float duration;
    float intensity;
    float currentIntensity;
    /// <summary>
    /// Baselines captured in Awake; SetRain always offsets from these rather than from the live
    /// values, so repeated calls do not compound.
    /// </summary>
    float orjCoverage;
    float orjAttenuation;
    float orjBrightness;
    float orjFog;
    float orjCloudBrightness;
    [HideInInspector]
    public int wiperSpeed;
    Transform wipers;
    Material rainDrops;
    WiperAnim wiper1Anim;
    WiperAnim wiper2Anim;
    Animator wiper1Animator;
    Animator wiper2Animator;

    /// <summary>
    /// Seconds counted since the last rain start or stop; minutes is timer/60, so a timer of 150
    /// gives 2.5.
    /// </summary>
    public float timer;
    float minutes;
    bool startRain;
    bool stopRain;
    bool isSpeed1Set;
    bool isSpeed2Set;
    /// <summary>
    /// One cached one-second yield, reused on every loop.
    /// </summary>
    WaitForSeconds shortWait = new WaitForSeconds(1);
    [Range(0f, 10f)]
    public float rainMinuteMin = 2;
    [Range(0f, 10f)]
    public float rainMinuteMax = 4;

    [Range(1f, 10f)]
    public float durationMin = 2;
    [Range(1f, 10f)]
    public float durationMax = 5;

    private void Awake()
    {
        sky = GameObject.Find("Assets/Sky Dome").GetComponent<TOD_Sky>();
        rainParticle = GameObject.Find("Assets").transform.Find("Rain").GetComponent<DigitalRuby.RainMaker.RainScript>();
        ligtning = rainParticle.transform.Find("Ligtning").GetComponent<Ligtning>();

        

        // Read before any SetRain call, so these are the dry-weather values.
        orjCoverage = sky.Clouds.Coverage;
        orjAttenuation = sky.Clouds.Attenuation;
        orjBrightness = sky.Atmosphere.Brightness;
        orjCloudBrightness = sky.Clouds.Brightness;
        orjFog = RenderSettings.fogEndDistance;

        // Dry road values; SetRain(0) produces the same 0.7 and 0.5.
        foreach(Material mtr in RoadMaterials)
        {
            mtr.SetFloat("_GlossMapScale", 0.7f);
            mtr.SetFloat("_OcclusionStrength", 0.5f);
        }

        // rainMinute and duration are in minutes; intensity is the target between 0.6 and 1.
        rainMinute = Random.Range(rainMinuteMin, rainMinuteMax);
        duration = Random.Range(durationMin, durationMax);
        intensity = Random.Range(0.6f, 1f);

        StartCoroutine(UpdateEverySecond());
    }

    private void Start()
    {

       

        SetWipers();
    }

    public void SetWipers()
    {
        // Fixed hierarchy path under the first RCC_CarControllerV3 found in the scene.
        wipers = FindObjectOfType<RCC_CarControllerV3>().transform.Find("Chassis").Find("Head").Find("Interior").Find("Wiper");

        rainDrops = wipers.Find("Rain").GetComponent<MeshRenderer>().sharedMaterial;

        wiper1Anim = wipers.Find("Wiper1").GetComponent<WiperAnim>();
        wiper2Anim = wipers.Find("Wiper2").GetComponent<WiperAnim>();

        wiper1Animator = wipers.Find("Wiper1").GetComponent<Animator>();
        wiper2Animator = wipers.Find("Wiper2").GetComponent<Animator>();
    }

    // Update is called once per frame
    private void Update()
    {


           


        // Each frame closes deltaTime*0.1 of the remaining gap, about a tenth per second; at 0.016
        // s per frame, rising from 0 toward 0.8 gives 0.00128 on the first step.
        if(startRain && currentIntensity!=intensity)
        {
            currentIntensity = Mathf.Lerp(currentIntensity, intensity,Time.deltaTime*0.1f);
            SetRain(currentIntensity);

            if(currentIntensity==intensity)
            {
                startRain = false;
            }
        }

        // The same easing toward zero, snapped to exactly 0 once it reaches 0.05 or below, so
        // SetRain(0) runs and hides the rain objects.
        if (stopRain && currentIntensity != 0)
        {
            currentIntensity = Mathf.Lerp(currentIntensity, 0, Time.deltaTime * 0.1f);
            SetRain(currentIntensity);
            if(currentIntensity<=0.05f)
            {
                currentIntensity = 0;
                SetRain(0);
                stopRain = false;
            }
        }

    }

    IEnumerator UpdateEverySecond()
    {
        while (true)
        {
            // One tick per loop, and the loop waits one second of scaled game time each pass.
            timer++;

            minutes = timer / 60;

            // Resetting the timer here makes duration count from the start of rain; with
            // rainMinute 3, rain starts when timer reaches 180.
            if (!startRain && rainMinute <= minutes)
            {
                startRain = true;
                stopRain = false;
                timer = 0;
                minutes = 0;
                rainParticle.gameObject.SetActive(true);
                ligtning.gameObject.SetActive(true);
                wipers.transform.Find("Rain").gameObject.SetActive(true);
                wipers.transform.Find("Rain2").gameObject.SetActive(true);
            }

            // When duration passes, startRain is cleared, which halts the rise in Update and hands
            // over to the fade-out. The next cycle's values are rolled here, and the reset timer
            // makes the next delay count from this stop.
            if(startRain && !stopRain)
            {
                if (duration <= minutes)
                {
                    stopRain = true;
                    startRain = false;
                    timer = 0;
                    minutes = 0;

                    rainMinute = Random.Range(rainMinuteMin, rainMinuteMax);
                    duration = Random.Range(durationMin, durationMax);
                    intensity = Random.Range(0.6f, 1);
                }
            }
           

            // Each speed is applied once per change, guarded by its flag; applying one speed clears
            // the other's flag, so switching back applies it again.
            if (!isSpeed1Set && wiperSpeed == 1)
            {
                wipers.transform.Find("Wiper1").gameObject.SetActive(true);
                wipers.transform.Find("Wiper2").gameObject.SetActive(true);

                isSpeed1Set = true;
                isSpeed2Set = false;
                wiper1Animator.speed = 0.7f;
                wiper2Animator.speed = 0.7f;

                // The sound's pitch follows the animator speed, 0.7 here and 1 for speed 2.
                GetComponent<AudioSource>().pitch = 0.7f;
                if (!GetComponent<AudioSource>().isPlaying)
                {
                    GetComponent<AudioSource>().Play();
                }
            }
            if (!isSpeed2Set && wiperSpeed == 2)
            {
                wipers.transform.Find("Wiper1").gameObject.SetActive(true);
                wipers.transform.Find("Wiper2").gameObject.SetActive(true);

                isSpeed2Set = true;
                isSpeed1Set = false;
                wiper1Animator.speed = 1f;
                wiper2Animator.speed = 1f;
                GetComponent<AudioSource>().pitch = 1f;

                if (!GetComponent<AudioSource>().isPlaying)
                {
                    GetComponent<AudioSource>().Play();
                }
            }

            // Either flag means a speed is running, so turning the wipers off stops it.
            if ((isSpeed1Set || isSpeed2Set) && wiperSpeed == 0)
            {
                isSpeed1Set = false;
                isSpeed2Set = false;

                // Both flags are cleared first, so the next nonzero speed is applied again.
                wiper2Anim.off();
                wiper1Anim.off();

                GetComponent<AudioSource>().Stop();
            }

            yield return shortWait;
        }

    }

    /// <summary>
    /// value is the rain strength, from 0 to 1. At 1 it adds 0.5 to cloud coverage, subtracts 0.1
    /// from attenuation, 0.3 from cloud brightness, 0.5 from atmosphere brightness and 600 from the
    /// fog end distance. It sets road gloss to 0.9, occlusion to 0.2 and the drop alpha to 1.
    /// </summary>
    public void SetRain(float value)
    {
        ligtning.rainIntensity = value;
        rainParticle.RainIntensity = value;

        sky.Atmosphere.Fogginess = value;
        sky.Clouds.Coverage = orjCoverage + value*0.5f;
        sky.Clouds.Attenuation= orjAttenuation - value * 0.1f;
        sky.Clouds.Sharpness = value;
        sky.Clouds.Brightness = orjCloudBrightness - value * 0.3f;
        sky.Atmosphere.Brightness = orjBrightness - value * 0.5f;
        RenderSettings.fogEndDistance = orjFog - value * 600;
        rainDrops.color = new Color(1, 1, 1, value);

        foreach (Material mtr in RoadMaterials)
        {
            mtr.SetFloat("_GlossMapScale", 0.7f+value*0.2f);
            mtr.SetFloat("_OcclusionStrength", 0.5f-value*0.3f);
        }

        

       

        // Only an exact 0, sent by the fade-out in Update, hides the rain, the sky's Lightning
        // child and both windshield drop objects.
        if (value==0)
        {
          
            rainDrops.color = new Color(1, 1, 1, 0);
            rainParticle.gameObject.SetActive(false);
            sky.transform.Find("Lightning").gameObject.SetActive(false);
            ligtning.gameObject.SetActive(false);
            wipers.transform.Find("Rain").gameObject.SetActive(false);
            wipers.transform.Find("Rain2").gameObject.SetActive(false);
        }
    }
}
