using UnityEngine;

public class ChallangeFinalPoint : MonoBehaviour
{
    void OnTriggerEnter(Collider col)
    {			
		// Reaching the end finishes the challenge using the radar's last checkpoint.
		MySingleton<Manager>.Instance.guiChallangeModeLogic.OnPassThroughAllCheckpoint(MySingleton<Manager>.Instance.guiChallangeModeLogic.radarManager.lastCheckpoint.GetComponent<CheckpointScript>());
	}
}
