/*
 * On Awake, fetches the FMOD music bus and clears its mute.
 */
using FMOD;
using UnityEngine;

public class UnmuteBackgroundMusic : MonoBehaviour
{
    public FMOD.Studio.Bus backgroundMusicBus;
    void Awake()
    {
        backgroundMusicBus = FMODUnity.RuntimeManager.GetBus("bus:/Music");
        backgroundMusicBus.setMute(false);
    }
}
