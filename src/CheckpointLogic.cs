/*
 * Cycles through checkpointsSorted, hiding the current checkpoint and showing the next each time
 * DoCheckpoint is called.
 */
using UnityEngine;

public class CheckpointLogic: MonoBehaviour
{
    public Transform[] checkpointsSorted;

    public int actualIndex;
    public void DoCheckpoint()
    {
        NGUITools.SetActive(checkpointsSorted[actualIndex].gameObject, false);
        actualIndex++;
        // Wraps around: with 3 checkpoints, index 2 becomes 3 and resets to 0.
        if (actualIndex > checkpointsSorted.Length - 1)
        {
            actualIndex = 0;
        }
        NGUITools.SetActive(checkpointsSorted[actualIndex].gameObject, true);
    }
}
