/*
 * Waits three seconds, starts the scene's ScreenFader fade-in, waits frame by frame until it
 * reports the fade is done, then loads the scene at build index 1.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MoveToGameScene : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	StartCoroutine(go());
	}
	
	
	
	IEnumerator go()
	{
	
	yield return new WaitForSeconds(3);
	ScreenFader Sf= FindObjectOfType<ScreenFader>();


		Sf.StartFadeIn();

        while (!Sf.FadingInDone)
        {
            yield return null;
        }



		 SceneManager.LoadScene(1);
	
	}
}
