using UnityEngine;

/// <summary>
/// The game's GUI panels that other parts reach.
/// </summary>
public class GUIGameLogic : MonoBehaviour
{
    public GameObject pnChat;
    public GameObject pnNetworkRadar;
    public GameObject exclusiveFreeElements;
    public Transform miniGamesParent;
}
