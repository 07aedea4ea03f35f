// Stand-in for the blob shadow asset (draws nothing; only enabled is used).
using UnityEngine;

namespace LostPolygon.SwiftShadows
{
    public class SwiftShadow : MonoBehaviour
    {
    }
}
