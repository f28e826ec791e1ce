/*
 * Swings the object about z at 60 degrees per second within a narrow range of about ±5 degrees.
 */
using UnityEngine;

public class TurkeyShaker : MonoBehaviour
{
    private bool RotLeft;
    private float RotateAmount = 45f;

    float start;
    private Transform Tr;

    void Start ()
    {
        Tr = transform;

        start = transform.eulerAngles.z;
    }
	
	void Update ()
    {
        if (RotLeft)
        {
            Tr.Rotate(0, 0, 60 * Time.deltaTime);

            // z must land in 5–10 to turn back; at 60 fps each step is 1°, so the window is
            // crossed in a frame.
            if (Tr.eulerAngles.z > 5)
            {
                if (Tr.eulerAngles.z < 10)
                {
                    RotLeft = false;
                }
            }
        }
        else
        {
            Tr.Rotate(0, 0, -60 * Time.deltaTime);

            // Swinging down from 0 wraps z to about 359; it turns back on the first frame below
            // 355, about -5°.
            if (Tr.eulerAngles.z < 355)
            {
                if (Tr.eulerAngles.z > 340)
                {
                    RotLeft = true;
                }
            }
        }
    }
}
