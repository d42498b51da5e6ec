/*
 * A component holding an inspector-set array of a car's fixed cameras.
 */
using UnityEngine;

public class CarCameras : MonoBehaviour
{
    public Camera[] FixedCameras;
}
