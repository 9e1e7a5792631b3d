/*
 * Runs a three-stage machine whose progress is kept in a private state enum. ConvertIntoDuck,
 * CaptureIA and MergeDuckWithAI each pull a target transform onto the conversion pivot with
 * DragToPosition. Each also starts a coroutine that drives the animators, curtain sorting and FMOD
 * sounds, then invokes the caller's release callback during the outro. The coroutines set the
 * states in turn: conversion sets WaitingForAI, capture sets Cooking and merge sets Merged. A
 * shared converting flag keeps dragged targets pinned and makes the waiting properties read false
 * while a sequence runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class Duckinator : MonoBehaviour
{
    public float conversionIntroTime = 1f;
    public float conversionClosedTime = 2f;
    public float conversionOutroTime = 1f;

    public float cookingAITime = 1f;

    public float mergeIntroTime = 1f;
    public float mergeClosedTime = 2f;
    public float mergeOutroTime = 1f;

    public Animator animator;
    public Animator animator_curtains;
    public Animator animator_vfx;
    public AnimationCurve dragAnimCurve;

    public Transform conversionPivot;
    public GameObject duckToSpawn;
    public GameObject chargedExplosion;

    public GameObject silouetteDrParadox;
    public SpriteRenderer visualsCurtains;
    /// <summary>
    /// SetCurtainsState pairs this order with the "Effects" layer when the curtains close.
    /// sortingOrderBot pairs with "Entities" when they open.
    /// </summary>
    public int sortingOrderFront = 100;
    public int sortingOrderBot;
    private int sortingLayerIDFront;
    private int sortingLayerIDBot;

    [SerializeField]
    private LayerMask targetLayer;
    /// <summary>
    /// Set by ConvertIntoDuck and CaptureIA. It is cleared only when the conversion or merge
    /// coroutine finishes, so a target dragged during capture stays pinned until the merge
    /// completes.
    /// </summary>
    private bool converting = false;
    private const string strIsActive = "isActive";
    private const string strIsCooking = "isCooking";
    [SerializeField] private float detectionRadius = 20f;

    private enum DuckinatorState
    {
        WaitingForDefaultPlayer,
        WaitingForAI,
        Cooking,
        Merged
    }
    /// <summary>
    /// Has no initializer, so it starts as WaitingForDefaultPlayer, the enum's first member.
    /// </summary>
    private DuckinatorState state;

    private Player player;
    private DrParaducksIAControllerManual iaSpawner;

    #region Properties
    /// <summary>
    /// The first two checks also require that no sequence is running. IsWaitingForDuckPlayer and
    /// IsCharged look only at the state.
    /// </summary>
    public bool IsWaitingForDefaultPlayer => state == DuckinatorState.WaitingForDefaultPlayer && !converting;
    public bool IsWaitingForAI => state == DuckinatorState.WaitingForAI && !converting;
    public bool IsWaitingForDuckPlayer => state == DuckinatorState.Cooking;
    public bool IsCharged => state == DuckinatorState.Merged;
    #endregion Properties

    #region Sound
    [SerializeField] private FMODUnity.EventReference electrocutionSFX;

    /// <summary>
    /// Set true by CaptureIA and cleared by StartMerge after its kill step. StartAICapture holds
    /// its release callback until then.
    /// </summary>
    private bool waitingForAIRelease = false;
    private FMOD.Studio.EventInstance electrocutionSFXInstance;
    
    [SerializeField] private FMODUnity.EventReference activateWhenHumanSFXLoop;
    private FMOD.Studio.EventInstance activateWhenHumanSFXLoopInstance;

    [SerializeField] private FMODUnity.EventReference activateWhenDuckSFXLoop;
    private FMOD.Studio.EventInstance activateWhenDuckSFXLoopInstance;

    [SerializeField] private GameObject objectForSound;
    FMODUnity.StudioEventEmitter duckinatorAudioAura;
    #endregion

    #region Methods
    /// <summary>
    /// The three event instances are created once here and reused on every activation. OnDestroy
    /// stops them with a fade-out and releases them.
    /// </summary>
    private void Awake()
    {
        electrocutionSFXInstance = RuntimeManager.CreateInstance(electrocutionSFX);
        activateWhenHumanSFXLoopInstance = FMODUnity.RuntimeManager.CreateInstance(activateWhenHumanSFXLoop);
        activateWhenDuckSFXLoopInstance = FMODUnity.RuntimeManager.CreateInstance(activateWhenDuckSFXLoop);
    }
    private void OnDestroy()
    {
        electrocutionSFXInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        electrocutionSFXInstance.release();

        activateWhenHumanSFXLoopInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        activateWhenHumanSFXLoopInstance.release();

        activateWhenDuckSFXLoopInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        activateWhenDuckSFXLoopInstance.release();
    }
    void Start()
    {
        duckinatorAudioAura = objectForSound.GetComponent<StudioEventEmitter>();
        sortingLayerIDFront = SortingLayer.NameToID("Effects");
        sortingLayerIDBot = SortingLayer.NameToID("Entities");
        // Both lookups happen once. StartDuckConversion calls iaSpawner without a null check, so a
        // DrParaducksIAControllerManual must exist in the scene.
        player = FindObjectOfType<Player>();
        iaSpawner = FindObjectOfType<DrParaducksIAControllerManual>();
        animator.SetBool(strIsActive, true);
        animator.SetBool(strIsCooking, false);
        animator_curtains.SetBool(strIsCooking, false);
        animator_vfx.SetBool(strIsCooking, false);
        // The curtains start open, drawn on the "Entities" layer.
        SetCurtainsState(false);
    }

    public void ConvertIntoDuck(Transform _target, System.Action _releaseCallback)
    {
        //Play duck sound
        FMODUnity.RuntimeManager.StudioSystem.setParameterByName("DuckVolumeForWorldItem",20.0f);
        duckinatorAudioAura.SetParameter("ResetDuckVolumeForWorldItem", 1);
        duckinatorAudioAura.Stop();
        FMODUnity.RuntimeManager.StudioSystem.setParameterByName("DuckwashAIPresentYesNo",1.0f);
        FMODUnity.RuntimeManager.PlayOneShotAttached("event:/Gameplay/SFX/WorldItems/Duckinator_ActivateWhenHuman_Start", objectForSound);
        activateWhenHumanSFXLoopInstance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(objectForSound));
        activateWhenHumanSFXLoopInstance.start();
        // Raised before the coroutines start, so the waiting properties turn false at once and
        // DragToPosition holds the target after its lerp.
        converting = true;
        StartCoroutine(DragToPosition(_target, conversionPivot, 0.5f));
        StartCoroutine(StartDuckConversion(_releaseCallback));
    }

    IEnumerator StartDuckConversion(System.Action _releaseCallback)
    {
        animator_curtains.SetBool(strIsCooking, true);
        animator_vfx.SetBool(strIsCooking, true);
        SetCurtainsState(true);
        yield return new WaitForSeconds(conversionIntroTime);

        animator.SetBool(strIsCooking, true);
        // The spawner's callback sets this local, and the loop below polls it once per frame. The
        // conversion therefore waits as long as the spawn takes.
        bool _aiAppearenceComplete = false;
        bulletCounter.addBullets(90);
        iaSpawner.SpawnIA(() =>
        {
            _aiAppearenceComplete = true;   
        });
        while (!_aiAppearenceComplete)
        {
            yield return 0;
        }
        FMODUnity.RuntimeManager.PlayOneShotAttached("event:/Gameplay/SFX/WorldItems/Duckinator_ActivateWhenHuman_End", objectForSound);
        activateWhenHumanSFXLoopInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        KillEverythingInRadius();
        animator.SetBool(strIsCooking, false);
        animator_vfx.SetBool(strIsCooking, false);
        // The outro is split into two quarters. With conversionOutroTime = 1, the callback fires
        // after 0.25 s and the curtains move back 0.25 s later.
        yield return new WaitForSeconds(conversionOutroTime * 0.25f);
        _releaseCallback?.Invoke();

        animator_curtains.SetBool(strIsCooking, false);
        yield return new WaitForSeconds(conversionOutroTime * 0.25f);
        SetCurtainsState(false);

        silouetteDrParadox.SetActive(true);
        // Clearing converting here also ends the holding loop in DragToPosition, which frees the
        // converted target.
        state = DuckinatorState.WaitingForAI;
        converting = false;
    }

    private void KillEverythingInRadius()
    {
        GameObject eff = Instantiate(chargedExplosion, conversionPivot.position, Quaternion.identity);
        // The explosion appears at the pivot, but the overlap circle is centered on this object's
        // position.
        Collider2D[] targets = Physics2D.OverlapCircleAll(transform.position, detectionRadius, targetLayer);

        for (int i = 0; i < targets.Length; ++i)
        {
            if (targets[i] == null) continue;

            // Only colliders carrying an Enemy are affected. An enemy with several colliders in
            // range gets Die called once per collider.
            if (targets[i].TryGetComponent<Enemy>(out Enemy enemy))
            {
                enemy.Die();
            }
        }
    }

    public void CaptureIA(Transform _target, System.Action _releaseCallback)
    {        
        converting = true;
        // Must be set before StartAICapture begins polling it, or the capture callback would fire
        // early.
        waitingForAIRelease = true;
        electrocutionSFXInstance.set3DAttributes(RuntimeUtils.To3DAttributes(objectForSound));
        electrocutionSFXInstance.start();
        StartCoroutine(DragToPosition(_target, conversionPivot, 0.5f));
        StartCoroutine(StartAICapture(_releaseCallback));
    }

    IEnumerator StartAICapture(System.Action _releaseCallback)
    {
        animator.SetBool(strIsCooking, true);
        animator_vfx.SetBool(strIsCooking, true);
        yield return new WaitForSeconds(cookingAITime);
        silouetteDrParadox.SetActive(false);

        state = DuckinatorState.Cooking;
        // The state becomes Cooking only after cookingAITime. The callback then waits for
        // StartMerge to clear the flag.
        while (waitingForAIRelease)
        {
            yield return 0;
        }
        _releaseCallback?.Invoke();
    }

    public void MergeDuckWithAI(Transform _target, System.Action _releaseCallback)
    {
        // Stops the electrocution loop started by CaptureIA.
        electrocutionSFXInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        FMODUnity.RuntimeManager.StudioSystem.setParameterByName("AITransitionEQ", 1);
        StartCoroutine(DragToPosition(_target, conversionPivot, 0.5f));
        StartCoroutine(StartMerge(_releaseCallback));
    }

    IEnumerator StartMerge(System.Action _releaseCallback)
    {
        animator_curtains.SetBool(strIsCooking, true);
        animator_vfx.SetBool(strIsCooking, true);
        SetCurtainsState(true);
        FMODUnity.RuntimeManager.PlayOneShotAttached("event:/Gameplay/SFX/WorldItems/Duckinator_ActivateWhenDuck_Start", objectForSound);
        activateWhenDuckSFXLoopInstance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(objectForSound));
        activateWhenDuckSFXLoopInstance.start();
        yield return new WaitForSeconds(mergeIntroTime);

        // The intro and closed waits run back to back. With the defaults, the kill and the sound
        // change come 3 s after the merge starts.
        yield return new WaitForSeconds(mergeClosedTime);
        FMODUnity.RuntimeManager.PlayOneShotAttached("event:/Gameplay/SFX/WorldItems/Duckinator_ActivateWhenDuck_End", objectForSound);
        activateWhenDuckSFXLoopInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        animator.SetBool(strIsCooking, false);
        animator.SetBool(strIsActive, false);
        animator_vfx.SetBool(strIsCooking, false);
        KillEverythingInRadius();
        // Releases the pending StartAICapture coroutine, so its callback fires in the same frame
        // as the kill.
        waitingForAIRelease = false;

        yield return new WaitForSeconds(mergeOutroTime * 0.25f);
        _releaseCallback?.Invoke();
        animator_curtains.SetBool(strIsCooking, false);
        yield return new WaitForSeconds(mergeOutroTime * 0.25f);
        SetCurtainsState(false);

        // Merged is final. None of the shown sequences sets another state after it.
        state = DuckinatorState.Merged;
        converting = false;
        duckToSpawn.SetActive(true);
    }

    /// <summary>
    /// Moving the curtain sprite between layers draws it in front of the target while closed and
    /// behind the entities while open.
    /// </summary>
    private void SetCurtainsState(bool _closed)
    {
        if (_closed)
        {
            visualsCurtains.sortingOrder = sortingOrderFront;
            visualsCurtains.sortingLayerID = sortingLayerIDFront;
        }
        else
        {
            visualsCurtains.sortingOrder = sortingOrderBot;
            visualsCurtains.sortingLayerID = sortingLayerIDBot;
        }
    }

    IEnumerator DragToPosition(Transform _drag, Transform _target, float _duration = 1f)
    {
        float _eta = 0f;
        Vector3 _from = _drag.position;
        Vector3 _to = _target.position;
        // Runs at least one frame. On the last frame progress can pass 1, for example 0.52 / 0.5 =
        // 1.04, and the curve is evaluated at that value.
        do
        {
            _eta += Time.deltaTime;
            float dragProgress = _eta / _duration;
            _drag.position = Vector3.Lerp(_from, _to, dragAnimCurve.Evaluate(dragProgress));

            yield return 0;
        } while (_eta < _duration);

        // After the lerp, the target is pinned to the end position each frame until converting is
        // cleared.
        while (converting)
        {
            _drag.position = _to;
            yield return 0;
        }
    }
    #endregion Methods
}
