using UnityEngine;

public class ChallangeFinalPoint : MonoBehaviour
{
    void OnTriggerEnter(Collider col)
    {			
		// The car reaching the end finishes the challenge using the radar's last checkpoint.
		if (col.CompareTag("Car"))
		{
			MySingleton<Manager>.Instance.guiChallangeModeLogic.OnPassThroughAllCheckpoint(MySingleton<Manager>.Instance.guiChallangeModeLogic.radarManager.lastCheckpoint.GetComponent<CheckpointScript>());
		}
	}
}
