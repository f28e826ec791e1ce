using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using ZenmerexGames.Common;
using ZenmerexGames.Rateme;

public class PE_Level : MonoBehaviour
{

	public PE_LevelEvent Spawn;

	[Tooltip("Leave empty to start with the player chosen car.")]
	public PE_Car StartCar;	

	[HideInInspector]
	public PE_LevelEvent[] LevelEvents;
	[HideInInspector]
	public PE_GameManager GM;
	[HideInInspector]
	public PE_ParkingManager PM;
	[HideInInspector]
	public Transform CurrentlevelTarget;

	[HideInInspector]
	public GameObject TempCarInTrailer;
	[HideInInspector]
	public BoxCollider[] TrailerColliders;

	// Use this for initialization
	public void Start () {

		// Get references.
		GM = FindObjectOfType<PE_GameManager>();
		PM = FindObjectOfType<PE_ParkingManager>(); 

		// Put all live events in a seperate array.
		LevelEvents = GetComponentsInChildren<PE_LevelEvent>(true);

		// TurnOff all live events and turn level off.  
		TurnOff();
	}


	// StartLevel: activate Level. Called from PE_ParkingManager when the player presses next from the menu.
	public void StartLevel () {
		
		PM.ParkingTimer.SetActive(false);

		// Activate Level and Level first LevelEvent (Spawn).
		this.gameObject.SetActive(true);
		Spawn.gameObject.SetActive(true);		
		Spawn.NextSpot.gameObject.SetActive(true);
		// The first target is the spot right after Spawn.
		CurrentlevelTarget = Spawn.NextSpot.transform;
		 		
		// If we want our level to start with the player chosen Car, 
 		// Then we have to kill the engine and start the chosen Car.
		if (StartCar != null) {
			// Stop the player's car so that only StartCar responds to input.
			PM.PlayerCar.CarController.killEngine();
			StartCar.CarController.StartEngine();
			if (StartCar.Trailer != null){
				StartCar.TrailerRamp.SetActive(false);
			}
			GM.SetCameraMode(PE_GameManager.CameraMode.Follow, StartCar.gameObject);
		}


		if (TrailerColliders != null && TrailerColliders.Length > 0) {
			for(int i = 0; i < TrailerColliders.Length; i++){
				// Only colliders tagged TrailerColliders are re-enabled for this level.
				if (TrailerColliders[i].CompareTag("TrailerColliders")){
					TrailerColliders[i].enabled = true;				
				}
			}
		}
	}


	// FinishLevel -> called from the last LevelEvent.
	public void FinishLevel () {

		if (GM.ShowAdBeforeFinishScreen)
		{
			StartCoroutine(FinishLevelIE());
		}else{
			FinishLevelCode();
		}
    }

	private IEnumerator FinishLevelIE()
	{
		ScreenFader Sf = FindObjectOfType<ScreenFader>();
		Sf.StartFadeIn();
		// Wait until the screen is fully faded in, so the ad and the finish screen swap happen
		// behind the fade.
		while(!Sf.FadingInDone)
		{
		   yield return null;
		}
		// The first level never shows an ad.
		if (PM.CurrentLevel > 1)
		{
			Sf.ShowAdvertisement();
		}
		FinishLevelCode();
		// Fade back out only after the finish screen is set up.
		Sf.StartFadeOut();
	}

	private void FinishLevelCode()
	{

		// The counter goes 1, 2, 3 and is then reset to 0, so the rating prompt appears on every
		// third finish.
		PlayerPrefs.SetInt("RateGameCounter", PlayerPrefs.GetInt("RateGameCounter") + 1);
		if (PlayerPrefs.GetInt("RateGameCounter") > 2){		
			PlayerPrefs.SetInt("RateGameCounter", 0);
			Singleton<RatemeHandler>.Instance.ShowNow();
		}


		// Unlock next Level if necessary.
		if(PM.CurrentLevel >= PlayerPrefs.GetInt("Game_LevelsUnlocked"))
		{
			PlayerPrefs.SetInt("Game_LevelsUnlocked", PlayerPrefs.GetInt("Game_LevelsUnlocked") + 1);
		}
		
		// If not last Level show the level finished screen. Else show the game finished screen.
		if (PM.CurrentLevel < PM.Levels.Length) {
			
			// Play sound and show post done screen.
			PM.SM.Play_Finish();
			PM.ShowLevelFinished();			
				
		} else {
			
			// Play sound and show post done screen.
			PM.SM.Play_GameFinish();
			PM.ShowGameFinished();	
			if (GoogleAnalyticsV4.instance != null){
				GoogleAnalyticsV4.instance.LogEvent("Levels", "GameFinished", "Level amount: " + PM.Levels.Length, 1);
			}
		}



		// Reward player with gold
		PM.ShowGoldAmount.SetActive(true);
		// Random.Range with ints excludes the upper bound, so 10 to GoldCoins.Length - 1 coins
		// fly. With 20 coins, between 10 and 19 play.
		int Rand = Random.Range(10, PM.GoldCoins.Length);
		for (int i = 0; i < Rand; i++) {
			PM.GoldCoins[i].StartCoinEffect(PM.ShowGoldAmount.transform.position);
		}
		GameObject GoldAmountText = GameObject.Find("GoldAmountTxt");
		if (GoldAmountText != null){
			GoldAmountText.GetComponent<Text>().text = GM.Gold.ToString();
		}

 		if (GoogleAnalyticsV4.instance != null){
			GoogleAnalyticsV4.instance.LogEvent("Levels", "Finished", PM.CurrentLevel.ToString(), 1);
		}
	} 

	// ResetLevel
	public void ResetLevel () {

		// Turn off all LevelEvents and re-setup for next use.
		for (int i = 0; i < LevelEvents.Length; i++) {
			LevelEvents[i].ResetLevelEvent();	
		}		

		// Finaly turn Level off.
		TurnOff();
	}
	
	
	// TurnOff: Turns all LevelEvents Off and gives them a reference to level. Also setup the event.
	private void TurnOff() {
		for (int i = 0; i < LevelEvents.Length; i++) {
			LevelEvents[i].gameObject.SetActive(false);
			// Each event gets its Level reference before Setup runs.
			LevelEvents[i].Level = this;
			LevelEvents[i].Setup();
		}
		// The level stays inactive until StartLevel activates it again.
		this.gameObject.SetActive(false);
    }
}
