/*
 * Fades a full-screen Image by stepping its alpha each frame. StartFadeIn raises alpha until it is
 * opaque and keeps the image shown; StartFadeOut lowers it to clear and hides the image. Callers
 * poll FadingInDone or FadingOutDone. The component disables itself when idle, so Update runs only
 * during a fade.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenFader : MonoBehaviour {

    public bool FadingIn;
    public bool FadingOut;
    public bool StartFadedIn;

    public float FadeSpeed = 0.1f;

    public bool FadingInDone;
    public bool FadingOutDone;
    public bool StartWithFadeOut = true;

    Image Fader;
    Color FC;

    void Start () 
    {
        Fader = GetComponent<Image>();
        // Disabled until a fade starts, so Update does not run at rest.
        enabled = false;

        FC = Fader.color;
        FC.a = 0;

        if (StartWithFadeOut)
        {
            // Starts just under opaque, so the fade-out begins at once from a covered screen.
            FC.a = 0.99f;
            Fader.color = FC;

            StartFadeOut();
        }
        if (StartFadedIn)
        {
            FC.a = 0.99f;
            Fader.color = FC;
        }
        Fader.color = FC;

    }
	
    public void StartFadeIn ()
    {
        FadingIn = true;
        FadingOut = false;
        FadingInDone = false;
        FadingOutDone = false;
        Fader.enabled = true;
        enabled = true;
    }

    public void StartFadeOut()
    {
        FadingIn = false;
        FadingOut = true;
        FadingInDone = false;
        FadingOutDone = false;
        Fader.enabled = true;
        enabled = true;
    }

    public void SetAlphaZero()
    {
        FC = Fader.color;
        FC.a = 0;
        Fader.color = FC;

        FadingOutDone = true;
        FadingIn = false;
        FadingOut = false;
        Fader.enabled = false;
        enabled = false;
    }

	/// <summary>
	/// Steps are per frame, not per second: with FadeSpeed 0.1, fade-in adds 0.05 and takes 20
	/// frames from 0 to 1, while fade-out subtracts 0.2 and takes 5 frames from 0.99.
	/// </summary>
	void Update ()
    {
        FC = Fader.color;

        if (FadingIn)
        {
            FC.a += FadeSpeed / 2;
        }

        if (FadingOut)
        {
            FC.a -= FadeSpeed * 2;
        }
        Fader.color = FC;

        if (FC.a <= 0f && FadingOut)
        {
            FadingOutDone = true;
            FadingIn = false;
            FadingOut = false;
            Fader.enabled = false;
            enabled = false;
        }
        // A finished fade-in leaves the Image enabled, so the screen stays covered until a
        // fade-out.
        if (FC.a >= 1f && FadingIn)
        {
            FadingInDone = true;
            FadingIn = false;
            FadingOut = false;
            enabled = false;
        }
	}

    /// <summary>
    /// Loads an ad and logs an analytics event only when those singletons exist.
    /// </summary>
    public void ShowAdvertisement()
    {
        Debug.Log("SHOW ADVERTISEMENT!");

        if (AdsHandler.Instance != null)
        {
            AdsHandler.Instance.LoadAd();
        }

        if (GoogleAnalyticsV4.instance != null)
        {
            GoogleAnalyticsV4.instance.LogEvent("Ads", "Interstitial", "Called", 1);
        }
    }
}
