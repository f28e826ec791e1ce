using UnityEngine;

// Main game script
public class PE_GameManager : MonoBehaviour {

	// Camera mode enum
	public enum CameraMode
	{
		Orbit,
		Follow
	};

	// Gold
	public int Gold = 0;
	
	// Camera
	public RCC_Camera RCC_Cam;

	// Ad
	public bool ShowAdBeforeFinishScreen = true;

	[HideInInspector] public PE_Garage Garage;
	[HideInInspector] public PE_ParkingManager PM;
	[HideInInspector] public PE_SoundManager SM;
	
	// At start
	void Start () 
	{
		// Get Gold data
		Gold = PlayerPrefs.GetInt("Game_Gold");
		
		// Find scripts
		Garage = FindObjectOfType<PE_Garage>();
		PM = FindObjectOfType<PE_ParkingManager>();
		SM = FindObjectOfType<PE_SoundManager>();
	}

	// Set camera mode
	public void SetCameraMode (CameraMode CM, GameObject Target) 
	{
		// Select mode
		if (CM == CameraMode.Follow)
		{
			// Only one camera script drives the camera at a time. Follow hands it to RCC_Camera
			// and turns the orbit off.
			RCC_Cam.enabled = true;
			RCC_Cam.GetComponent<RCC_CameraOrbit>().enabled = false;
			RCC_Cam.SetPlayerCar(Target);
		}
		else if (CM == CameraMode.Orbit)
		{
			// RCC_Camera is disabled first so it does not move the camera after it is placed at
			// the garage start pose.
			RCC_Cam.enabled = false;
			RCC_Cam.transform.position = Garage.OrbitCamStartPos.position;
			RCC_Cam.transform.eulerAngles = Garage.OrbitCamStartPos.eulerAngles;
			// The orbit is reset before it gets its new target and is enabled.
			RCC_Cam.GetComponent<RCC_CameraOrbit>().Reset();
			RCC_Cam.GetComponent<RCC_CameraOrbit>().target = Target.transform;
			RCC_Cam.GetComponent<RCC_CameraOrbit>().enabled = true;
	
		}
	}

	// Go to garage
	public void GoToGarage () 
	{
		// Stop the current level
		PM.StopCurrentLevel();
		
		// Game time
		PM.ResumeGame();
		
		// Open garage
		Garage.OpenGarage();
	}

	// Add gold
	public void AddGold (int Amount) 
	{
		// Add gold
		Gold += Amount;
		
		// Save gold
		PlayerPrefs.SetInt("Game_Gold", Gold);
		
		// Update UI
		PM.UpdateGold();
		Garage.UpdateGold();
		
		// Play sound
		SM.Play_CashReward();
	}
	
	// Quit game
	public void QuitGame () 
	{
		Application.Quit();
	}
	
}
