using UnityEngine;

/// <summary>
/// Spawn points; GetSpawn picks one at random.
/// </summary>
public class RandomSpawns : MonoBehaviour
{
    public Transform[] spawns;

    public Transform GetSpawn()
    {
        return spawns[Random.Range(0, spawns.Length)];
    }
}
