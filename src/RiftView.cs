/*
 * Sets a map rift's glow, band-aids and particles for each node state. The instant methods apply a
 * preset at once. ExecuteRepair and ExecuteUnlock run timed coroutines that notify LevelView, play
 * effects and then invoke the caller's callback, which lets a caller chain steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RiftView : MonoBehaviour
{
    [Header("Canvas")]
    public GlowingRift m_GlowingRift;
    public List<Band_Aid> m_BandAids;

    [Header("Particles")]
    public ParticleSystem m_UnlockParticles;
    public ParticleSystem m_UnlockExplosion;
    public ParticleSystem m_UnlockSuperNova;

    [Header("Data")]
    public GlowingRiftData m_DataInstaLock;
    public GlowingRiftData m_DataInstaRepair;
    public GlowingRiftData m_DataInstaUnlock;
    public GlowingRiftData m_DataRepair;
    public GlowingRiftData m_DataUnlock;

    public void ExecuteInstaLock()
    {
        // Passing true also clears particles already emitted, so nothing lingers from an earlier
        // state.
        StopParticles(true);

        m_GlowingRift.ApplyData(m_DataInstaLock, EMode.regular);
    }
    public void ExecuteInstaRepair()
    {
        m_GlowingRift.ApplyData(m_DataInstaRepair, EMode.regular);

        StopParticles(true);

        foreach (Band_Aid bandaid in m_BandAids)
        {
            bandaid.InstaShow();
        }
    }
    public void ExecuteInstaUnlock()
    {
        m_GlowingRift.ApplyData(m_DataInstaUnlock, EMode.regular);

        ShowParticles();
    }
    public void ExecuteRepair(Action _releaseCallback)
    {
        m_GlowingRift.ApplyData(m_DataRepair, EMode.regular);

        // Without the instant flag, particles stop emitting but those already alive play out.
        StopParticles();

        StartCoroutine(DeployBandAids(_releaseCallback));
    }
    private IEnumerator DeployBandAids(Action _callback)
    {
        // Looked up before the waits, so the same view is used after them.
        LevelView _levelView = FindObjectOfType<LevelView>();

        yield return new WaitForSeconds(0.75f);

        foreach (Band_Aid bandaid in m_BandAids)
        {
            bandaid.ExecuteAnim(null);
        }

        _levelView.ChangeToBandAid();
        FMODUnity.RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Characters/Normal/ProgressMap_BandAid", default(Vector3));

        yield return new WaitForSeconds(0.5f);

        // The callback fires about 1.25 s after ExecuteRepair: 0.75 s before the band-aids and 0.5
        // s after.
        _callback?.Invoke();
    }
    public void ExecuteUnlock(Action _releaseCallback, EMode _mode)
    {
        LevelView _levelView = FindObjectOfType<LevelView>();

        // The explosion plays at once, while the looping particles wait 0.3 s in
        // DeployUnlockParticles before starting, just ahead of the callback.
        m_UnlockExplosion.Play(true);

        // Uses the instant-unlock preset with the caller's mode rather than the regular mode.
        m_GlowingRift.ApplyData(m_DataInstaUnlock, _mode);

        _levelView.RiftUnlock();

        StartCoroutine(DeployUnlockParticles(_releaseCallback));
    }
    private IEnumerator DeployUnlockParticles(Action _callback)
    {
        yield return new WaitForSeconds(0.3f);

        ShowParticles();

        _callback?.Invoke();
    }

    public void ExecutePreviousExplosion()
    {
        StartCoroutine(DeployPreviousExplosion());
    }
    public IEnumerator DeployPreviousExplosion()
    {
        // The explosion state stays on for 0.75 s and is then switched off.
        m_GlowingRift.InitExplosion(true);

        yield return new WaitForSeconds(0.75f);

        m_GlowingRift.InitExplosion(false);

    }

    void StopParticles(bool _instant = false)
    {
        m_UnlockParticles.Stop();
        m_UnlockSuperNova.Stop();

        if (_instant)
        {
            m_UnlockParticles.Clear();
            m_UnlockSuperNova.Clear();
        }

    }
    void ShowParticles()
    {
        m_UnlockParticles.Play(true);
        m_UnlockSuperNova.Play(true);
    }
}
