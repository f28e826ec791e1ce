/*
 * Checks level behaviour through a scripted harness. Each test boots the game, drives it with text
 * commands through Play.Run or with single frames, and then asserts on scene objects. One test
 * breaks a destructable and expects a restart to undo the break and the changes made to it.
 * Another saves car paint and wheel prefs before a level starts and expects the spawned car to
 * show them. The last runs 600 frames and bounds the motion of several decorations.
 */
using System;
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using Xunit;

public class WorldTests
{
    [Fact]
    public void DestructablesBreakAboveTenAndComeBackAtTheNextStart()
    {
        Play.Boot();
        Play.StartLevel(1);
        var cone = Play.Active("Cone1").GetComponent<PE_Destructable>();
        var at = cone.transform.position;
        // A hit of 10 must leave the cone whole while 12 breaks it, so the break threshold lies
        // above 10 and at most 12.
        Play.Run("hit Cone1 10");
        Assert.False(cone.Destroyed);
        Assert.Equal(0, cone.gameObject.layer);
        Play.Run("hit Cone1 12");
        Assert.True(cone.Destroyed);
        Assert.Equal(LayerMask.NameToLayer("Destructable_Destroyed"), cone.gameObject.layer);
        // Moving, turning and pushing the broken cone gives the restart something to undo.
        cone.transform.position = new Vector3(9, 9, 9);
        cone.transform.eulerAngles = new Vector3(0, 90, 0);
        cone.GetComponent<Rigidbody>().velocity = new Vector3(1, 0, 0);
        Play.Run("click ParkingManager RestartLevel", "wait 1");
        Assert.False(cone.Destroyed);
        Assert.Equal(0, cone.gameObject.layer);
        Assert.Equal(at, cone.transform.position);
        Assert.Equal(Vector3.zero, cone.transform.eulerAngles);
        Assert.Equal(Vector3.zero, cone.GetComponent<Rigidbody>().velocity);
    }

    /// <summary>
    /// Reads the bottom-left pixel of the car's own material copy, and casts on the assumption that
    /// mainTexture is a Texture2D.
    /// </summary>
    static Color32 Paint(GameObject part, int material) =>
        ((Texture2D)part.GetComponent<MeshRenderer>().materials[material].mainTexture).GetPixel(0, 0);

    [Fact]
    public void SpawnedCarWearsTheSavedPaintAndWheels()
    {
        Play.Boot();
        Play.StartLevel(1);
        var car = Play.PM.PlayerCar;
        Assert.Equal(new Color32(255, 255, 255, 255), Paint(car.CarBody, 0));
        Assert.True(car.Wheel_RR.Wheels[0].activeSelf && !car.Wheel_RR.Wheels[1].activeSelf);

        // Boots without entering the game so the pref commands run before level 1 spawns the car.
        Play.Boot(toGame: false);
        // Glass alpha 80 and wheel alpha 00 both read back as 255 below, so only the colour
        // channels are checked.
        Play.Run("pref Car_0_Body FF0000FF", "pref Car_0_Glass 00FF0080", "pref Car_0_WheelColor 0000FF00", "pref Car_0_Wheels 1", "wait 4");
        Play.StartLevel(1);
        car = Play.PM.PlayerCar;
        Assert.Equal(new Color32(255, 0, 0, 255), Paint(car.CarBody, car.BodyMaterialIndex));
        Assert.Equal(new Color32(0, 255, 0, 255), Paint(car.CarBody, car.GlassMaterialIndex));
        foreach (var wheel in new[] { car.Wheel_FL, car.Wheel_FR, car.Wheel_RL, car.Wheel_RR })
        {
            Assert.True(wheel.Wheels[1].activeSelf && !wheel.Wheels[0].activeSelf);
            Assert.Equal(new Color32(0, 0, 255, 255), Paint(wheel.Wheels[1], 0));
        }
        var prefab = (GameObject)Resources.Load("Car", typeof(GameObject));
        // The paint must not reach the prefab, whose shared body material still has no texture.
        Assert.Null(prefab.GetComponent<PE_Car>().CarBody.GetComponent<MeshRenderer>().sharedMaterials[0].mainTexture);
    }

    [Fact]
    public void DecorationsMoveAsTheyShould()
    {
        Play.Boot();
        Transform Of(string name) => Play.Active(name).transform;
        var zs = new Dictionary<string, List<float>> { ["Shaker"] = new(), ["Turkey"] = new() };
        // low starts at 2 and high at 0 so the first sampled scale replaces both.
        float spin = Of("Spinner").eulerAngles.y, turn = Of("Turntable").eulerAngles.y, low = 2, high = 0;
        for (int i = 0; i < 600; i++)
        {
            Engine.Frame();
            foreach (var (name, z) in zs) z.Add(Of(name).eulerAngles.z);
            low = Math.Min(low, Of("HouseAd").localScale.x);
            high = Math.Max(high, Of("HouseAd").localScale.x);
        }
        Assert.InRange(low, 1f, 1.01f);
        Assert.InRange(high, 1.09f, 1.1f);
        // Over 600 frames the Spinner must turn 600 degrees and the Turntable 150, so a start of 0
        // wraps to 240 for the Spinner.
        Assert.Equal((spin + 600) % 360, Of("Spinner").eulerAngles.y, 2);
        Assert.Equal((turn + 150) % 360, Of("Turntable").eulerAngles.y, 1);
        // Euler z wraps into 0 to 360, so a swing of about 62 degrees either way shows as z up to
        // 62 or from 298.
        Assert.All(zs["Shaker"], z => Assert.True(z <= 62 || z >= 298));
        Assert.All(zs["Turkey"], z => Assert.True(z <= 11 || z >= 339));
        Assert.Contains(zs["Shaker"], z => z > 25 && z < 62);
        Assert.Contains(zs["Shaker"], z => z > 298 && z < 335);
        Assert.Contains(zs["Turkey"], z => z > 3 && z < 11);
        Assert.Contains(zs["Turkey"], z => z > 339 && z < 357);
        var billboard = Of("Billboard");
        var toCamera = Camera.main.transform.position - billboard.position;
        // Atan2 of the x and z offsets gives the yaw toward the camera, and adding 360 before the
        // modulo maps, for example, −30 to 330.
        Assert.Equal((Math.Atan2(toCamera.x, toCamera.z) * 180 / Math.PI + 360) % 360, billboard.eulerAngles.y, 2);
    }
}
