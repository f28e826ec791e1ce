using UnityEngine;

// Car wheel script
public class PE_CarWheel : MonoBehaviour {

	// Wheels
	public GameObject[] Wheels;

	// Select wheel
	public void SelectWheel (int index) 
	{
		// Every variant is hidden before one is shown. An out-of-range index throws after all are
		// already hidden.
		for (int i = 0; i < Wheels.Length; i++) 
		{
			Wheels[i].SetActive(false);
		}
		Wheels[index].SetActive(true);
	}

}
