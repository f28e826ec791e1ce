/*
 * Runs one parking spot of a level as a trigger zone. While a player car with its engine running
 * stays inside at under 0.25 m/s, a timer counts up, and past three seconds the event finishes. A
 * Finish spot ends the level. An ActivateNext spot shows NextSpot and may swap the player into the
 * prepared SwitchToCar, leaving a stripped copy of the player's car as a visual, or swap back to
 * the player car. Awake records the swap car's starting pose, and ResetLevelEvent puts it back
 * through the SetPositions coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class PE_LevelEvent : MonoBehaviour
{
    /// <summary>
    /// Spawn only hides the marker's mesh in Awake; Finish ends the level; ActivateNext moves the
    /// level target to NextSpot and may swap cars.
    /// </summary>
    public enum LeStates { Spawn, Finish, ActivateNext }
    public LeStates States;
    public PE_LevelEvent NextSpot;
    public PE_Car SwitchToCar;
    public Transform SetParent;
    public bool SwitchToPlayerCar;
    /// <summary>
    /// Pose of SwitchToCar captured once in Awake so SetPositions can restore it on every reset;
    /// the parent is recorded only for a car without a trailer.
    /// </summary>
    Transform SwitchCarParent;
    Vector3 SwitchCarPos;
    Vector3 SwitchCarRot;
    Quaternion SwitchCarQuat;

    Vector3 SwitchCar_TrailerPos;
    Vector3 SwitchCar_TrailerRot;
    Quaternion SwitchCar_TrailerQuat;

    /// <summary>
    /// Seconds the car has stayed still inside the trigger; the event finishes once it exceeds 3.
    /// </summary>
    float ParkTimer;
    bool InsideTrigger;

    /// <summary>
    /// Set by OnTriggerEnter; EventFinished dereferences it, so it must be set before the timer can
    /// finish.
    /// </summary>
    PE_Car CurrentPlayerCar;

    [HideInInspector]
    public PE_Level Level;

    /// <summary>
    /// Saved in Awake because SetPositions sets the joint's connectedBody to null and needs this
    /// body to reattach the trailer.
    /// </summary>
    Rigidbody TrailerConnectedBody;

    /// <summary>
    /// Publishes the swap car's trailer box colliders to the Level so later swaps and resets can
    /// toggle them; Level must be assigned before this is called.
    /// </summary>
    public void Setup()
    {
        if(SwitchToCar!=null)
            if(SwitchToCar.Trailer!=null)
                Level.TrailerColliders = SwitchToCar.Trailer.GetComponentsInChildren<BoxCollider>();
    }

    void Awake()
    {
        // Read here, before any reset runs SetPositions and clears connectedBody.
        if (SwitchToCar != null)
            if (SwitchToCar.Trailer != null)
                TrailerConnectedBody = SwitchToCar.Trailer.GetComponent<ConfigurableJoint>().connectedBody;

        if (States == LeStates.Spawn)
            GetComponent<MeshRenderer>().enabled = false;

        if (SwitchToCar != null)
        {
            SwitchCarPos = SwitchToCar.transform.position;
            SwitchCarRot = SwitchToCar.transform.eulerAngles;
            SwitchCarQuat = SwitchToCar.transform.rotation;

            if (SwitchToCar.Trailer != null)
            {
                SwitchCar_TrailerPos = SwitchToCar.Trailer.transform.position;
                SwitchCar_TrailerRot = SwitchToCar.Trailer.transform.eulerAngles;
                SwitchCar_TrailerQuat = SwitchToCar.Trailer.transform.rotation;
            }
            else
            {
                SwitchCarParent = SwitchToCar.transform.parent;
            }
        }
    }

    /// <summary>
    /// Called from Update once the park timer passes 3 s; deactivating this spot first also stops
    /// its Update, so the event cannot fire twice.
    /// </summary>
    public void EventFinished()
    {
        Level.PM.SM.Play_levelEventFinish();
        gameObject.SetActive(false);

        // Only a trailerless car is reparented here; SetPositions later restores a trailerless
        // swap car's original parent.
        if(CurrentPlayerCar.Trailer==null)
            CurrentPlayerCar.transform.parent = SetParent;

        if (States == LeStates.ActivateNext)
        {
            // NextSpot must be assigned for ActivateNext, as it becomes the level's current target
            // and is shown.
            Level.CurrentlevelTarget = NextSpot.transform;
            NextSpot.gameObject.SetActive(true);

            // Swap into SwitchToCar: the engines are handed over, the player car is hidden, and a
            // copy of the selected garage car is placed at its pose.
            if (SwitchToCar != null && !SwitchToPlayerCar)
            {
                CurrentPlayerCar.CarController.killEngine();
                SwitchToCar.CarController.StartEngine();

                CurrentPlayerCar.gameObject.SetActive(false);

                // Loads the prefab named after the garage entry at the index stored under
                // "SelectedCar".
                GameObject TempCar = Instantiate((GameObject)Resources.Load(Level.GM.Garage.Cars[PlayerPrefs.GetInt("SelectedCar")].name, typeof(GameObject)));
                TempCar.transform.position = CurrentPlayerCar.transform.position;
                TempCar.transform.eulerAngles = CurrentPlayerCar.transform.eulerAngles;
                TempCar.transform.parent = SetParent;
                // Untagged, so the "PlayerCar" checks in OnTriggerEnter and OnTriggerExit ignore
                // the copy.
                TempCar.transform.tag = "Untagged";

                // Stripping the wheels, controller, camera, chassis, colliders and body leaves
                // only a visual model parented to SetParent.
                Destroy(TempCar.GetComponent<RCC_CarControllerV3>().FrontLeftWheelCollider.transform.parent.gameObject);
                Destroy(TempCar.GetComponent<RCC_CarControllerV3>());
                Destroy(TempCar.GetComponent<RCC_CameraConfig>());
                Destroy(TempCar.GetComponentInChildren<RCC_Chassis>());
                Destroy(TempCar.GetComponentInChildren<RCC_HoodCamera>().gameObject);
                Destroy(TempCar.GetComponent<PE_Car>());
                Destroy(TempCar.GetComponentInChildren<MeshCollider>());
                Destroy(TempCar.GetComponent<Rigidbody>());
                Destroy(TempCar.GetComponent<BoxCollider>());

                // Stored on the Level so a swap back or ResetLevelEvent can destroy it.
                Level.TempCarInTrailer = TempCar;

                // Turns off only colliders tagged "TrailerColliders" from the array Setup filled;
                // untagged ones stay on.
                for (int i = 0; i < Level.TrailerColliders.Length; i++)
                {
                    if(Level.TrailerColliders[i]!=null)
                        if(Level.TrailerColliders[i].CompareTag("TrailerColliders"))
                            Level.TrailerColliders[i].enabled = false;
                }

                if (SwitchToCar.Trailer != null)
                {
                    SwitchToCar.TrailerRamp.SetActive(false);
                }

                Level.GM.SetCameraMode(PE_GameManager.CameraMode.Follow, SwitchToCar.gameObject);
            }

            // Swap back: destroys the copy, shows Level.PM.PlayerCar again, hands the engine back
            // and re-enables the tagged trailer colliders.
            if (SwitchToPlayerCar && SwitchToCar==null)
            {
                Debug.Log("Level.PM.PlayerCar: " + Level.PM.PlayerCar.name);

                if (Level.TempCarInTrailer != null)
                    Destroy(Level.TempCarInTrailer);

                Level.PM.PlayerCar.gameObject.SetActive(true);
                Level.PM.PlayerCar.transform.parent = SetParent;

                CurrentPlayerCar.CarController.killEngine();
                Level.PM.PlayerCar.CarController.StartEngine();

                Debug.Log(Level.PM.PlayerCar.CarController);

                if (Level.TrailerColliders != null)
                {
                    for (int i = 0; i < Level.TrailerColliders.Length; i++)
                    {
                        if (Level.TrailerColliders[i] != null)
                            if (Level.TrailerColliders[i].CompareTag("TrailerColliders"))
                                Level.TrailerColliders[i].enabled = true;
                    }
                }

                // If the car being left has a trailer, its ramp is shown again, with the floor
                // collider switched off and on around that step.
                if (CurrentPlayerCar.Trailer != null)
                {
                    CurrentPlayerCar.TrailerFloorCollider.SetActive(false);
                    CurrentPlayerCar.TrailerRamp.SetActive(true);
                    CurrentPlayerCar.TrailerFloorCollider.SetActive(true);
                }

                Level.GM.SetCameraMode(PE_GameManager.CameraMode.Follow, Level.PM.PlayerCar.gameObject);
            }
        }
        // States holds one value, so a spot either activates the next one or finishes the level,
        // never both.
        if (States == LeStates.Finish)
        {
            CurrentPlayerCar.CarController.killEngine();
            Level.FinishLevel();
        }
    }

    /// <summary>
    /// Clears the trigger state, removes any copy left from a swap and re-enables the tagged
    /// trailer colliders before restoring the swap car.
    /// </summary>
    public void ResetLevelEvent()
    {
        InsideTrigger = false;
        ParkTimer = 0;
        CurrentPlayerCar = null;

        if (Level.TempCarInTrailer != null)
            Destroy(Level.TempCarInTrailer);

        if (Level.TrailerColliders != null)
        {
            for (int i = 0; i < Level.TrailerColliders.Length; i++)
            {
                if (Level.TrailerColliders[i] != null)
                    if (Level.TrailerColliders[i].CompareTag("TrailerColliders"))
                        Level.TrailerColliders[i].enabled = true;
            }
        }
        if (SwitchToCar != null)
        {
            // Started on the game manager, because a spot that has finished has deactivated its
            // own object and could not run a coroutine itself.
            Level.GM.StartCoroutine(SetPositions());
        }
    }

    /// <summary>
    /// Restores the swap car over three frames: freeze both bodies and detach the joint, then set
    /// the car pose, then the trailer pose, then unfreeze and reattach, so the joint stays
    /// disconnected until both poses are set.
    /// </summary>
    IEnumerator SetPositions()
    {
        SwitchToCar.GetComponent<Rigidbody>().isKinematic = true;

        if (SwitchToCar.Trailer != null)
        {
            SwitchToCar.Trailer.GetComponent<Rigidbody>().isKinematic = true;
            SwitchToCar.Trailer.GetComponent<ConfigurableJoint>().connectedBody = null;
        }

        SwitchToCar.GetComponent<RCC_CarControllerV3>().ResetEngineVariables();

        yield return null;

        SwitchToCar.transform.position = SwitchCarPos;
        SwitchToCar.transform.eulerAngles = SwitchCarRot;

        if (SwitchToCar.Trailer == null)
            SwitchToCar.transform.parent = SwitchCarParent;

        yield return null;

        if (SwitchToCar.Trailer != null)
        {
            SwitchToCar.Trailer.transform.position = SwitchCar_TrailerPos;
            SwitchToCar.Trailer.transform.eulerAngles = SwitchCar_TrailerRot;

            Debug.Log(SwitchCar_TrailerPos + " | " + transform.parent.name + " | rb: " + TrailerConnectedBody);
        }

        yield return null;

        SwitchToCar.GetComponent<Rigidbody>().isKinematic = false;

        if (SwitchToCar.Trailer != null)
        {
            SwitchToCar.Trailer.GetComponent<ConfigurableJoint>().connectedBody = TrailerConnectedBody;
            SwitchToCar.Trailer.GetComponent<Rigidbody>().isKinematic = false;
            SwitchToCar.TrailerRamp.SetActive(true);
        }
    }

    /// <summary>
    /// The timer runs only while the car is under 0.25 m/s. Moving inside the trigger pauses it
    /// without resetting it; only leaving the trigger, finishing or a reset resets it. Example: after 1.5 s
    /// the fill is 0.5.
    /// </summary>
    void Update()
    {
        if (InsideTrigger)
        {
            if (CurrentPlayerCar != null)
            {
                // Speed below 0.25 m/s counts as parked; faster movement skips the timer for that
                // frame.
                if (CurrentPlayerCar.GetComponent<Rigidbody>().velocity.magnitude < 0.25f)
                {
                    // The UI and the timer sound start only on the first still frame after they
                    // were hidden.
                    if (!Level.PM.ParkingTimer.activeSelf)
                    {
                        Level.PM.ParkingTimer.SetActive(true);
                        Level.PM.SM.Play_ParkingTimer();
                    }

                    ParkTimer += Time.deltaTime;
                    // Fill runs 0 to 1 over three seconds, as ParkTimer / 3.
                    Level.PM.ParkingTimer.transform.Find("FillCircle").GetComponent<Image>().fillAmount = ParkTimer / 3;

                    // The check is strict, so the finish happens on the first frame the timer is
                    // over 3, for example at 3.02 s.
                    if (ParkTimer > 3)
                    {
                        ParkTimer = 0;
                        EventFinished();
                        Level.PM.ParkingTimer.SetActive(false);
                        Level.PM.SM.Stop_ParkingTimer();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only cars tagged "PlayerCar" with a running engine count, so a car whose engine was killed
    /// in a swap is ignored; the collider's object must carry RCC_CarControllerV3.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("PlayerCar"))
        {
            if (other.GetComponent<RCC_CarControllerV3>().engineRunning)
            {
                InsideTrigger = true;
                CurrentPlayerCar = other.GetComponent<PE_Car>();
            }
        }
    }
    /// <summary>
    /// Leaving resets the timer and hides its UI; CurrentPlayerCar stays set until ResetLevelEvent.
    /// </summary>
    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("PlayerCar"))
        {
            if (other.GetComponent<RCC_CarControllerV3>().engineRunning)
            {
                InsideTrigger = false;
                ParkTimer = 0;
                Level.PM.ParkingTimer.SetActive(false);
                Level.PM.SM.Stop_ParkingTimer();
            }
        }
    }
}
