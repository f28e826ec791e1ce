using UnityEngine;
using UnityEngine.UI;

// Garage script: shows the selected car under the orbit camera, with the player's gold
public class PE_Garage : MonoBehaviour {

	// UI
	public GameObject GarageUI;
	public Text GoldText;

	// Garage cars, each named like its car prefab in Resources
	public GameObject[] Cars;

	// Orbit camera start pose
	public Transform OrbitCamStartPos;

	[HideInInspector] public PE_GameManager GM;

	// At start
	void Start () 
	{
		GM = FindObjectOfType<PE_GameManager>();
	}

	// Open garage: reached behind a full fade, which it clears again
	public void OpenGarage () 
	{
		// Hide in-game UI and controls
		GM.PM.InGameUI.SetActive(false);
		GM.PM.ShowControls(false);

		// Show garage UI and the selected car only
		GarageUI.SetActive(true);
		int Selected = PlayerPrefs.GetInt("SelectedCar");
		for (int i = 0; i < Cars.Length; i++)
		{
			Cars[i].SetActive(i == Selected);
		}
		GM.SetCameraMode(PE_GameManager.CameraMode.Orbit, Cars[Selected]);

		UpdateGold();
		FindObjectOfType<ScreenFader>().StartFadeOut();
	}

	// Close garage
	public void CloseGarage () 
	{
		GarageUI.SetActive(false);
		for (int i = 0; i < Cars.Length; i++)
		{
			Cars[i].SetActive(false);
		}
	}

	// Update gold text
	public void UpdateGold () 
	{
		GoldText.text = GM.Gold.ToString();
	}
}
