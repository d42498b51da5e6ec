using UnityEngine;

/// <summary>
/// Measures the frame rate each frame.
/// </summary>
public class AutoQualityChooser : MonoBehaviour
{
    public float currentFramerate;

    void Update()
    {
        if (Time.deltaTime > 0f)
        {
            currentFramerate = 1f / Time.deltaTime;
        }
    }
}
