using FMODUnity;
using Scripts.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ProgressMapViewController : SingletonAsComponent<ProgressMapViewController>
{
    public static ProgressMapViewController Instance => _Instance;

    // Nodes
    public List<AnimatedNode> nodes;
    public AnimatedPawn pawn;

    public bool editorMode;
    public int editorWorldIndex = 0;
    public CurtainController curtain;
    public ProgressMapCamera cameraControl;

    public Action<int> OnUnlockChanged;
    public bool useAsyncLoad = false;

    private void Awake()
    {
       
    }
    private void Start()
    {
        curtain.ShowInstantImage();
        StartCoroutine(InitPipeline());
    }
    /// <summary>
    /// The one-frame wait lets other Start methods run first, such as subscribers to
    /// OnUnlockChanged, before progress animations begin.
    /// </summary>
    private IEnumerator InitPipeline()
    {
        pawn.Initialize(this);

        yield return null;

        switch (ProgressMapService.Instance.CommandType)
        {
            case ProgressMapService.LoadCommandType.FirstLevel:

                RuntimeManager.StudioSystem.setParameterByName("PlayerDeadOrNot", (float)PlayerDead.PlayerAlive); // Disable player sfx in levels we do this here, since pausemenu is not active in progress map scene, what used to be in PauseMenu now is here
                RuntimeManager.StudioSystem.setParameterByName("PlayerDeadPauseMenuBehavior", (float)PlayerDeadPauseMenuBehavior.PauseMenuEnabled);

                // Starts loading the next scene during the animation. Activation is granted later
                // by MoveToNextScene.
                if (useAsyncLoad)
                    LoadNextSceneAsyc();


                curtain.HideInstantImage();
                curtain.PlayIntro();

                PrepareProgressPipeline();

                // The first level enters from off-map: every node is locked and the pawn stands on
                // node 0.
                cameraControl.InitMoveCamera(-1, 0);
                yield return new WaitForSeconds(0.75f);
                ExecuteProgressPipeline();

                break;

            case ProgressMapService.LoadCommandType.Level:
                RuntimeManager.StudioSystem.setParameterByName("PlayerDeadOrNot", (float)PlayerDead.PlayerAlive); // Disable player sfx in levels we do this here, since pausemenu is not active in progress map scene, what used to be in PauseMenu now is here
                RuntimeManager.StudioSystem.setParameterByName("PlayerDeadPauseMenuBehavior", (float)PlayerDeadPauseMenuBehavior.PauseMenuEnabled);

                if (useAsyncLoad)
                    LoadNextSceneAsyc();

                curtain.HideInstantImage();
                curtain.PlayIntro();

                // AuxIndex is taken as one-based. AuxIndex 3 repairs node 1 and unlocks node 2, so
                // AuxIndex must be at least 2.
                ExecuteProgressPipeline(ProgressMapService.Instance.AuxIndex - 2, ProgressMapService.Instance.AuxIndex - 1);

                break;

            case ProgressMapService.LoadCommandType.Boss:
                RuntimeManager.StudioSystem.setParameterByName("PlayerDeadOrNot", (float)PlayerDead.PlayerAlive); // Disable player sfx in levels we do this here, since pausemenu is not active in progress map scene, what used to be in PauseMenu now is here
                RuntimeManager.StudioSystem.setParameterByName("PlayerDeadPauseMenuBehavior", (float)PlayerDeadPauseMenuBehavior.PauseMenuEnabled);

                if (useAsyncLoad)
                    LoadNextSceneAsyc();

                curtain.HideInstantImage();
                curtain.PlayIntro();

                // The boss always goes from the second-to-last node to the last, so this needs at
                // least two nodes.
                ExecuteProgressPipeline(nodes.Count - 2, nodes.Count - 1);

                break;

            // For Ending, or any other command, no animation plays and the next scene loads at
            // once behind the curtain.
            default:
                curtain.ShowInstantImage();
                MoveToNextScene();
                break;
        }
    }

    public Vector3 GetNodePosition(int _index)
    {
        return nodes[_index].transform.position;
    }

    private void PrepareProgressPipeline()
    {
        for (int i = 0; i < nodes.Count; i++)
        {
            nodes[i].InstaLock();
        }

        pawn.Spawn(0);
    }
    private void ExecuteProgressPipeline()
    {
        int worldIndex = JourneyProgressionService.Instance.WorldIdentifier;
        // World identifiers start at 1, and EMode is indexed from 0.
        EMode mode = (EMode)(worldIndex - 1);

        nodes[0].ExecuteUnlock(mode, () =>
        {
            OnUnlockChanged?.Invoke(1);

            nodes[0].ExecuteFocus(() =>
            {
                StartCoroutine(DelayedMoveToNextScene());
            });
        });
    }
    /// <summary>
    /// Nodes below _to are shown repaired, _from is shown unlocked, and the rest are locked. The
    /// order of steps is: repair _from, unlock _to, then start the pawn travel and the focus
    /// together.
    /// </summary>
    private void ExecuteProgressPipeline(int _from, int _to)
    {
        // Set initial state
        for (int i = 0; i < nodes.Count; i++)
        {
            if (i == _from)
            {
                nodes[i].InstaUnlock();
            }
            else if (i < _to)
            {
                nodes[i].InstaRepair();
            }
            else
            {
                nodes[i].InstaLock();
            }
        }

        pawn.Spawn(_from);
        cameraControl.InitMoveCamera(_from, _to);

        nodes[_from].ExecuteRepair(() =>
        {
            // Unlock target
            int worldIndex = JourneyProgressionService.Instance.WorldIdentifier;
            EMode mode = (EMode)(worldIndex - 1);

            nodes[_to].ExecuteUnlock(mode, () => 
            {
                // Passes the one-based number of the unlocked node to listeners such as
                // SaturationClouds.
                OnUnlockChanged?.Invoke(_to + 1);

                pawn.ExecuteTravel(_from, _to, null);

                nodes[_to].ExecuteFocus(() =>
                {
                    StartCoroutine(DelayedMoveToNextScene());
                });
            });
        });
    }
    /// <summary>
    /// The one-second wait lets the curtain outro cover the screen before the scene switches.
    /// </summary>
    private IEnumerator DelayedMoveToNextScene()
    {
        curtain.PlayOutro();
        startMusic();

        yield return new WaitForSeconds(1f);
        MoveToNextScene(useAsyncLoad);
    }
    private void MoveToNextScene(bool _loadedAsync = false)
    {
        // In editor mode the map reloads itself instead of following the stored command.
        if (editorMode)
        {
            SceneManager.LoadScene("ProgressMap");
            return;
        }

        SetEndingTypeMusic();

        if (_loadedAsync)
        {
            ProgressMapService.Instance.AllowSceneStart();
        }
        else
            ProgressMapService.Instance.LoadLastCommand();
    }
    /// <summary>
    /// In editor mode there is no async preload; the map just reloads.
    /// </summary>
    private void LoadNextSceneAsyc()
    {
        if (editorMode)
        {
            MoveToNextScene(false);
            return;
        }
            ProgressMapService.Instance.LoadLastCommandAsync();
    }
    private void startMusic()
    {
        switch (ProgressMapService.Instance.CommandType)
        {
            case ProgressMapService.LoadCommandType.FirstLevel:
                SetLevelMusic();
                RuntimeManager.StudioSystem.setParameterByName("PlayerDeadOrNot", (float)PlayerDead.PlayerDead); // Disable player sfx in levels we do this here, since pausemenu is not active in progress map scene, what used to be in PauseMenu now is here
                RuntimeManager.StudioSystem.setParameterByName("PlayerDeadPauseMenuBehavior", (float)PlayerDeadPauseMenuBehavior.PauseMenuDisabled);
                break;
            case ProgressMapService.LoadCommandType.Level:
                SetLevelMusic();
                RuntimeManager.StudioSystem.setParameterByName("PlayerDeadOrNot", (float)PlayerDead.PlayerDead); // Disable player sfx in levels we do this here, since pausemenu is not active in progress map scene, what used to be in PauseMenu now is here
                RuntimeManager.StudioSystem.setParameterByName("PlayerDeadPauseMenuBehavior", (float)PlayerDeadPauseMenuBehavior.PauseMenuDisabled);
                break;
            case ProgressMapService.LoadCommandType.Boss:
                SetBossMusic();
                RuntimeManager.StudioSystem.setParameterByName("PlayerDeadOrNot", (float)PlayerDead.PlayerDead); // Disable player sfx in levels we do this here, since pausemenu is not active in progress map scene, what used to be in PauseMenu now is here
                RuntimeManager.StudioSystem.setParameterByName("PlayerDeadPauseMenuBehavior", (float)PlayerDeadPauseMenuBehavior.PauseMenuDisabled);
                break;
            case ProgressMapService.LoadCommandType.Ending:
                SetEndingTypeMusic();
                RuntimeManager.StudioSystem.setParameterByName("PlayerDeadOrNot", (float)PlayerDead.PlayerDead); // Disable player sfx in levels we do this here, since pausemenu is not active in progress map scene, what used to be in PauseMenu now is here
                RuntimeManager.StudioSystem.setParameterByName("PlayerDeadPauseMenuBehavior", (float)PlayerDeadPauseMenuBehavior.PauseMenuDisabled);
                break;
            default:
                RuntimeManager.StudioSystem.setParameterByName("PlayerDeadOrNot", (float)PlayerDead.PlayerDead); // Disable player sfx in levels we do this here, since pausemenu is not active in progress map scene, what used to be in PauseMenu now is here
                RuntimeManager.StudioSystem.setParameterByName("PlayerDeadPauseMenuBehavior", (float)PlayerDeadPauseMenuBehavior.PauseMenuDisabled);
                break;
        }
    }
    /// <summary>
    /// Worlds other than 1, 2 and 3 leave the music parameters unchanged.
    /// </summary>
    private void SetBossMusic()
    {
        switch (JourneyProgressionService.Instance.WorldIdentifier)
        {
            case 1:
                MusicManagerNEW.Instance.SetGlobalFMODMusicParameters("normalBoss"); // setting music loops
                break;
            case 2:
                MusicManagerNEW.Instance.SetGlobalFMODMusicParameters("discoBoss");
                break;
            case 3:
                MusicManagerNEW.Instance.SetGlobalFMODMusicParameters("duckwashBoss");
                break;
        }
    }

    private void SetLevelMusic()
    {
        switch (JourneyProgressionService.Instance.WorldIdentifier)
        {
            case 1:
                MusicManagerNEW.Instance.SetGlobalFMODMusicParameters("normalLevel"); // setting music loops
                break;
            case 2:
                MusicManagerNEW.Instance.SetGlobalFMODMusicParameters("discoLevel");
                break;
            case 3:
                MusicManagerNEW.Instance.SetGlobalFMODMusicParameters("duckwashLevel");
                break;
        }
    }
    private void SetEndingTypeMusic()
    {
        if (ProgressMapService.Instance.CommandType == ProgressMapService.LoadCommandType.Ending)
        {
            // Both credit scenes share one music cue. Any other ending scene uses the slide music.
            switch (ProgressMapService.Instance.m_SceneName)
            {
                case "DemoEndingScene":
                    MusicManagerNEW.Instance.SetGlobalFMODMusicParameters("credits");
                    break;
                case "ThankYouScene":
                    MusicManagerNEW.Instance.SetGlobalFMODMusicParameters("credits");
                    break;

                default:
                    MusicManagerNEW.Instance.SetGlobalFMODMusicParameters("endingSlide");
                    break;
            }

            RuntimeManager.StudioSystem.setParameterByName("PlayerDeadOrNot", (float)PlayerDead.PlayerDead); // Disable player sfx in levels we do this here, since pausemenu is not active in progress map scene, what used to be in PauseMenu now is here
            RuntimeManager.StudioSystem.setParameterByName("PlayerDeadPauseMenuBehavior", (float)PlayerDeadPauseMenuBehavior.PauseMenuDisabled);
        }
    }
}
