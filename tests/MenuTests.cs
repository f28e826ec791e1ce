/*
 * Covers the in-level menus: pause and resume, a failed menu blocking pause, restart, next level,
 * level selection, control switching, quitting, and leaving the last level for the garage. Each
 * test starts a level through Play, clicks ParkingManager and GameManager buttons, and checks the
 * time scale, menu objects, car audio, prefs and the log.
 */
using StandIn;
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void PauseStopsTimeAndMutesTheEngineUnlessAnEndMenuIsOpen()
    {
        Play.Boot();
        Play.StartLevel(1);
        var pm = Play.PM;
        Play.Run("click ParkingManager PauseGame");
        Assert.Equal(0, Time.timeScale);
        Assert.True(pm.Menu_PauseGame.activeSelf && !pm.Controls.activeSelf);
        // Pausing sets every car audio source's volume to 0.
        Assert.All(pm.PlayerCar.CarController.AudioSources, s => Assert.Equal(0, s.volume));
        Play.Run("click ParkingManager ResumeGame");
        Assert.Equal(1, Time.timeScale);
        Assert.False(pm.Menu_PauseGame.activeSelf);

        Play.Run("click ParkingManager ShowLevelFailed");
        Assert.True(pm.Menu_LevelFailed.activeSelf && !pm.Controls.activeSelf);
        // While the failed menu is open, a pause click leaves time running and the pause menu
        // hidden.
        Play.Run("click ParkingManager PauseGame");
        Assert.Equal(1, Time.timeScale);
        Assert.False(pm.Menu_PauseGame.activeSelf);
    }

    [Fact]
    public void RestartNextLevelSelectionControlsAndQuit()
    {
        Play.Boot();
        Play.StartLevel(1);
        var pm = Play.PM;
        var first = pm.PlayerCar;
        Play.Run("drive L1_Spot", "wait 3.1", "click ParkingManager RestartLevel", "wait 1");
        // Unity's == reports destroyed objects as null. This shows the restart destroyed the old
        // car and spawned a new one at marker 0.
        Assert.True(first == null);
        Assert.Equal(Play.Marker(1, 0).transform.position, pm.PlayerCar.transform.position);
        Assert.True(Play.Marker(1, 1).gameObject.activeSelf);
        // A restart also resets a partly filled timer. Carried over, 2 s plus 1.2 s would reach
        // 3.2 s, yet marker 1 stays active.
        Play.Run("drive L1_Spot", "wait 2", "click ParkingManager RestartLevel", "wait 1", "drive L1_Spot", "wait 1.2");
        Assert.True(Play.Marker(1, 1).gameObject.activeSelf);

        Play.Run("click ParkingManager NextLevel", "wait 1");
        Assert.Equal(2, pm.CurrentLevel);
        Assert.True(pm.Levels[1].gameObject.activeSelf && !pm.Levels[0].gameObject.activeSelf);

        Play.Run("click ParkingManager ShowLevelSelection");
        Assert.True(pm.Menu_LevelSelection.activeSelf && !pm.Controls.activeSelf);
        bool steering = RCC_Settings.Instance.useSteeringWheelForSteering;
        Play.Run("click ParkingManager ChangeControls");
        // ChangeControls flips the steering-wheel setting in RCC_Settings.
        Assert.NotEqual(steering, RCC_Settings.Instance.useSteeringWheelForSteering);
        Play.Run("click GameManager QuitGame");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void GarageFromTheLastLevelStopsIt()
    {
        Play.StartLevelTwo();
        var pm = Play.PM;
        var car = pm.PlayerCar;
        // Pausing first sets the time scale to 0. Going to the garage must restore it to 1,
        // destroy the car and hide level 2.
        Play.Run("drive L2_Return", "wait 1", "click ParkingManager PauseGame", "click GameManager GoToGarage", "wait 0.5");
        Assert.True(car == null);
        Assert.False(pm.Levels[1].gameObject.activeSelf || pm.ParkingTimer.activeSelf || pm.InGameUI.activeSelf);
        Assert.Equal(1, Time.timeScale);
        Assert.True(pm.Garage.GarageUI.activeSelf);
    }

    [Fact]
    public void KeyFFinishesTheLastLevelWithTheGameFinishedMenu()
    {
        Play.StartLevelTwo();
        Play.Run("key F", "wait 1");
        Assert.True(Play.PM.Menu_GameFinished.activeSelf && Play.Logged("Sound: GameFinish"));
        Assert.True(Play.Logged("Analytics: Levels/GameFinished/Level amount: 2 1") && Play.Logged("Analytics: Levels/Finished/2 1"));
        Assert.Equal(3, PlayerPrefs.GetInt("Game_LevelsUnlocked"));
        // Splitting into 3 pieces means the log holds exactly two interstitial entries.
        Assert.Equal(3, Play.Log.ToString().Split("Ads: interstitial shown").Length);
    }
}
