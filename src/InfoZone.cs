using UnityEngine;

/// <summary>
/// The zone's workshops and collectables.
/// </summary>
public class InfoZone : MonoBehaviour
{
    public GameObject[] workshops;
    public GameObject collectablesZoneParent;

    public void DisableWorkshops()
    {
        foreach (GameObject workshop in workshops)
        {
            workshop.SetActive(false);
        }
    }
}
