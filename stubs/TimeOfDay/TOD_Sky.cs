// Stand-in for the sky and time-of-day asset: the sky.
using UnityEngine;

/// <summary>
/// Update advances the clock (Cycle) by game time: 24 h per DayLengthInMinutes. Day is from sunrise
/// to sunset. LerpValue (0 night .. 1 day) ramps linearly over the hour centred on each:
/// min(clamp01(hour - sunrise + 0.5), clamp01(sunset + 0.5 - hour)). FogColor blends night to day colour by it.
/// </summary>
public class TOD_Sky : MonoBehaviour
{
    public float DayLengthInMinutes = 30f;
    public float SunriseTime = 6f;
    public float SunsetTime = 18f;

    public TOD_CycleParameters Cycle = new TOD_CycleParameters();
    public TOD_CloudParameters Clouds = new TOD_CloudParameters();
    public TOD_AtmosphereParameters Atmosphere = new TOD_AtmosphereParameters();
    public TOD_Components Components = new TOD_Components();
    public TOD_ColorRangeType ColorRange = TOD_ColorRangeType.HDR;

    public bool IsDay { get { return Cycle.Hour >= SunriseTime && Cycle.Hour < SunsetTime; } }

    public bool IsNight { get { return !IsDay; } }

    public float LerpValue
    {
        get
        {
            float h = Cycle.Hour;
            return Mathf.Min(Mathf.Clamp01(h - (SunriseTime - 0.5f)), Mathf.Clamp01(SunsetTime + 0.5f - h));
        }
    }

    public Color FogColor
    {
        get
        {
            float t = LerpValue;
            return new Color(Mathf.Lerp(0.05f, 0.7f, t), Mathf.Lerp(0.06f, 0.75f, t), Mathf.Lerp(0.1f, 0.8f, t));
        }
    }

    /// <summary>No-op: the values that follow the time are computed when read.</summary>
    public void UpdateCelestials()
    {
    }

    void Update()
    {
        if (DayLengthInMinutes > 0f)
            Cycle.Ticks += (long)(Time.deltaTime * 24.0 / (DayLengthInMinutes * 60.0) * System.TimeSpan.TicksPerHour);
    }
}
