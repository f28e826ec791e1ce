/*
 * Plays the game through Play's text commands (boot, pref, wait, click, drive, key) and checks
 * scene objects, PlayerPrefs and the captured console log for the garage, level selection, level
 * start, parking timer, direction arrow and level-finish reward. Each test boots a fresh run
 * first, then issues commands in order. Objects are looked up again from the scene through Play's
 * finders. Checks made right after a click, before any wait, see the fade still covering the
 * screen. Checks made after the wait see the change applied.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
    /// <summary>
    /// A button counts as locked while its LevelLock child is active. GameObject.Find only finds
    /// active objects, so the button itself must be showing.
    /// </summary>
    static bool Locked(string button) => Play.Active(button).transform.Find("LevelLock").gameObject.activeSelf;

    [Fact]
    public void PlayGameOpensTheGarageBehindTheFade()
    {
        Play.Boot(toGame: false);
        // Without toGame the boot does not wait, so "wait 4" carries the run past the splash. The
        // gold pref set first is what the garage later shows as "70".
        Play.Run("pref Game_Gold 70", "wait 4", "click MainMenu PlayGame");
        // Right after the click the fade is running and the main menu is still up. The swap to the
        // garage happens behind the fade and is finished by the following "wait 1".
        Assert.True(Play.Fader.FadingIn && Play.Active("MainMenuUI") != null);
        Play.Run("wait 1");
        var garage = Play.PM.Garage;
        var orbit = Play.Camera.GetComponent<RCC_CameraOrbit>();
        Assert.Null(Play.Active("MainMenuUI"));
        Assert.True(garage.GarageUI.activeSelf && garage.Cars[0].activeSelf);
        Assert.Equal("70", garage.GoldText.text);
        // In the garage the orbit camera replaces the driving camera. It targets the first car and
        // starts at OrbitCamStartPos.
        Assert.True(orbit.enabled && !Play.Camera.enabled);
        Assert.Equal(garage.Cars[0].transform, orbit.target);
        Assert.Equal(garage.OrbitCamStartPos.position, orbit.transform.position);
        Assert.True(Play.Fader.FadingOutDone);
    }

    [Fact]
    public void LevelSelectionOpensLevelsInTurn()
    {
        Play.Boot();
        Play.Run("click ParkingManager ShowLevelSelection");
        Assert.False(Locked("Level1"));
        Assert.True(Locked("Level2"));
        // A fresh run has one level unlocked, so pressing the locked Level2 button opens nothing.
        Assert.Equal(1, PlayerPrefs.GetInt("Game_LevelsUnlocked"));
        Play.Run("click Level2 LevelButtonPressed", "wait 1");
        Assert.False(Play.PM.InGameUI.activeSelf);
        Play.Run("click Level1 LevelButtonPressed", "wait 1");
        Assert.True(Play.PM.InGameUI.activeSelf);
        // "key F" finishes the running level 1. That raises the unlocked count, so Level2 shows no
        // lock when the selection is reopened.
        Play.Run("key F", "wait 1", "click ParkingManager ShowLevelSelection");
        Assert.False(Locked("Level2"));
    }

    [Fact]
    public void StartingALevelSpawnsTheCarBehindTheFade()
    {
        Play.Boot();
        Play.Run("click MainMenu PlayGame", "wait 1", "click ParkingManager ShowLevelSelection", "click Level1 LevelButtonPressed");
        Assert.True(Play.Fader.FadingIn && !Play.PM.InGameUI.activeSelf);
        Play.Run("wait 1");
        var pm = Play.PM;
        var car = pm.PlayerCar;
        Assert.True(pm.InGameUI.activeSelf && pm.Controls.activeSelf && pm.DirectionArrow.activeSelf);
        Assert.False(pm.Garage.GarageUI.activeSelf || pm.Menu_LevelSelection.activeSelf);
        Assert.Equal(1, Time.timeScale);
        // The car spawns at marker 0, the level's start. Marker 1 is already active as the first
        // target.
        Assert.Equal(Play.Marker(1, 0).transform.position, car.transform.position);
        Assert.True(car.CarController.engineRunning && Play.Camera.enabled);
        Assert.Equal(car.transform, Play.Camera.playerCar);
        Assert.True(pm.Levels[0].gameObject.activeSelf && Play.Marker(1, 0).gameObject.activeSelf && Play.Marker(1, 1).gameObject.activeSelf);
        Assert.True(Play.Fader.FadingOutDone);
        // Starting level 1 shows no interstitial, but starting level 2 does and logs the analytics
        // call.
        Assert.False(Play.Logged("Ads: interstitial shown"));

        Play.Run("pref Game_LevelsUnlocked 2");
        Play.StartLevel(2);
        Assert.True(Play.Logged("Ads: interstitial shown") && Play.Logged("Analytics: Ads/Interstitial/Called 1"));
    }

    [Fact]
    public void ParkingStillForThreeSecondsFinishesTheSpot()
    {
        Play.Boot();
        Play.StartLevel(1);
        var pm = Play.PM;
        var fill = pm.ParkingTimer.transform.Find("FillCircle").GetComponent<UnityEngine.UI.Image>();
        // Parking needs 3 s standing still on the spot. After 1.5 s the fill is 1.5 / 3 = 0.5,
        // inside 0.45–0.55.
        Play.Run("drive L1_Spot", "wait 1.5");
        Assert.True(pm.ParkingTimer.activeSelf && pm.SM.ParkingTimerSource.isPlaying);
        Assert.InRange(fill.fillAmount, 0.45f, 0.55f);
        // 1.5 + 1.6 = 3.1 s passes 3 s. Marker 1 is done and hidden, and marker 2 becomes the
        // current target.
        Play.Run("wait 1.6");
        Assert.True(Play.Logged("Sound: LevelEventFinish"));
        Assert.False(Play.Marker(1, 1).gameObject.activeSelf || pm.ParkingTimer.activeSelf || pm.SM.ParkingTimerSource.isPlaying);
        Assert.True(Play.Marker(1, 2).gameObject.activeSelf);
        Assert.Equal(Play.Marker(1, 2).transform, pm.Levels[0].CurrentlevelTarget);
    }

    [Fact]
    public void ParkingTimerResetsOnLeavingPausesWhileMovingAndNeedsARunningEngine()
    {
        Play.Boot();
        Play.StartLevel(1);
        var pm = Play.PM;
        var spot = Play.Marker(1, 1).gameObject;
        // Leaving after 2 s hides the timer, and the next entry starts again from zero.
        Play.Run("drive L1_Spot", "wait 2", "leave L1_Spot");
        Assert.False(pm.ParkingTimer.activeSelf);
        Play.Run("drive L1_Spot", "wait 2");
        // Moving pauses the timer without resetting it: 2 s still, then 2 s moving leaves the spot
        // active. Then 1.1 s still finishes it, because 2 + 1.1 = 3.1 s.
        pm.PlayerCar.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0.25f);
        Play.Run("wait 2");
        Assert.True(spot.activeSelf);
        pm.PlayerCar.GetComponent<Rigidbody>().velocity = Vector3.zero;
        Play.Run("wait 1.1");
        Assert.False(spot.activeSelf);

        // With the engine killed, entering marker 2 never starts the timer, even after 4 s.
        pm.PlayerCar.CarController.killEngine();
        Play.Marker(1, 2).gameObject.SendMessage("OnTriggerEnter", pm.PlayerCar.GetComponent<Collider>());
        Play.Run("wait 4");
        Assert.True(Play.Marker(1, 2).gameObject.activeSelf);
        Assert.False(pm.ParkingTimer.activeSelf);
    }

    [Fact]
    public void DirectionArrowFacesTheCurrentTarget()
    {
        // Heading from one transform to the other in degrees, measured from +z toward +x, then
        // wrapped into [0, 360) like eulerAngles.y. For example, dx = -1 and dz = 0 gives -90,
        // then (-90 + 360) % 360 = 270.
        static float Yaw(Transform from, Transform to) =>
            (float)((Math.Atan2(to.position.x - from.position.x, to.position.z - from.position.z) * 180 / Math.PI + 360) % 360);
        Play.Boot();
        Play.StartLevel(1);
        var arrow = Play.PM.DirectionArrow.transform;
        Assert.Equal(Yaw(arrow, Play.Marker(1, 1).transform), arrow.eulerAngles.y, 2);
        Play.Run("drive L1_Spot", "wait 3.1");
        Assert.Equal(Yaw(arrow, Play.Marker(1, 2).transform), arrow.eulerAngles.y, 2);
    }

    [Fact]
    public void FinishingStopsTheCarAndRewardsGold()
    {
        Play.Boot(toGame: false);
        // With the counter at 2, finishing the level shows the rating prompt and resets the
        // counter to 0.
        Play.Run("pref RateGameCounter 2", "wait 4");
        Play.StartLevel(1);
        var pm = Play.PM;
        // The spot and then the finish are each held still for 3.1 s. The extra 0.5 s lets the end
        // menu appear.
        Play.Run("drive L1_Spot", "wait 3.1", "drive L1_Finish", "wait 3.1", "wait 0.5");
        Assert.False(pm.PlayerCar.CarController.engineRunning);
        Assert.True(Play.Logged("Rateme: rating prompt shown"));
        Assert.Equal(0, PlayerPrefs.GetInt("RateGameCounter"));
        Assert.Equal(2, PlayerPrefs.GetInt("Game_LevelsUnlocked"));
        Assert.True(pm.Menu_LevelFinished.activeSelf && pm.ShowGoldAmount.activeSelf && Play.Logged("Sound: Finish"));
        Assert.True(Play.Logged("Analytics: Levels/Finished/1 1") && !Play.Logged("Ads: interstitial shown"));
        // The active coins are the ones in flight. Gold stays 0 until they land.
        int flying = pm.GoldCoins.Count(c => c.gameObject.activeSelf);
        Assert.InRange(flying, 10, pm.GoldCoins.Length - 1);
        Assert.Equal(0, Play.GM.Gold);
        Play.Run("wait 1.5");
        // Each flying coin is worth 10, so 12 coins give "120" in the game manager, the Game_Gold
        // pref (stored as a string), the finished menu and the garage.
        var gold = (flying * 10).ToString();
        Assert.Equal(gold, Play.GM.Gold.ToString());
        Assert.Equal(gold, PlayerPrefs.GetString("Game_Gold"));
        Assert.Equal(gold, pm.GoldAmount.text);
        Assert.Equal(gold, pm.Garage.GoldText.text);
        Assert.True(Play.Logged("Sound: CashReward") && Play.Fader.FadingOutDone);
    }
}
