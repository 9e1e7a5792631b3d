/*
 * Plays a map node's rift animations and calls the caller's release callback when each one ends.
 * Repair hands off to the rift view and forwards its completion. Unlock runs a timed coroutine
 * that mixes color flashes, rift explosions and FMOD sounds. Focus raises an event and then waits.
 * The Insta methods move the rift view straight to a final state without waiting. One FMOD
 * preparation-sound instance is created in Awake, reused by every unlock and released in
 * OnDestroy.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class AnimatedNode : MonoBehaviour, IAnimatableNode
{
    [SerializeField]
    RiftView riftView;

    [SerializeField]
    Flash colors;
    public UnityEvent OnFocusRequest;
    public UnityEvent OnFocusRelease;
    public UnityEvent OnStartMoveRequest;

    [SerializeField]
    private FMODUnity.EventReference prepareRiftUnlockSFX;
    /// <summary>
    /// Created once in Awake; each unlock starts and stops this same instance instead of making a
    /// new one.
    /// </summary>
    private FMOD.Studio.EventInstance prepareRiftUnlockSFXInstance;

    private void Awake() {
        prepareRiftUnlockSFXInstance = FMODUnity.RuntimeManager.CreateInstance(prepareRiftUnlockSFX);
    }

    private void OnDestroy() {
        prepareRiftUnlockSFXInstance.release();
    }

    public void ExecuteRepair( System.Action _releaseCallback )
    {
        // The caller is released only when the rift view reports that its repair has finished.
        riftView.ExecuteRepair( () => Handle_RiftViewRepaired( _releaseCallback ) );
    }

    public void ExecuteUnlock( EMode _mode, System.Action _releaseCallback )
    {
        StartCoroutine( AnimateUnlock( _mode, _releaseCallback ) );
    }

    public void ExecuteFocus( System.Action _releaseCallback )
    {
        StartCoroutine( Focus( _releaseCallback ) );
    }

    public void InstaLock( )
    {
        riftView.ExecuteInstaLock();
    }

    public void InstaRepair( )
    {
        riftView.ExecuteInstaRepair();
    }

    public void InstaUnlock( )
    {
        riftView.ExecuteInstaUnlock();
    }

    void Handle_RiftViewRepaired( System.Action _releaseCallback )
    {
        _releaseCallback?.Invoke();
    }

    /// <summary>
    /// Waits total 0.75 + 0.5 + 0.25 = 1.5 seconds before the release. The rift view's
    /// ExecuteUnlock gets null as its callback, so the release is timed from the explosion sound
    /// and not from the end of the rift animation.
    /// </summary>
    IEnumerator AnimateUnlock( EMode _mode, System.Action _releaseCallback )
    {

        prepareRiftUnlockSFXInstance.start();
        // Start color transition
        colors.StartFlashLoop();

        // Wait for a moment
        yield return new WaitForSeconds( 0.75f );

        // Animate previous rift exploding
        riftView.ExecutePreviousExplosion();

        // Wait for a moment
        yield return new WaitForSeconds( 0.5f );

        // Animate rift transition
        colors.StartFlashBreak();
        riftView.ExecuteUnlock( null, _mode);

        // ALLOWFADEOUT lets the preparation sound fade out under the explosion instead of cutting
        // off.
        prepareRiftUnlockSFXInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

        FMODUnity.RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Characters/Normal/ProgressMap_RiftUnlock_Explosion");
        
        // Wait for end of explosion to start moving pawn
        yield return new WaitForSeconds( 0.25f );
        _releaseCallback?.Invoke();
    }

    /// <summary>
    /// Raises the focus event, then holds the caller for a fixed half second whatever the listeners
    /// do.
    /// </summary>
    IEnumerator Focus( System.Action _releaseCallback )
    {
        OnFocusRequest?.Invoke();
        yield return new WaitForSeconds( 0.5f );
        _releaseCallback?.Invoke();
    }
}
