/*
 * Turns this object each frame to face the main camera.
 */
using UnityEngine;

public class PE_LookAtCamera : MonoBehaviour
{
    Transform Tr;
    void Start()
    {
        Tr = transform;
    }

    void Update()
    {
        Tr.LookAt(Camera.main.transform);
    }
}
