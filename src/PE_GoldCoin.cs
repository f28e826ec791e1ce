using UnityEngine;

// Reward coin: flies from its place to the gold display and adds its gold on arrival
public class PE_GoldCoin : MonoBehaviour {

	// Gold of this coin
	public int Gold = 10;

	// Flight time in seconds
	public float FlightTime = 1f;

	private Vector3 StartPos;
	private Vector3 Target;
	private float T;
	private PE_GameManager GM;

	// At the wake
	void Awake () 
	{
		GM = FindObjectOfType<PE_GameManager>();
	}

	// Start the flight; a coin at rest is hidden at its start place
	public void StartCoinEffect (Vector3 target) 
	{
		if (!gameObject.activeSelf)
			StartPos = transform.position;

		Target = target;
		T = 0;
		gameObject.SetActive(true);
	}

	void Update () 
	{
		T += Time.deltaTime / FlightTime;
		transform.position = StartPos + (Target - StartPos) * Mathf.Min(T, 1f);

		// Arrived: add gold, go back and hide
		if (T >= 1f)
		{
			GM.AddGold(Gold);
			transform.position = StartPos;
			gameObject.SetActive(false);
		}
	}
}
