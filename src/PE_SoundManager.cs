/*
 * Plays the game's sounds through shared audio sources. Each Play_ method fires its clip as a
 * one-shot on SoundSource, so clips can overlap. The parking timer uses its own ParkingTimerSource
 * so PE_LevelEvent can start it when a car stops in a spot and stop it on leaving or finishing
 * without cutting off other sounds.
 */
using UnityEngine;

public class PE_SoundManager : MonoBehaviour {

    public AudioSource MusicSource;
    public AudioSource SoundSource;
    public AudioSource ParkingTimerSource;

    public AudioClip Sound_Click;
    public AudioClip Sound_Finish;
    public AudioClip Sound_LevelEventFinish;
    public AudioClip Sound_Failed;
    public AudioClip Sound_GameFinish;
    public AudioClip Sound_Buy;
    public AudioClip Sound_Equip;
    public AudioClip Sound_Spray;
    public AudioClip Sound_CashReward;

    void Start ()
    {

    }
	
    public void Play_Click ()
    {
        SoundSource.PlayOneShot(Sound_Click);
    }
    public void Play_Finish ()
    {
        SoundSource.PlayOneShot(Sound_Finish);
    }
    public void Play_levelEventFinish ()
    {
        SoundSource.PlayOneShot(Sound_LevelEventFinish);
    }
    public void Play_Failed ()
    {
        SoundSource.PlayOneShot(Sound_Failed);
    }
    public void Play_GameFinish ()
    {
        SoundSource.PlayOneShot(Sound_GameFinish);
    }
    public void Play_Buy ()
    {
        SoundSource.PlayOneShot(Sound_Buy);
    }
    public void Play_Equip ()
    {
        SoundSource.PlayOneShot(Sound_Equip);
    }
    public void Play_Spray ()
    {
        SoundSource.PlayOneShot(Sound_Spray);
    }
    public void Play_CashReward()
    {
        SoundSource.PlayOneShot(Sound_CashReward);
    }

    /// <summary>
    /// Play restarts the clip if it is already playing; PE_LevelEvent calls it only when the timer
    /// UI first appears.
    /// </summary>
    public void Play_ParkingTimer()
    {
        ParkingTimerSource.Play();
    }
    /// <summary>
    /// Stop affects only the parking timer source, so one-shots on SoundSource keep playing.
    /// </summary>
    public void Stop_ParkingTimer()
    {
        ParkingTimerSource.Stop();
    }
}
