using UnityEngine;

/// <summary>
/// The open-world game; its current car reports the distance it drives here.
/// </summary>
public class GameLogic : MonoBehaviour
{
    public Transform currentCar;

    public void Driving(float meters)
    {
        Manager.Instance.stats.metersDrove += meters;
    }
}
