using UnityEngine;

/// <summary>
/// Objects of the world kept across its zones: the network bounds and every zone's collectables.
/// </summary>
public class GamePersistentInfo : MonoBehaviour
{
    public GameObject networkBounds;
    public GameObject collectablesAllZones;

    public void EnableNetworkBounds()
    {
        networkBounds.SetActive(true);
    }
}
