/*
 * Plays an invincibility music event and flips a global audio parameter through public handlers
 * for activation and deactivation. One event instance is created in Awake and reused. OnDestroy
 * resets the parameter, then stops and releases that instance.
 */
using UnityEngine;
using FMOD.Studio;
using FMODUnity;

public class PocketDuckSFX : MonoBehaviour
{
    [Header("SFX")]
    [SerializeField] private EventReference invincibilityMusic;
    private EventInstance invincibilityMusicInstance;

    private void Awake()
    {
        invincibilityMusicInstance = RuntimeManager.CreateInstance(invincibilityMusic);
    }

    public void Handle_OnPocketDuckActivation()
    {
        RuntimeManager.StudioSystem.setParameterByName("InvincibilityONOFF", 0f);
        startInvincibilityMusic();
    }
    
    public void Handle_OnPocketDuckDeactivation()
    {
        RuntimeManager.StudioSystem.setParameterByName("InvincibilityONOFF", 1f);
        stopInvincibilityMusic();
    }
    
    private void startInvincibilityMusic()
    {
        PLAYBACK_STATE _playbackState;
        invincibilityMusicInstance.getPlaybackState(out _playbackState);
        // Starts the music only when it is neither playing nor sustaining, so repeated activations
        // do not restart it.
        if (_playbackState != PLAYBACK_STATE.PLAYING && _playbackState != PLAYBACK_STATE.SUSTAINING)
        {
            invincibilityMusicInstance.start();
        }
    }

    private void stopInvincibilityMusic()
    {
        // Lets the event fade out and keeps the instance so a later activation can start it again.
        invincibilityMusicInstance.stop(STOP_MODE.ALLOWFADEOUT);
    }

    /// <summary>
    /// Resets the parameter to its off value, so the audio state does not stay in invincibility
    /// after this object is gone.
    /// </summary>
    private void OnDestroy()
    {
        RuntimeManager.StudioSystem.setParameterByName("InvincibilityONOFF", 1f);
        invincibilityMusicInstance.stop(STOP_MODE.ALLOWFADEOUT);
        invincibilityMusicInstance.release();
    }
}
