using UnityEngine;

/// <summary>
/// The car's controller; its wheels carry the WheelColliders. Disabling it takes control from the
/// player.
/// </summary>
public class CarControl : MonoBehaviour
{
    public Transform WheelFL;
    public Transform WheelFR;
    public Transform WheelRL;
    public Transform WheelRR;
}
