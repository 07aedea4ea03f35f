// Stand-in for the rain effect asset (state only).
using UnityEngine;

namespace DigitalRuby.RainMaker
{
    public class RainScript : MonoBehaviour
    {
        /// <summary>0 (none) .. 1 (heavy).</summary>
        public float RainIntensity;
    }
}
