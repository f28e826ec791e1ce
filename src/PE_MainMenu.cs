/*
 * Shows the main menu on start, and on play fades the screen in, waits until the fade is done,
 * then hides the menu and opens the garage.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class PE_MainMenu : MonoBehaviour
{
    public GameObject MainMenuUI;

    void Start ()
    {
        MainMenuUI.SetActive(true);
    }

    public void PlayGame ()
    {
        StartCoroutine(PlayGameIE());
    }

    IEnumerator PlayGameIE()
    {
        ScreenFader Sf = FindObjectOfType<ScreenFader>();
        Sf.StartFadeIn();

        while (!Sf.FadingInDone)yield return null;

        MainMenuUI.SetActive(false);
        GetComponent<PE_Garage>().OpenGarage();
    }
}
