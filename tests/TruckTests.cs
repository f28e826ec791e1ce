/*
 * Covers level 2, where play starts in a truck towing a trailer. The truck reaches a return spot
 * and hands control to the player car, which is loaded onto the trailer as a stripped copy before
 * the truck drives on to the finish. Truck is level 2's StartCar, and Sides are its trailer box
 * colliders tagged TrailerColliders. Both are looked up again on each use. Restarting must put the
 * truck and trailer back and reattach their joint.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class TruckTests
{
    static PE_Car Truck => Play.PM.Levels[1].StartCar;
    static BoxCollider[] Sides => Truck.Trailer.GetComponentsInChildren<BoxCollider>().Where(c => c.CompareTag("TrailerColliders")).ToArray();

    [Fact]
    public void LevelTwoStartsWithTheTruck()
    {
        Play.Boot();
        Play.Run("pref Game_LevelsUnlocked 2", "click ParkingManager ShowLevelSelection", "click Level2 LevelButtonPressed");
        while (Play.PM.PlayerCar == null) Engine.Frame();
        Assert.False(Play.PM.PlayerCar.CarController.engineRunning);
        Assert.True(Truck.CarController.engineRunning);
        Assert.False(Truck.TrailerRamp.activeSelf);
        Assert.Equal(Truck.transform, Play.Camera.playerCar);
    }

    [Fact]
    public void TruckHandsBackToThePlayerCar()
    {
        Play.StartLevelTwo();
        // The sides are disabled first, so the hand-back at L2_Return is shown to re-enable them.
        foreach (var c in Sides) c.enabled = false;
        Play.Run("drive L2_Return", "wait 3.1");
        var car = Play.PM.PlayerCar;
        Assert.True(car.gameObject.activeSelf && car.CarController.engineRunning);
        Assert.False(Truck.CarController.engineRunning);
        Assert.All(Sides, c => Assert.True(c.enabled));
        Assert.True(Truck.TrailerFloorCollider.activeSelf && Truck.TrailerRamp.activeSelf);
        Assert.Equal(car.transform, Play.Camera.playerCar);
    }

    [Fact]
    public void PlayerCarIsLoadedOntoTheTrailerAndTheTruckFinishes()
    {
        Play.StartLevelTwo();
        Play.Run("drive L2_Return", "wait 3.1", "drive L2_Load", "wait 3.1");
        var car = Play.PM.PlayerCar;
        var cargo = Play.PM.Levels[1].TempCarInTrailer;
        Assert.False(car.gameObject.activeSelf || car.CarController.engineRunning);
        // The cargo copy sits where the car was, parented to the trailer. Its tag, wheel
        // colliders, hood camera, driving, physics and collider components are all removed.
        Assert.Equal(car.transform.position, cargo.transform.position);
        Assert.Equal(Truck.Trailer, cargo.transform.parent);
        Assert.Equal("Untagged", cargo.tag);
        Assert.Null(cargo.transform.Find("WheelColliders"));
        Assert.Null(cargo.transform.Find("HoodCamera"));
        Assert.True(cargo.GetComponent<RCC_CarControllerV3>() == null && cargo.GetComponent<RCC_CameraConfig>() == null && cargo.GetComponent<PE_Car>() == null);
        Assert.True(cargo.GetComponentInChildren<RCC_Chassis>() == null && cargo.GetComponentInChildren<MeshCollider>() == null);
        Assert.True(cargo.GetComponent<Rigidbody>() == null && cargo.GetComponent<BoxCollider>() == null);
        // While the truck carries the car, the side colliders are off, the floor collider is on
        // and the ramp is hidden.
        Assert.All(Sides, c => Assert.False(c.enabled));
        Assert.True(Truck.TrailerFloorCollider.GetComponent<BoxCollider>().enabled);
        Assert.False(Truck.TrailerRamp.activeSelf);
        Assert.True(Truck.CarController.engineRunning);
        Assert.Equal(Truck.transform, Play.Camera.playerCar);

        Play.Run("drive L2_Finish", "wait 3.1", "wait 0.5");
        Assert.True(Play.PM.Menu_GameFinished.activeSelf);
    }

    [Fact]
    public void RestartingLevelTwoPutsTheTruckAndTrailerBack()
    {
        Play.StartLevelTwo();
        Vector3 truckAt = Truck.transform.position, trailerAt = Truck.Trailer.position;
        var joint = Truck.Trailer.GetComponent<ConfigurableJoint>();
        var body = joint.connectedBody;
        Play.Run("drive L2_Return", "wait 3.1", "drive L2_Load", "wait 3.1");
        var cargo = Play.PM.Levels[1].TempCarInTrailer;
        // The trailer is moved away so that its return to trailerAt proves a reset.
        Truck.Trailer.position = new Vector3(1, 2, 3);
        Play.Run("click ParkingManager RestartLevel");
        bool detached = false;
        // At some frame within 60, the truck and trailer must both be kinematic with the joint
        // unhooked. Afterwards they are restored, rejoined to the original body and dynamic again.
        for (int i = 0; i < 60; i++)
        {
            Engine.Frame();
            detached |= Truck.GetComponent<Rigidbody>().isKinematic && Truck.Trailer.GetComponent<Rigidbody>().isKinematic && joint.connectedBody == null;
        }
        Assert.True(detached);
        Assert.Equal(truckAt, Truck.transform.position);
        Assert.Equal(trailerAt, Truck.Trailer.position);
        Assert.Equal(body, joint.connectedBody);
        Assert.False(Truck.GetComponent<Rigidbody>().isKinematic || Truck.Trailer.GetComponent<Rigidbody>().isKinematic);
        // Restarting destroys the cargo copy.
        Assert.True(cargo == null);
        Assert.All(Sides, c => Assert.True(c.enabled));
    }
}
