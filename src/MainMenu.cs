/*
 * Runs the main menu. Its button handlers play a UI click sound, set music parameters and load
 * scenes. Controller selection follows the active input scheme. The input updater is looked up
 * lazily and cached. On enable the menu subscribes to the updater's scheme-change event and
 * applies the current scheme at once; on disable it unsubscribes. Under "Gamepad" the first button
 * is selected so the pad can navigate, and any other scheme clears the selection. Closing the
 * settings panel applies the current scheme again through a callback.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
    public GameObject firstSelectedButton;

    [SerializeField] private SettingsController settings;

    private PlayerInputUpdater inputUpdater;

    private PlayerInputUpdater InputUpdater
    {
        get
        {
            // The lookup is cached once found. If the scene has none, the lookup repeats on each
            // access, and callers skip input handling while the result is null.
            if (inputUpdater == null)
            {
                inputUpdater = FindObjectOfType<PlayerInputUpdater>();
            }
            return inputUpdater;
        }
    }

    private void OnEnable()
    {
        if (InputUpdater != null)
        {
            InputUpdater.onSchemeChange.AddListener(Handle_OnSchemeChanged);
            // Applies the current scheme right away, so the selection is correct without waiting
            // for a change event.
            Handle_OnSchemeChanged(InputUpdater.CurrentScheme);
        }
    }

    private void OnDisable()
    {
        if (InputUpdater != null)
        {
            InputUpdater.onSchemeChange.RemoveListener(Handle_OnSchemeChanged);
        }
    }

    private void Start()
    {
        MusicManagerNEW.Instance.SetGlobalFMODMusicParameters("mainMenu");
    }

    public void PlayGame()
    {
        UIAudioManager.Instance.PlayUIBtnSFX(ButtonChoiceForSFXOption._Canvas_MenuPlayButtonClick);

        // A default of 1 makes a missing stat count as a first run. An unset stat returns 1, so
        // the opening slides load instead of the hub.
        if (GameStateService.Instance.GetStatValueWithID(GameStateService.STAT_GLOBAL_DEMOFIRSTTIME, 1) == 1)
        {
            SceneManager.LoadScene(SceneConstants.SLIDES_OPENING);
            MusicManagerNEW.Instance.SetGlobalFMODMusicParameters("normalSlides");
        }
        else
        {
            SceneManager.LoadScene("HUB Level");
            MusicManagerNEW.Instance.SetGlobalFMODMusicParameters("hubWorld");
        }
    }

    public void QuitGame()
    {
        UIAudioManager.Instance.PlayUIBtnSFX(ButtonChoiceForSFXOption._Canvas_MenuQuitButtonClick);
        
        Application.Quit();
    }

    public void PlayFirstWorld()
    {
        SceneManager.LoadScene("LevelSelect");
    }

    public void PlayDiscoWorld()
    {
        SceneManager.LoadScene("LevelSelectDisco");
    }

    public void returnToMenu()
    {
        SceneManager.LoadScene("Menu");
        MusicManagerNEW.Instance.SetGlobalFMODMusicParameters("mainMenu");
    }

    public void Handle_OnSchemeChanged(string _currentScheme)
    {

        // This is an exact, case-sensitive match, so "gamepad" would clear the selection.
        if (_currentScheme.Equals("Gamepad"))
        {
            ResetNavigation();
        } else
        {
            ClearNavigation();
        }
    }

    public void ResetNavigation()
    {
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(firstSelectedButton);
    }

    public void ClearNavigation()
    {
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
    }

    public void OpenSettings()
    {
        UIAudioManager.Instance.PlayUIBtnSFX(ButtonChoiceForSFXOption._Canvas_MenuOptionsButtonClick);

        // pass a callback to the settings controller for when we close the panel
        settings.OpenSettings(() => { if (InputUpdater != null) Handle_OnSchemeChanged(InputUpdater.CurrentScheme); });
    }
}
