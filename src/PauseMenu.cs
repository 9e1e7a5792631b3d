/*
 * Controls pausing through Time.timeScale, the static GameIsPaused flag, the run timer and the
 * FMOD "PauseMenuActive" parameter, and tells listeners through OnPause. The pause button toggles
 * between Pause and Resume. Upgrade picks take a separate path that sets pickingUpgrade, and while
 * that flag is set the toggle and Resume do nothing until ResumeTheGameAfterUpgrades clears it.
 * Pause input is ignored until a one-second warmup after a scene load and while the tutorial
 * blocks it. Quitting outside the tutorial, or finishing the demo, ends the run by setting lives
 * to zero and killing the player.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using FMODUnity;

public class PauseMenu : MonoBehaviour
{
    #region Variables
    
    /// <summary>
    /// This is static, so every instance shares it and it persists across scene loads. Unlock
    /// events, pop-ups and upgrade picks set it as well.
    /// </summary>
    public static bool GameIsPaused = false;

    public PauseMenuView pauseMenuView;
    public PopUp finalDemoPopUp;

    public bool playerIsDead;

    [Header("WorldItemViewControllers")]
    public GameObject worldItemRiftSlasher;
    public GameObject worldItemMiniDiscoBall;
    public GameObject worldItemPocketDuckinator;
    
    // Reference variables
    private Player player;
    
    private PlayerAimGun playerAimGun;
    
    private bool warmupComplete = false;
    public bool SameFrameAsPauseInput
    {
        // This is true only on the frame Pause or Resume last ran, because each of them stores
        // Time.frameCount in pauseTick.
        get { return pauseTick == Time.frameCount; }
    }

    /// <summary>
    /// This static flag is set while an upgrade choice is open. PauseTheGame returns early while it
    /// is true, and Resume only records the frame.
    /// </summary>
    public static bool pickingUpgrade = false;

    public System.Action<bool> OnPause;

    private float pauseTick;

    private bool pauseInputBlocked = false;

    private float warmupTime = 1;

    private bool hasShownFinalDemoPopUp = false;

    #endregion

    private void Awake()
    {
        player = FindObjectOfType<Player>();
        playerAimGun = player.GetComponent<PlayerAimGun>();
        pauseMenuView.InjectController(this);

        // Each unlock event marks the game as paused for an upgrade pick and shows the matching
        // world-item view.
        player.OnUnlockRiftSlasher += () => 
        {
            GameIsPaused = true;
            pickingUpgrade = true;
            worldItemRiftSlasher.SetActive(true); 
        };
        
        playerAimGun.OnUnlockMiniDiscoBall += () => 
        { 
            GameIsPaused = true;
            pickingUpgrade = true;
            worldItemMiniDiscoBall.SetActive(true); 
        };
        
        playerAimGun.OnUnlockPocketDuckinator += () => 
        { 
            GameIsPaused = true;
            pickingUpgrade = true;
            worldItemPocketDuckinator.SetActive(true); 
        };
    }


    private void OnEnable()
    {
        // This subscription is paired with the removal in OnDisable, so a disabled menu gets no
        // scene-load calls.
        SceneManager.sceneLoaded += Handle_OnLevelWasLoaded;
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= Handle_OnLevelWasLoaded;
    }

    private void Handle_OnLevelWasLoaded(Scene _scene, LoadSceneMode _mode)
    {
        // WarmupComplete is called by its name as a string, so renaming it breaks this call.
        // Invoke runs on scaled time, so the delay does not count down while Time.timeScale is 0.
        Invoke("WarmupComplete", warmupTime);
    }

    public void WarmupComplete()
    {
        warmupComplete = true;
    }


    /// <summary>
    /// Used in tutorial, giving control to PauseControllerTutorial 
    /// </summary>
    public void BlockPauseInput(bool _block)
    {
        pauseInputBlocked = _block;
    }


    /// <summary>
    /// Toggles between pause and game, depending on current GameIsPaused state
    /// </summary>
    public void PauseTheGame()
    {

        // Warmup and the tutorial block are checked first, then death or an open upgrade pick. Any
        // one of them makes the press do nothing.
        if (!warmupComplete || pauseInputBlocked)
            return;

        if (playerIsDead || pickingUpgrade)
            return;

        if (GameIsPaused)
        {
            // A second press resumes only when the view reports AllowResumeGame; otherwise the
            // game stays paused.
            if(pauseMenuView.AllowResumeGame)
            {
                player.ExitTimeAction();
                Resume();
            }
        }
        else
        {
            Pause();
        }
    }


    /// <summary>
    /// Resumes the game, bringing and continuing with game
    /// </summary>
    public void Resume()
    {
        pauseTick = Time.frameCount;
        // While an upgrade is being picked, only the frame is recorded and the game stays halted.
        if (!pickingUpgrade)
        {
            TimerSystem.Instance.ResumeTimer();
            Time.timeScale = 1f;
            GameIsPaused = false;
            UIAudioManager.Instance.PlayUIBtnSFX(ButtonChoiceForSFXOption._PauseMenuResumeButtonClick);
            RuntimeManager.StudioSystem.setParameterByName("PauseMenuActive", 0);
            OnPause?.Invoke(false);
            // Clearing the UI selection stops the pause buttons from keeping focus during play.
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        }
    }


    /// <summary>
    /// Pauses the game, bringing up pause interface and stopping the game
    /// </summary>
    private void Pause()
    {
        player.ExitTimeAction();
        TimerSystem.Instance.PauseTimer();
        // The frame is recorded and OnPause(true) is raised before time stops.
        pauseTick = Time.frameCount;
        OnPause?.Invoke(true);
        Time.timeScale = 0f;
        GameIsPaused = true;
        UIAudioManager.Instance.PlayUIBtnSFX(ButtonChoiceForSFXOption._PauseMenuPause);
        RuntimeManager.StudioSystem.setParameterByName("PauseMenuActive", 1);
    }

    public void GoToSettings()
    {
        pauseMenuView.DisplaySettings();
    }

    /// <summary>
    /// Editing navigation for last button
    /// </summary>
    public void EditQuitNavigation(Selectable _downSelectable)
    {
        pauseMenuView.EditQuitNavigation(_downSelectable);
    }


    /// <summary>
    /// Actions have to be done when player quits game
    /// </summary>
    public void QuitGame()
    {
        // Time and the pause state are restored first, then the run is ended below.
        GameIsPaused = false;
        OnPause?.Invoke(false);
        Time.timeScale = 1f;

        UIAudioManager.Instance.PlayUIBtnSFX(ButtonChoiceForSFXOption._PauseMenuQuitButtonClick);
        RuntimeManager.StudioSystem.setParameterByName("PauseMenuActive", 0);

        if(!player.tutorial)
        {
            // Outside the tutorial, quitting counts as losing the run: lives go to 0, the lives UI
            // is refreshed and the player dies. In the tutorial, the menu scene is loaded and the
            // demo first-time stat is set to 1.
            GameStateService.Instance.Lives = 0;
            player.playerLivesUI.UpdateLivesUI(false, false);
            player.die();
        }
        else if (player.tutorial)
        {
            SceneManager.LoadScene("Menu");
            MusicManagerNEW.Instance.SetGlobalFMODMusicParameters("mainMenu");
            GameStateService.Instance.SetStatWithID(GameStateService.STAT_GLOBAL_DEMOFIRSTTIME, 1);
        }
    }


    /// <summary>
    /// Pause the game for upgrades
    /// </summary>
    public void PauseTheGameForUpgrades()
    {
        // Unlike Pause, this leaves the run timer alone and does not raise OnPause. It is skipped
        // once the player is dead.
        if (!playerIsDead)
        {
            player.ExitTimeAction();
            Time.timeScale = 0f;
            GameIsPaused = true;
            pickingUpgrade = true;
            UIAudioManager.Instance.PlayUIBtnSFX(ButtonChoiceForSFXOption._PauseMenuPause);
            RuntimeManager.StudioSystem.setParameterByName("PauseMenuActive", 1);
        }
    }


    /// <summary>
    /// Resume the game after upgrades
    /// </summary>
    public void ResumeTheGameAfterUpgrades()
    {
        if (!playerIsDead)
        {
            player.ExitTimeAction();
            Time.timeScale = 1f;
            GameIsPaused = false;
            pickingUpgrade = false;
            // This gives control back, since ShowFinalDemoPopUp or other code may have removed it.
            Player.canControlPlayer = true;
            UIAudioManager.Instance.PlayUIBtnSFX(ButtonChoiceForSFXOption._PauseMenuUnpause);
            RuntimeManager.StudioSystem.setParameterByName("PauseMenuActive", 0);
        }
    }


    public void ShowFinalDemoPopUp()
    {
        // The pop-up is shown at most once for each PauseMenu instance; later calls return at
        // once.
        if (hasShownFinalDemoPopUp)
        { return; }

        hasShownFinalDemoPopUp = true;
        TimerSystem.Instance.PauseTimer();
        Time.timeScale = 0f;
        GameIsPaused = true;
        // FinalDemo is passed to the pop-up as its callback. Player control stays off until then.
        finalDemoPopUp.ShowPopUp(FinalDemo);
        Player.canControlPlayer = false;
    }
    
    private void FinalDemo()
    {
        // This clears the demo-runs stat and all upgrades, restores time, then ends the run the
        // same way QuitGame does outside the tutorial.
        GameStateService.Instance.DeleteStatWithID(GameStateService.STAT_GLOBAL_DEMORUNS);
        player.ResetAllUpgrades();
        GameIsPaused = false;
        Time.timeScale = 1f;
        GameStateService.Instance.Lives = 0;
        player.playerLivesUI.UpdateLivesUI(false, false);
        player.die();
    }
}
