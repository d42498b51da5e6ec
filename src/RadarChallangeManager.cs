using UnityEngine;

public class RadarChallangeManager : MonoBehaviour
{
    // Checkpoint passed when a circuit is finished.
    public GameObject lastCheckpoint;
}
