/*
 * Reads a level number from the digits in the button's name, hides the lock when that level is
 * unlocked, and starts the level when pressed.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class PE_LevelSelectionButton : MonoBehaviour
{
    int Num;
    PE_ParkingManager PM;

    void Start ()
    {
        PM = FindObjectOfType<PE_ParkingManager>();
    }

    void OnEnable ()
    {
        // Only the last piece counts, and a failed parse sets Num to 0: "Level12" gives "", "12",
        // so Num is 12, while "Level3Btn" gives "", "3", "" and leaves Num at 0.
        string[] substrings = Regex.Split(transform.name, @"\D+");
        foreach (string value in substrings)
        {
            int.TryParse(value, out Num);
        }
        // GetInt returns 0 for a missing key, so a first run stores 1 and level 1 is always open.
        if (PlayerPrefs.GetInt("Game_LevelsUnlocked") == 0)
            PlayerPrefs.SetInt("Game_LevelsUnlocked", 1);

        if(Num<=PlayerPrefs.GetInt("Game_LevelsUnlocked"))
        {
            transform.Find("LevelLock").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Checks the unlock again, then makes this the manager's current level and starts it.
    /// </summary>
    public void LevelButtonPressed ()
    {
        if (Num <= PlayerPrefs.GetInt("Game_LevelsUnlocked"))
        {
            PM.CurrentLevel = Num;
            PM.StartLevel(PM.CurrentLevel);
        }
    }
}
