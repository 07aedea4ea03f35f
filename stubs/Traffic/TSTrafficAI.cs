// Stand-in for the traffic system asset: a traffic car's driver.
using UnityEngine;

/// <summary>
/// Each physics step asks the car's speed (m/s) through UpdateCarSpeed and drives it through
/// OnUpdateAI straight ahead toward cruiseSpeed: throttle while below it, brake when more than
/// brakeMargin above it; when crashed, brake 1 and throttle 0.
/// </summary>
public class TSTrafficAI : MonoBehaviour
{
    public delegate void OnUpdateAIDelegate(float steering, float brake, float throttle, bool isUpSideDown);
    public delegate void GetCarSpeedDelegate(out float carSpeed);
    public delegate void OnTurnRigthDelegate(bool isTurning);
    public delegate void OnTurnLeftDelegate(bool isTurning);

    public OnUpdateAIDelegate OnUpdateAI;
    public GetCarSpeedDelegate UpdateCarSpeed;
    public OnTurnRigthDelegate OnTurnRight;
    public OnTurnLeftDelegate OnTurnLeft;

    public bool IsTruck;
    public bool crashed;
    public bool staticPlayerSensorLenght;
    public float cruiseSpeed = 12f;
    public float brakeMargin = 3f;

    public bool hasTrailer;
    public Transform trailer;

    public void SetCarSizeAndReferencePoints(bool hasTrailer, Transform trailer = null)
    {
        this.hasTrailer = hasTrailer;
        this.trailer = trailer;
    }

    void FixedUpdate()
    {
        float speed = 0f;
        if (UpdateCarSpeed != null)
            UpdateCarSpeed(out speed);
        if (OnUpdateAI == null)
            return;

        bool upSideDown = transform.up.y < 0f;
        if (crashed)
            OnUpdateAI(0f, 1f, 0f, upSideDown);
        else
            OnUpdateAI(0f, speed > cruiseSpeed + brakeMargin ? 1f : 0f, Mathf.Clamp01(cruiseSpeed - speed), upSideDown);
    }
}
