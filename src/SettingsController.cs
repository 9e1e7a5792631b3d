/*
 * Drives the settings menu: opening it with a return callback, switching between fullscreen and
 * windowed resolution, cycling the UI language, opening credits, and a reset-all-data flow
 * confirmed through a popup. While enabled, it listens to the player input updater for scheme
 * changes, which move gamepad focus to the first button, and for cancel, which closes the menu.
 * Opening the reset popup drops those listeners so that cancel does not close the menu underneath,
 * and closing the popup restores them. A confirmed reset wipes saved and in-memory progress and
 * reloads the menu scene.
 */
using TMPro;
using System;
using UnityEngine;
using FMODUnity;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Localization;
using UnityEngine.EventSystems;

public class SettingsController : SingletonAsComponent<SettingsController>
{
    #region [SINGLETON VAR]
    public static SettingsController Instance
    {
        get
        {
            return _Instance;
        }
    }
    #endregion

    #region [MU] MUST variables
    public static bool DemoMode = false;
    #endregion

    #region [CST] Consts
    /// <summary>
    /// Fraction of the last listed resolution aimed for in windowed mode; for example, 1920x1080
    /// gives 1440x810.
    /// </summary>
    private const float CUSTOM_WINDOWED_SCALE = 0.75f;
    #endregion

    #region [INS] INSPECTOR Variables
    public GameObject m_firstButton;


    [SerializeField]
    private Button m_resetBtn;

    [Header("FullScreen settings")]
    private bool isActiveFullScreen = false;
    [SerializeField] private LocalizationComponent fullscreenStatus;

    [Header("Language Settings")]
    [SerializeField] private LocalizationComponent languageComp;
    [SerializeField] private LocalizationComponent[] confirmationTexts;
    [SerializeField] private SettingsConfirmPopUp m_confirmationPopUp;

    [Header("SteamDeck aux")]
    [SerializeField] private GameObject graphicsWindow;
    [SerializeField] private RectTransform audioWindow;
    [SerializeField] private Selectable topItem;
    [SerializeField] private Selectable botItem;
    #endregion

    #region LocalizationKeys
    const string LOCALKEY_LANGUAGE = "STG_LanguageOptions";
    const string LOCALKEY_ON = "STG_On";
    const string LOCALKEY_OFF = "STG_Off";

    private const string FirstScene = "Menu";

    #endregion

    #region [PRI] PRIVATE Variables
    private System.Action callback;
    public System.Action OnResetData;
    #endregion



    /// <summary>
    /// Read from the localization service on each access, so no language is cached here.
    /// </summary>
    private Localization.eSupportedLanguage m_Current { get => LocalizationService.Instance.CurrentLang; }
    private int m_CurrentLanguageIndex { get => (int)m_Current; }


    public GameObject m_CloseButton;

    #region [UNITY] Methods

    /// <summary>
    /// Syncs focus to whichever input scheme is active and makes the reset button usable.
    /// </summary>
    private void Start()
    {
        if (InputUpdater != null)
        {
            Handle_OnSchemeChanged(InputUpdater.CurrentScheme);
        }
        m_resetBtn.interactable = true;
    }

    /// <summary>
    /// Listeners run first, then the menu hides. Saved state is deleted before the in-memory state
    /// is reset, and config is reapplied from that reset state before timers restart and the first
    /// scene loads.
    /// </summary>
    private void OnReset()
    {
        OnResetData?.Invoke();
        gameObject.SetActive(false);

        GameStateService.Instance.DeleteGameState();
        GameStateService.Instance.GameState.Reset();

        JourneyProgressionService.Instance.ClearJourney(true);
        ConfigService.Instance.ApplyConfigInitialization(GameStateService.Instance.GameState);
        TimerSystem.Instance.RestartTimerSystem();

        SceneManager.LoadScene(FirstScene);
    }


    #region [IN] INPUTS Section

    public void ValidateFullScreen()
    {
        // Reads the real screen mode so the label matches it each time the menu is enabled.
        isActiveFullScreen = Screen.fullScreen;

        if (isActiveFullScreen)
            fullscreenStatus.SetKey(LOCALKEY_ON);
        else
            fullscreenStatus.SetKey(LOCALKEY_OFF);
    }
    #endregion



    private void OnEnable()
    {
        ValidateFullScreen();

        if (InputUpdater != null)
        {
            Subscribe();
            Handle_OnSchemeChanged(InputUpdater.CurrentScheme);
        }

        // Added here and removed in OnDisable so that reopening the menu never stacks duplicate
        // reset handlers.
        m_confirmationPopUp.OnResetData += OnReset;
    }

    private void OnDisable()
    {
        if (InputUpdater != null)
        {
            Unsubscribe();
        }

        m_confirmationPopUp.OnResetData -= OnReset;
    }

    public PlayerInputUpdater InputUpdater
    {
        get
        {

            // Caches the first found updater. While none exists, every access searches the scene
            // again and returns null.
            if (inputUpdater == null)
            {
                inputUpdater = GameObject.FindObjectOfType<PlayerInputUpdater>();
            }

            return inputUpdater;
        }
    }



    private void Subscribe()
    {
        PlayerInputUpdater playerInputUpdater = InputUpdater;
        playerInputUpdater.onSchemeChange.AddListener(Handle_OnSchemeChanged);
        playerInputUpdater.OnCancelPressed += Handle_OnCancelPressed;
    }
    private void Unsubscribe()
    {
        PlayerInputUpdater playerInputUpdater = InputUpdater;
        playerInputUpdater.onSchemeChange.RemoveListener(Handle_OnSchemeChanged);
        playerInputUpdater.OnCancelPressed -= Handle_OnCancelPressed;
    }

    private void Handle_OnSchemeChanged(string _currentScheme)
    {
        // Exact, case-sensitive match. Gamepad users get a focused first button to navigate from;
        // other schemes clear the selection.
        if (_currentScheme.Equals("Gamepad"))
        {
            EventSystem.current.SetSelectedGameObject(m_firstButton);
        }
        else
        {
            EventSystem.current.SetSelectedGameObject(null);
        }
    }
    private void Handle_OnCancelPressed()
    {
        CloseSettings();
    }

    PlayerInputUpdater inputUpdater;
    #endregion

    #region [PUB] PUBLIC methods
    public void OpenSettings(Action _callback)
    {
        // Replaces any earlier callback. Activating the object runs OnEnable, which subscribes to
        // input.
        callback = _callback;
        this.gameObject.SetActive(true);
    }
    public void CloseSettings()
    {
        UIAudioManager.Instance.PlayUIBtnSFX(ButtonChoiceForSFXOption._SettingsMenuBackButtonClick);
        // Deactivating runs OnDisable, which drops the input listeners before the caller's
        // callback runs.
        this.gameObject.SetActive(false);
        callback?.Invoke();
    }
    public void EnableFullScreen()
    {
        Resolution fsResolution = GetFullscreenResolution();
        Screen.SetResolution(fsResolution.width, fsResolution.height, true);
        UIAudioManager.Instance.PlayUIBtnSFX(ButtonChoiceForSFXOption._SettingsMenuFullscreenClickON);
        fullscreenStatus.SetKey(LOCALKEY_ON);
    }
    public void DisableFullScreen()
    {
        Resolution resolution = GetWindowedResolution();
        Screen.SetResolution(resolution.width, resolution.height, false);
        UIAudioManager.Instance.PlayUIBtnSFX(ButtonChoiceForSFXOption._SettingsMenuFullscreenClickOFF);
        fullscreenStatus.SetKey(LOCALKEY_OFF);
    }

    private Resolution GetFullscreenResolution()
    {
        // Uses the last entry of Screen.resolutions as the fullscreen size.
        Resolution maxRes = Screen.resolutions[Screen.resolutions.Length - 1];
        return maxRes;
    }

    private Resolution GetWindowedResolution()
    {
        // Scales the last listed resolution, then walks the list from the end and returns the
        // first entry that fits within both scaled dimensions. For example, 1920x1080 scales to
        // 1440x810, and 1280x720 is returned if 1440x810 itself is not listed. If no entry fits,
        // the scaled copy is returned even though it is not in the list.
        Resolution res = Screen.resolutions[Screen.resolutions.Length - 1];

        res.width = Mathf.FloorToInt(res.width * CUSTOM_WINDOWED_SCALE);
        res.height = Mathf.FloorToInt(res.height * CUSTOM_WINDOWED_SCALE);

        for (int i = Screen.resolutions.Length - 1; i >= 0; i--)
        {
            if (Screen.resolutions[i].width <= res.width && Screen.resolutions[i].height <= res.height)
                return Screen.resolutions[i];
        }

        return res;
    }


    /// <summary>
    /// Wraps below 0 to the last language.
    /// </summary>
    public void PrevLanguage()
    {
        UIAudioManager.Instance.PlayUIBtnSFX(ButtonChoiceForSFXOption._SettingsMenuLanguageArrowLeftClick);
        int language = (int)m_Current;
        language--;

        // MAX acts as the count of languages, so the last real language is MAX - 1.
        if (language < 0) language = (int)Localization.eSupportedLanguage.MAX - 1;
        ChangeLanguage(language);
    }

    public void NextLanguage()
    {
        UIAudioManager.Instance.PlayUIBtnSFX(ButtonChoiceForSFXOption._SettingsMenuLanguageArrowRightClick);
        int language = (int)m_Current;
        language++;

        // For example, with MAX equal to 5, language 4 wraps to 0.
        if (language >= (int)Localization.eSupportedLanguage.MAX) language = 0;
        ChangeLanguage(language);
    }

    private void ChangeLanguage(int _languageEnumValue)
    {
        
        Localization.LocalizationService.Instance.SetLanguage((Localization.eSupportedLanguage)_languageEnumValue);
        // The popup texts are refreshed explicitly with the new language index right after the
        // service switches.
        SetLanguageToConfirmationPopUp();
    }
    private void SetLanguageToConfirmationPopUp()
    {
        foreach (LocalizationComponent text in confirmationTexts)
        {
            // Reapplies each text's own key in the language now current in the service.
            text.SetKeyWithLanguage(text.m_Key, m_CurrentLanguageIndex);
        }
    }

    public void Handle_OnResetDataPressed()
    {
        UIAudioManager.Instance.PlayUIBtnSFX(ButtonChoiceForSFXOption._SettingsMenuResetUserDataClick);
        // Listeners are dropped while the popup is up so that cancel and scheme changes do not act
        // on the menu behind it.
        if (InputUpdater != null)
        {
            Unsubscribe();
        }
        m_confirmationPopUp.OpenPopUP(OnConfirmationClosed);
    }

    private void OnConfirmationClosed()
    {
        // Restores the listeners and refocuses for the current scheme once the popup closes.
        if (InputUpdater != null)
        {
            Subscribe();
            Handle_OnSchemeChanged(InputUpdater.CurrentScheme);
        }
    }

    public void Handle_OnCreditsButtonPressed()
    {
        UIAudioManager.Instance.PlayUIBtnSFX(ButtonChoiceForSFXOption._SettingsMenuCreditsButtonClick);
        // The flag is set before loading so that it is already in place when the credits scene
        // starts.
        JourneyProgressionService.Instance.creditsOpenedFromUI = true;
        SceneManager.LoadScene(SceneConstants.SPECIAL_CREDITS);
    }

    public void Handle_OnLegalButtonPressed()
    {
        // Only plays the click sound here.
        UIAudioManager.Instance.PlayUIBtnSFX(ButtonChoiceForSFXOption._SettingsMenuLegalButtonClick);
    }

    #endregion
}
