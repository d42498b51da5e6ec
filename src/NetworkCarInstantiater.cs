using GaldaRa.Network;
using UnityEngine;

/// <summary>
/// On the network car prefab: when Photon instantiates a car, own or another player's, it hands the
/// car and its owner to NetworkGame. The own car becomes the current car; another player's car gets
/// its radar marker.
/// </summary>
public class NetworkCarInstantiater : Photon.MonoBehaviour
{
    public Color markerColor = Color.white;

    private void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        if (photonView.isMine)
        {
            Manager.Instance.gameLogic.currentCar = transform;
            // Markers of cars that arrived before the own car measure from it from now on.
            foreach (NetworkCarRadarMarker radarMarker in FindObjectsOfType<NetworkCarRadarMarker>())
            {
                if (radarMarker.ready)
                    radarMarker.sourceTransform = transform;
            }
        }
        else
        {
            GetComponent<NetworkCarRadarMarker>().Initialize(markerColor);
        }
        Manager.Instance.networkGame.RemoteCarInstantiated(gameObject, new NetworkPlayer(photonView.owner));
    }
}
