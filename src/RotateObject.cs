/*
 * Spins the object about its y axis at 15 degrees per second.
 */
using UnityEngine;

public class RotateObject : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
        //Rotate around the y-direction
        transform.Rotate(Vector3.up * Time.deltaTime * 15.0f);
    }
}
