/*
 * Checks start-up: at 3.1 s the splash is still in scene 0 and fading, and by 3.5 s scene 1 is
 * loaded with both listeners kept. A recorded session replayed line by line reaches level 1's
 * finish with gold earned.
 */
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void SplashCoversTheScreenThenLoadsTheGameKeepingTheListeners()
    {
        Play.Boot(toGame: false);
        Host.Wait(3.1f);
        Assert.Equal(0, Engine.Scene);
        Assert.True(Play.Fader.FadingIn);
        Host.Wait(0.4f);
        Assert.Equal(1, Engine.Scene);
        Assert.NotNull(Object.FindObjectOfType<PE_ParkingManager>());
        Assert.NotNull(Object.FindObjectOfType<NativeGCMListener>());
        Assert.NotNull(Object.FindObjectOfType<NativeNotificationListener>());
    }

    [Fact]
    public void SessionPlaysFromTheSplashToLevelOnesFinish()
    {
        Play.Boot(toGame: false);
        var screens = File.ReadAllLines("session.txt").Select(Host.Run).ToList();
        // At returns the first screen at or after from that contains the text. Feeding each hit in
        // as the next start forces the six screens to appear in this order.
        int At(string shown, int from) => screens.FindIndex(from, s => s.Contains(shown));
        int step = 0;
        foreach (var shown in new[] { "MainMenuUI", "GarageUI", "Menu_LevelSelection", "InGameUI", "ParkingTimer", "Menu_LevelFinished" })
            Assert.True((step = At(shown, step)) >= 0, shown);
        Assert.True(Play.GM.Gold > 0);
        Assert.Contains("| gold " + Play.GM.Gold + " | level 1", screens.Last());
    }
}
