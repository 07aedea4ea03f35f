using System;
using UnityEngine;

/// <summary>
/// World parameters container.
/// </summary>
[Serializable]
public class TOD_WorldParameters
{
    /// <summary>
    /// The latitude of the current location in degrees.
    /// </summary>
    [Tooltip("Latitude of the current location in degrees.")]
    [Range(-90.0f, 90.0f)]
    public float Latitude = 0.0f;

    /// <summary>
    /// The longitude of the current location in degrees.
    /// </summary>
    [Tooltip("Longitude of the current location in degrees.")]
    [Range(-180.0f, 180.0f)]
    public float Longitude = 0.0f;

    /// <summary>
    /// The UTC/GMT time zone of the current location in hours.
    /// </summary>
    [Tooltip("UTC/GMT time zone of the current location in hours.")]
    [Range(-14.0f, 14.0f)]
    public float UTC = 0.0f;
}
