/*
 * Records an object's starting pose so Reset can restore it. A collision whose relative speed
 * exceeds 10 marks the object destroyed and moves it to the Destructable_Destroyed layer.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class PE_Destructable : MonoBehaviour {

	// Non-editable
	public bool Destroyed = false;
	private Vector3 StartPos;
	private Vector3 StartRot;
	private Transform Tr;
	private Rigidbody RB;

	// At the wake
	void Awake () 
	{
		// Cache
		Tr = transform;
		RB = GetComponent<Rigidbody>();
		StartPos = Tr.position;
		StartRot = Tr.eulerAngles;
	
	}

	// Reset
	public void Reset () 
	{
		Destroyed = false;
		Tr.position = StartPos;
		Tr.eulerAngles = StartRot;
		gameObject.layer = LayerMask.NameToLayer("Default");
		// Clearing both velocities stops the restored object from carrying its earlier motion.
		RB.velocity = Vector3.zero;
		RB.angularVelocity = Vector3.zero;
	}
	
	void OnCollisionEnter (Collision collision) 
	{
		Debug.Log(collision.relativeVelocity.magnitude);
		if (collision.relativeVelocity.magnitude > 10f)
		{
			Destroyed = true;
			gameObject.layer = LayerMask.NameToLayer("Destructable_Destroyed");
		}		
	}
}
