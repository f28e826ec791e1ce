/*
 * Drives the game between levels and menus. It holds the 1-based CurrentLevel, the level list, the
 * UI panels and the spawned PlayerCar. StartLevel fades the screen in, resets every level and
 * destructible, spawns the selected garage car at the level's spawn point, sets the follow camera,
 * starts the level and fades out. Menus switch by closing all panels and then opening one, and
 * pausing sets timeScale to 0 until ResumeGame sets it back to 1.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

using DG.Tweening;

public class PE_ParkingManager : MonoBehaviour {
    /// <summary>
    /// 1-based; Levels are indexed with CurrentLevel - 1.
    /// </summary>
    public int CurrentLevel = 1;
    public GameObject ParkingTimer;
    public PE_GoldCoin[] GoldCoins;
    public PE_Level[] Levels;
    public GameObject InGameUI;
    public GameObject Controls;
    public GameObject Menu_PauseGame;
    public GameObject Menu_LevelFinished;
    public GameObject Menu_LevelFailed;
    public GameObject Menu_GameFinished;
    public GameObject Menu_LevelSelection;
    public GameObject ShowGoldAmount;
    public GameObject DirectionArrow;
    PE_Destructable[] Destructables;
    public Text GoldAmount;

    [HideInInspector]
    public PE_Car PlayerCar;

    [HideInInspector]
    public PE_GameManager GM;
    [HideInInspector]
    public PE_Garage Garage;
    [HideInInspector]
    public PE_SoundManager SM;

    void Start ()
    {
        Destructables = FindObjectsOfType<PE_Destructable>();
        GM = FindObjectOfType<PE_GameManager>();
        Garage = FindObjectOfType<PE_Garage>();
        SM = FindObjectOfType<PE_SoundManager>();

        CloseAllMenus();
        ShowControls(false);
    }

    void Update()
    {
        // The F key forces the current level to finish.
        if (Input.GetKeyDown(KeyCode.F))
            Levels[CurrentLevel - 1].FinishLevel();
    }

    public void CloseAllMenus()
    {
        if (Menu_PauseGame.activeSelf)
            Menu_PauseGame.SetActive(false);

        if (Menu_LevelFinished.activeSelf)
            Menu_LevelFinished.SetActive(false);

        if (Menu_LevelFailed.activeSelf)
            Menu_LevelFailed.SetActive(false);

        if (Menu_GameFinished.activeSelf)
            Menu_GameFinished.SetActive(false);

        if (Menu_LevelSelection.activeSelf)
            Menu_LevelSelection.SetActive(false);

        if (ShowGoldAmount.activeSelf)
            ShowGoldAmount.SetActive(false);
    }

    public void ChangeControls()
    {
        // Flips the global RCC setting between steering-wheel and other steering input.
        RCC_Settings.Instance.useSteeringWheelForSteering = !RCC_Settings.Instance.useSteeringWheelForSteering;
    }

    public void ShowControls (bool Show)
    {
        DirectionArrow.SetActive(Show);
        Controls.SetActive(Show);
    }

    public void PauseGame()
    {
        // Pausing is ignored while any end screen or level selection is showing.
        if (Menu_LevelFailed.activeSelf || Menu_LevelFinished.activeSelf || Menu_LevelSelection.activeSelf ||Menu_GameFinished.activeSelf)
            return;

        Time.timeScale = 0;
        CloseAllMenus();
        Menu_PauseGame.SetActive(true);
        ShowControls(false);

        // Mutes the player car by setting each of its RCC audio sources to volume 0.
        for (int i = 0; i < PlayerCar.GetComponent<RCC_CarControllerV3>().AudioSources.Count; i++)
        {
            Debug.Log(PlayerCar.GetComponent<RCC_CarControllerV3>().AudioSources[i]);

            PlayerCar.GetComponent<RCC_CarControllerV3>().AudioSources[i].volume = 0;
        }
    }

    public void ResumeGame()
    {
        Time.timeScale = 1;
        CloseAllMenus();
    }

    public void StartLevel(int index)
    {
        StartCoroutine(StartLevelIE(index));
    }

    /// <summary>
    /// Runs while the screen is covered: it waits for the fade-in before resetting and spawning,
    /// and fades out at the end.
    /// </summary>
    IEnumerator StartLevelIE(int index)
    {
        ScreenFader Sf = FindObjectOfType<ScreenFader>();
        Sf.StartFadeIn();

        while (!Sf.FadingInDone)yield return null;

        // An advertisement is requested only from level 2 onward.
        if (CurrentLevel > 1)
            Sf.ShowAdvertisement();

        //ResetGame
        for (int i = 0; i < Levels.Length; i++)
        {
            Levels[i].ResetLevel();
        }
        for (int i = 0; i < Destructables.Length; i++)
        {
            Destructables[i].Reset();
        }

        InGameUI.SetActive(true);
        ShowControls(true);

        Garage.CloseGarage();

        // The shown callers pass CurrentLevel as index, so this resets the same level that is
        // about to start.
        Levels[CurrentLevel - 1].ResetLevel();
        ResumeGame();

        //Destroy PlayerCar
        if (PlayerCar != null)
            Destroy(PlayerCar.gameObject);

        //Instantiate PlayerCar
        GameObject TempCar = Instantiate((GameObject)Resources.Load(Garage.Cars[PlayerPrefs.GetInt("SelectedCar")].name, typeof(GameObject)));
        PlayerCar = TempCar.GetComponent<PE_Car>();
        PlayerCar.transform.position = Levels[index - 1].Spawn.transform.position;
        PlayerCar.transform.eulerAngles = Levels[index - 1].Spawn.transform.eulerAngles;
        PlayerCar.CarController.StartEngine();

        //SetCamera
        GM.SetCameraMode(PE_GameManager.CameraMode.Follow, PlayerCar.gameObject);
        Levels[index - 1].StartLevel();

        Sf.StartFadeOut();
    }

    public void StopCurrentLevel()
    {
        // Does nothing when CurrentLevel is past the last level.
        if (CurrentLevel > Levels.Length)         
            return;      

        if (PlayerCar != null)
            Destroy(PlayerCar.gameObject);

        Levels[CurrentLevel - 1].ResetLevel();
        ParkingTimer.SetActive(false);
    }

    public void RestartLevel ()
    {
        StopCurrentLevel();
        StartLevel(CurrentLevel);
        ResumeGame();
    }

    public void NextLevel ()
    {
        StopCurrentLevel();
        // CurrentLevel is incremented here with no upper check.
        CurrentLevel += 1;
        StartLevel(CurrentLevel);
        ResumeGame();

    }

    public void ShowLevelSelection ()
    {
        CloseAllMenus();
        Menu_LevelSelection.SetActive(true);
        ShowControls(false);
    }

    public void ShowLevelFinished ()
    {
        CloseAllMenus();
        Menu_LevelFinished.SetActive(true);
        ShowControls(false);
    }

    public void ShowLevelFailed ()
    {
        CloseAllMenus();
        Menu_LevelFailed.SetActive(true);
        ShowControls(false);
    }

    public void ShowGameFinished ()
    {
        CloseAllMenus();
        Menu_GameFinished.SetActive(true);
        ShowControls(false);
    }

    /// <summary>
    /// Shows the game manager's current gold count as text.
    /// </summary>
    public void UpdateGold()
    {
        GoldAmount.text = GM.Gold.ToString();
    }
}
