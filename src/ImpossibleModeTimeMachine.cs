/*
 * Hub portal for impossible mode. Start clears the mode flag and locks or unlocks the portal from
 * demo mode and a stored stat. When the player enters the unlocked trigger,
 * StartImpossibleModeJourney sets lives, the mode flag and a new run, and Warp plays the teleport
 * sequence and loads the journey's first level. SetLocked keeps the collider and two object groups
 * consistent with the locked state.
 */
using EditorUtils;
using FMODUnity;
using System.Collections;
using UnityEngine;
using static ProgressMapService;

public class ImpossibleModeTimeMachine : MonoBehaviour
{
    public bool warping = false;
    public GameObject[] activateWhenUnlocked;

    public GameObject[] activateWhenLocked;
    public bool locked;
    public BoxCollider2D boxCollider;
    public GameObject lockObject;

    /// <summary>
    /// Copied into GameStateService lives when the journey starts; it is 3 unless set otherwise on
    /// the component.
    /// </summary>
    public int startLivesForThisMode = 3;

    Player player;
    CurtainController crossfadeCtrl;

    void Start()
    {
        player = FindObjectOfType<Player>();
        crossfadeCtrl = FindObjectOfType<CurtainController>();

        // Entering the hub clears impossible mode, so it is active only for a run started through
        // this machine. TimeMachine reads this flag to skip upgrade drops and to pick the secret
        // ending.
        GameStateService.Instance.ImpossibleModeActive = false;
        MusicManagerNEW.Instance.SetGlobalFMODMusicParameters(FMODMusicParams.hubWorld);
        
        CheckIfDisable();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == TagsConstants.PLAYER_TAG && !warping)
        {
            StartImpossibleModeJourney();
        }
    }

    /// <summary>
    /// Both debug methods call SetLocked directly and bypass the demo and stat checks in
    /// CheckIfDisable.
    /// </summary>
    [Button()]
    public void DEBUG_SetLocked()
    {
        SetLocked(true);
    }

    [Button()]
    public void DEBUG_SetUnlocked()
    {
        SetLocked(false);
    }

    /// <summary>
    /// Disabling the collider when locked stops OnTriggerEnter2D from firing, so a locked portal
    /// can't start a run. The two groups are always set opposite: locked=true hides the unlocked
    /// objects and shows the locked ones.
    /// </summary>
    void SetLocked(bool _locked)
    {
        locked = _locked;
        boxCollider.enabled = !_locked;

        foreach (var item in activateWhenUnlocked)
        {
            item.SetActive(!locked);
        }

        foreach (var item in activateWhenLocked)
        {
            item.SetActive(locked);
        }
    }

    void CheckIfDisable()
    {
        if (DemoManager.DemoMode)
        {
            SetLocked(true);
        }
        else
        {
            // Outside demo mode the portal unlocks only when the STAT_GLOBAL_KILLBOSSW3 stat is
            // nonzero; a value of 0 keeps it locked.
            var stat = GameStateService.Instance.GetStatWithID(GameStateService.STAT_GLOBAL_KILLBOSSW3, 0);
            if (DemoManager.DemoMode || stat.value == 0)
            {
                SetLocked(true);
            }
            else
            {
                SetLocked(false);
            }
        }

    }

    void StartImpossibleModeJourney()
    {
        // warping is set first, so later trigger entries during the three-second Warp don't start
        // it again.
        warping = true;

        // Lives come from startLivesForThisMode rather than a fixed 3. The mode flag and NewRun
        // are set before the coroutine, ahead of the scene load.
        GameStateService.Instance.Lives = startLivesForThisMode;
        GameStateService.Instance.ImpossibleModeActive = true;
        GameStateService.Instance.NewRun = true;
        StartCoroutine(Warp());
    }

    IEnumerator Warp()
    {
        player.TeleportPlayerEffect();
        RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Other/TeleportSFX");

        yield return new WaitForSeconds(2f);

        if (crossfadeCtrl != null)
        {
            crossfadeCtrl.PlayOutro();
        }

        yield return new WaitForSeconds(1);

        RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Other/TeleportSFXEndlessMode");

        var firstLevelFromJourney = JourneyProgressionService.Instance.GetNextLevel(1);
        ProgressMapService.Instance.LoadSceneByCommand(LoadCommandType.FirstLevel, firstLevelFromJourney, 1);

        RuntimeManager.StudioSystem.setParameterByName("NumberOfBullets", 0);
        RuntimeManager.StudioSystem.setParameterByName("NumberOfBulletsDisco", 0);

        MusicManagerNEW.Instance.SetGlobalFMODMusicParameters(FMODMusicParams.normalLevel);
    }
}
