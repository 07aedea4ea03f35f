// Stand-in for the vehicle physics asset: a trailer.
using UnityEngine;

public class RCC_TruckTrailer : MonoBehaviour
{
    public RCC_CarControllerV3 carController;
    public bool isTrailerConnected;
}
