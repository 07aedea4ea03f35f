// Stand-in for the sky and time-of-day asset: its parameter objects, attribute and enums.
using System;
using UnityEngine;

/// <summary>The sky's one clock: Ticks and Hour read and write the same DateTime.</summary>
[Serializable]
public class TOD_CycleParameters
{
    public DateTime DateTime = new DateTime(2020, 1, 1, 12, 0, 0);

    public long Ticks
    {
        get { return DateTime.Ticks; }
        set { DateTime = new DateTime(value); }
    }

    /// <summary>Hour of day, 0..24. Setting it moves the clock by the difference (past 24 is the next day).</summary>
    public float Hour
    {
        get { return (float)DateTime.TimeOfDay.TotalHours; }
        set { DateTime = DateTime.AddHours(value - DateTime.TimeOfDay.TotalHours); }
    }
}

[Serializable]
public class TOD_CloudParameters
{
    public float Coverage = 0.5f;
    public float Attenuation = 0.5f;
    public float Brightness = 1f;
    public float Sharpness = 0.5f;
}

[Serializable]
public class TOD_AtmosphereParameters
{
    public float Brightness = 1f;
    public float Fogginess = 0f;
}

[Serializable]
public class TOD_Components
{
    public Light LightSource; // the sun/moon light; the scene wires it
}

public class TOD_MinAttribute : Attribute
{
    public TOD_MinAttribute(float min) { }
}

public enum TOD_AmbientType { Color }

public enum TOD_StarsPositionType { Rotating }

public enum TOD_ColorRangeType { HDR, LDR }
