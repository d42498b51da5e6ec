using UnityEngine;

/// <summary>
/// Marks a challenge checkpoint object.
/// </summary>
public class CheckpointScript : MonoBehaviour
{
}
