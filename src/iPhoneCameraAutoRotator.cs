/*
 * Component that only holds a public Euler vector, zero by default.
 */
using UnityEngine;

public class iPhoneCameraAutoRotator : MonoBehaviour {
    public Vector3 Euler = new Vector3(0, 0, 0);
}
