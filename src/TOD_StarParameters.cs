using System;
using UnityEngine;

/// <summary>
/// Star rendering parameters container.
/// </summary>
[Serializable]
public class TOD_StarParameters
{
    /// <summary>
    /// The size of the stars.
    /// </summary>
    [Tooltip("Size of the stars.")]
    [TOD_Min(0.0f)]
    public float Size = 1.0f;

    /// <summary>
    /// The brightness of the stars.
    /// </summary>
    [Tooltip("Brightness of the stars.")]
    [TOD_Min(0.0f)]
    public float Brightness = 1.0f;

    /// <summary>
    /// The type of the stars position calculation.
    /// </summary>
    [Tooltip("Type of the stars position calculation.")]
    public TOD_StarsPositionType Position = TOD_StarsPositionType.Rotating;
}
