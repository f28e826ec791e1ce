using UnityEngine;

// Direction arrow
public class PE_DirectionArrow : MonoBehaviour {

	// Target
	[HideInInspector] public PE_GameManager GM;
	[HideInInspector] public PE_ParkingManager PM;

	// Caching
	private Transform Tr;

	// At start
	void Start () 
	{
		// Cache
		Tr = transform;

		// Get scripts
		GM = FindObjectOfType<PE_GameManager>();
		PM = FindObjectOfType<PE_ParkingManager>();
	}

	void Update () 
	{
		// CurrentLevel is 1-based: level 1 reads Levels[0], so it must be at least 1.
		Transform Target = PM.Levels[PM.CurrentLevel - 1].CurrentlevelTarget;

		// Aim direction
		if (Target != null && Target.gameObject.activeSelf == true)
			Tr.LookAt(Target);
	}
}
