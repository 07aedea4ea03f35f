// Stand-in for the vehicle physics asset: the car controller.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Reports speed (km/h, from its rigidbody), RPM and fuel use; it does not drive the car. In automatic,
/// moving forward, the gear follows speed: floor(speed / (maxspeed / totalGears)). Engine off: RPM and
/// consumption 0; else RPM = min + (max - min) * clamp01(speed / top speed of the gear) and
/// consumption = fullConsumption * RPM / maxEngineRPM.
/// </summary>
public class RCC_CarControllerV3 : MonoBehaviour
{
    public bool canControl = true;
    public bool AIController = false;
    public bool engineRunning = false;
    public bool automaticGear = true;
    public bool semiAutomaticGear = false;
    public bool highBeamHeadLightsOn = false;
    public bool lowBeamHeadLightsOn = false;
    public bool isCCOn = false;
    public float fuelInput = 1f;

    public float maxspeed = 130f;
    public int totalGears = 7;
    public int currentGear = 0;
    public int direction = 1;
    public bool changingGear = false;
    public float gearShiftingDelay = 0.3f;

    public float minEngineRPM = 800f;
    public float maxEngineRPM = 7000f;

    // Fuel fraction per 0.07 s tick at maxEngineRPM; the dashboard takes 4x this per tick, so a
    // full tank lasts 1 h at full RPM (about 8.75 h at idle).
    public float fullConsumption = 0.07f / (4f * 3600f);

    public float speed;
    public float engineRPM;
    public float currentConsumption;

    void Update() { UpdateState(); }

    void UpdateState()
    {
        Rigidbody rigid = GetComponent<Rigidbody>();
        speed = rigid != null ? rigid.velocity.magnitude * 3.6f : 0f;

        float band = maxspeed / totalGears;
        if (automaticGear && direction == 1 && !changingGear)
            currentGear = Math.Min(Math.Max((int)(speed / band), 0), totalGears - 1);

        if (engineRunning)
        {
            engineRPM = minEngineRPM + (maxEngineRPM - minEngineRPM) * Mathf.Clamp01(speed / (band * (currentGear + 1)));
            currentConsumption = fullConsumption * engineRPM / maxEngineRPM;
        }
        else
        {
            engineRPM = 0f;
            currentConsumption = 0f;
        }
    }

    /// <summary>Toggles the engine; the argument is not used.</summary>
    public void KillOrStartEngine(bool value)
    {
        engineRunning = !engineRunning;
        UpdateState();
    }

    /// <summary>Shifts after gearShiftingDelay: -1 is reverse (direction -1, gear 0), else that forward gear.</summary>
    public IEnumerator ChangingGear(int gear)
    {
        changingGear = true;
        yield return new WaitForSeconds(gearShiftingDelay);

        if (gear == -1)
        {
            direction = -1;
            currentGear = 0;
        }
        else
        {
            direction = 1;
            currentGear = Math.Min(Math.Max(gear, 0), totalGears - 1);
        }
        changingGear = false;
    }
}
