using System;
using UnityEngine;

/// <summary>
/// Ambient parameters of the time of day system.
/// </summary>
[Serializable]
public class TOD_AmbientParameters
{
    [Tooltip("Ambient light mode.")]
    public TOD_AmbientType Mode = TOD_AmbientType.Color;
    [Tooltip("Saturation of the ambient light.")]
    [TOD_Min(0)]
    public float Saturation = 1;
    /// <summary>
    /// Given in seconds. Both floats here are marked with a minimum of 0.
    /// </summary>
    [Tooltip("Refresh interval of the ambient light probe in seconds.")]
    [TOD_Min(0)]
    public float UpdateInterval = 1;
}
