/*
 * Forwards each trigger entry by an object tagged Car to the CheckpointLogic on the parent, which
 * advances the active checkpoint.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    private CheckpointLogic logic;

    void Start()
    {
		logic = transform.parent.GetComponent<CheckpointLogic> ();
    }
    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Car")
        {
            logic.DoCheckpoint();
        }
    }
}
