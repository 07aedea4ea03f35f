// Stand-in for the vehicle physics asset: a wheel.
using UnityEngine;

public class RCC_WheelCollider : MonoBehaviour
{
    public RCC_CarControllerV3 carController;

    /// <summary>Points this wheel at the car its trailer (RCC_TruckTrailer in a parent) is hitched to.</summary>
    public void SetCarController()
    {
        RCC_TruckTrailer trailer = GetComponentInParent<RCC_TruckTrailer>();
        carController = trailer != null ? trailer.carController : null;
    }
}
