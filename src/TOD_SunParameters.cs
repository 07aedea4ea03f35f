using System;
using UnityEngine;

/// <summary>
/// Sun rendering parameters container.
/// </summary>
[Serializable]
public class TOD_SunParameters
{
    /// <summary>
    /// The diameter of the sun in degrees.
    /// </summary>
    [Tooltip("Diameter of the sun in degrees.\nThe diameter as seen from earth is 0.5 degrees.")]
    [TOD_Min(0.0f)]
    public float MeshSize = 1.0f;

    /// <summary>
    /// The brightness of the sun.
    /// </summary>
    [Tooltip("Brightness of the sun.")]
    [TOD_Min(0.0f)]
    public float MeshBrightness = 2.0f;

    /// <summary>
    /// The contrast of the sun.
    /// </summary>
    [Tooltip("Contrast of the sun.")]
    [TOD_Min(0.0f)]
    public float MeshContrast = 1.0f;
}
