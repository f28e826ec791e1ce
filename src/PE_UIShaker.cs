/*
 * Swings the object about z at 120 degrees per second, turning back near +30 and -30 degrees.
 */
using UnityEngine;

public class PE_UIShaker : MonoBehaviour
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
            Tr.Rotate(0, 0, 120 * Time.deltaTime);

            // eulerAngles.z reads 0–360, so -30° shows as 330; a 30–60 window, rather than an
            // exact angle, catches the crossing, as at 60 fps each step is 2°.
            if (Tr.eulerAngles.z > 30)
            {
                if (Tr.eulerAngles.z < 60)
                {
                    RotLeft = false;
                }
            }
        }
        else
        {
            Tr.Rotate(0, 0, -120 * Time.deltaTime);

            // Swinging down from 0, z wraps to about 359 and flips once it drops below 330.
            if (Tr.eulerAngles.z < 330)
            {
                if (Tr.eulerAngles.z > 300)
                {
                    RotLeft = true;
                }
            }
        }
    }
}
