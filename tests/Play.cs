// Runs the program in-process, as `dotnet run --project example` does, one command at a time.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
    public static StringWriter Log;

    /// <summary>A new run of the program (statics as a new process has them); by default played into the game scene.</summary>
    public static void Boot(bool toGame = true)
    {
        foreach (var t in new[] { typeof(NativeGCMListener), typeof(NativeNotificationListener) })
            t.GetField("_instanceFound", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        Console.SetOut(Log = new StringWriter());
        Host.Boot();
        if (toGame) Host.Wait(4);
    }

    public static string Run(params string[] lines)
    {
        string screen = null;
        foreach (var line in lines) screen = Host.Run(line);
        return screen;
    }

    /// <summary>Level selection, then level n's button, played until the level runs.</summary>
    public static void StartLevel(int n) =>
        Run("click ParkingManager ShowLevelSelection", "click Level" + n + " LevelButtonPressed", "wait 1");

    /// <summary>A new run into the game with level 2 unlocked, played until level 2 runs.</summary>
    public static void StartLevelTwo()
    {
        Boot();
        Run("pref Game_LevelsUnlocked 2");
        StartLevel(2);
    }

    public static PE_ParkingManager PM => Object.FindObjectOfType<PE_ParkingManager>();
    public static PE_GameManager GM => Object.FindObjectOfType<PE_GameManager>();
    public static ScreenFader Fader => Object.FindObjectOfType<ScreenFader>();
    public static RCC_Camera Camera => Object.FindObjectOfType<RCC_Camera>();
    public static GameObject Active(string name) => GameObject.Find(name);
    public static PE_LevelEvent Marker(int level, int i) => PM.Levels[level - 1].GetComponentsInChildren<PE_LevelEvent>(true)[i];
    public static bool Logged(string text) => Log.ToString().Contains(text);
}
