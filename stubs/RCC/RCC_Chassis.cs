// Stand-in for the vehicle physics asset: the chassis (no behaviour here).
using UnityEngine;

public class RCC_Chassis : MonoBehaviour
{
}
