using UnityEngine;
using FMODUnity;

/// <summary>
/// Wrapper class for managing target-specific particle effects and logic.
/// Used within the OffScreenTarget system.
/// </summary>
[System.Serializable]
public class Targets
{
    /// <summary>
    /// May be null; OffScreenTarget shows no hint for a target without an object.
    /// </summary>
    public GameObject target;
    public ParticleSystem targetParticles;
    public string pathSoundEffect;
    /// <summary>
    /// waitTime is in seconds between replays; waitFirstTime is the delay before the first showing.
    /// </summary>
    public float waitTime;
    public float waitFirstTime;
    public bool obtained = false;
    public bool playFirstTime = false;
}
