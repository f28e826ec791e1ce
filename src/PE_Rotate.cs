/*
 * Rotates the object each frame by Rotation degrees, independent of frame time.
 */
using UnityEngine;

public class PE_Rotate : MonoBehaviour
{
    public Vector3 Rotation;

    Transform TR;
    void Start()
    {
        TR = transform;
    }

    void Update()
    {
        TR.Rotate(Rotation);
    }
}
