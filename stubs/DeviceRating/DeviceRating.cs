// Stand-in for the device benchmark asset.
using System;
using UnityEngine;

namespace eageramoeba.DeviceRating
{
    public class DeviceRating : MonoBehaviour
    {
        public float totalScore;

        /// <summary>
        /// totalScore = min(processor count, 8) + min(whole GB of memory available, 8), so 0..16 in
        /// whole numbers (the game reads up to 12 Low, 13..15 Medium, 16 High).
        /// </summary>
        public void DetectScore()
        {
            long gb = GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024L * 1024L * 1024L);
            totalScore = Math.Min(Environment.ProcessorCount, 8) + Math.Min(gb, 8L);
        }
    }
}
