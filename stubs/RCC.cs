// Stand-in for the vehicle controller library (RCC_*): no driving physics. The controller keeps
// the engine state and its engine sound sources; the cameras follow or orbit their target.
using System.Collections.Generic;
using UnityEngine;

public class RCC_CarControllerV3 : MonoBehaviour
{
    public bool engineRunning;
    public List<AudioSource> AudioSources;
    public RCC_WheelCollider FrontLeftWheelCollider;

    void Awake()
    {
        // The engine's sound source is made at run time, as the library does.
        if (AudioSources == null)
        {
            AudioSources = new List<AudioSource> { gameObject.AddComponent<AudioSource>() };
            AudioSources[0].clip = new AudioClip { name = "Engine" };
        }
    }

    public void StartEngine()
    {
        engineRunning = true;
        foreach (var s in AudioSources) { s.volume = 1; s.Play(); }
    }

    public void killEngine()
    {
        engineRunning = false;
        AudioSources.ForEach(s => s.Stop());
    }

    /// <summary>The engine drops back to idle: its sounds stop until it is started again.</summary>
    public void ResetEngineVariables()
    {
        AudioSources.ForEach(s => s.Stop());
    }
}

public class RCC_WheelCollider : MonoBehaviour { }
public class RCC_CameraConfig : MonoBehaviour { }
public class RCC_Chassis : MonoBehaviour { }
public class RCC_HoodCamera : MonoBehaviour { }

/// <summary>Follows the player car from behind and above.</summary>
public class RCC_Camera : MonoBehaviour
{
    public Transform playerCar;

    public void SetPlayerCar(GameObject car) { playerCar = car.transform; }

    void Update()
    {
        if (playerCar == null) return;
        transform.position = playerCar.position + new Vector3(0, 3, -6);
        transform.LookAt(playerCar);
    }
}

/// <summary>Faces its target from where it was placed (the player's drag, which turns it, is not here).</summary>
public class RCC_CameraOrbit : MonoBehaviour
{
    public Transform target;

    public void Reset() { }

    void Update()
    {
        if (target != null) transform.LookAt(target);
    }
}

public class RCC_Settings
{
    static RCC_Settings instance;
    public static RCC_Settings Instance => instance ??= new RCC_Settings();
    public bool useSteeringWheelForSteering;
}
