// Stand-ins for the outside services the scripts call: the ad network (AdsHandler), analytics
// (GoogleAnalyticsV4), the rating prompt (ZenmerexGames) and the tweening library's namespace
// (DG.Tweening, imported but unused). Nothing is shown or sent: each says what it would do with
// Debug.Log. The house-ads settings (vg_interstitial) are settings, not a service.
using System;
using UnityEngine;

namespace DG.Tweening
{
    // The library's entry point; the scripts only import the namespace.
    public static class DOTween { }
}

public class AdsHandler : MonoBehaviour
{
    public static AdsHandler Instance;
    void Awake() { Instance = this; }
    public void LoadAd() { Debug.Log("Ads: interstitial shown"); }
}

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public static GoogleAnalyticsV4 instance;
    void Awake() { instance = this; }
    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Debug.Log("Analytics: " + eventCategory + "/" + eventAction + "/" + eventLabel + " " + value);
    }
}

namespace ZenmerexGames.Common
{
    /// <summary>The one component of type T in the scene, made on first use.</summary>
    public static class Singleton<T> where T : MonoBehaviour, new()
    {
        static T instance;
        public static T Instance =>
            instance != null ? instance : instance = UnityEngine.Object.FindObjectOfType<T>() ?? new GameObject(typeof(T).Name).AddComponent<T>();
    }
}

namespace ZenmerexGames.Rateme
{
    public class RatemeHandler : MonoBehaviour
    {
        public void ShowNow() { Debug.Log("Rateme: rating prompt shown"); }
    }
}

/// <summary>House-ads settings. The link points at this machine; HOUSEADS_LINK changes it.</summary>
public static class vg_interstitial
{
    public static string houseadslink = Environment.GetEnvironmentVariable("HOUSEADS_LINK") ?? "http://127.0.0.1:8080";
    public static string GAndroidPushNotId = Environment.GetEnvironmentVariable("PUSH_SENDER_ID") ?? "parking-sender";
    public static string GBundleId = "com.example.parking";
}
