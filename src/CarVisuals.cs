using UnityEngine;

/// <summary>
/// The parts of a car's model: its body and LOD meshes (painted), exterior, base collider and
/// markers.
/// </summary>
public class CarVisuals : MonoBehaviour
{
    public GameObject Body;
    public GameObject[] paintableLODMesh;
    public GameObject exteriorRoot;
    public Collider colliderBase;
    public GameObject nameMarker;
    public GameObject iconMarker;
}
