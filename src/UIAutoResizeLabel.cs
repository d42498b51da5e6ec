using UnityEngine;

/// <summary>
/// Keeps a label whose text changes width centred in its parent.
/// </summary>
public class UIAutoResizeLabel : MonoBehaviour
{
    public void RecenterInParent()
    {
        Vector3 position = transform.localPosition;
        position.x = 0f;
        transform.localPosition = position;
    }
}
