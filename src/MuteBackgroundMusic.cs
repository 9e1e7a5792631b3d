/*
 * Mutes the FMOD "bus:/Music" bus as soon as the object wakes, and unmuteFunction turns it back
 * on.
 */
using UnityEngine;
using FMODUnity;
using FMOD.Studio;

public class MuteBackgroundMusic : MonoBehaviour
{
    public Bus backgroundMusicBus; 
    
    
    private void Awake()
    {
        backgroundMusicBus = FMODUnity.RuntimeManager.GetBus("bus:/Music");
        backgroundMusicBus.setMute(true);
        
    }

    public void unmuteFunction()
    {
        backgroundMusicBus.setMute(false);

    }
}
