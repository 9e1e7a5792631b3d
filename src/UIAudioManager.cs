/*
 * Maps UI sound options to FMOD one-shot events through a single instance that persists across
 * scenes. Awake keeps the first UIAudioManager as Instance and destroys the GameObject of any
 * later one, so callers go through Instance. PlayUIBtnSFX groups the options by sound: hovers
 * share one event, forward clicks another, back-style clicks a third, and the reroll click has its
 * own; slider, scrollbar and demo-ending clicks play nothing.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using static UnityEngine.EventSystems.EventTrigger;
using EventInstance = FMOD.Studio.EventInstance;
using Random = UnityEngine.Random;

/// <summary>
/// Serializable holder for one option, so Unity can store a chosen sound in a serialized field.
/// </summary>
[System.Serializable]

public class ButtonChoiceForSFX
{
    public ButtonChoiceForSFXOption buttonChoiceForSFX;

}
public class UIAudioManager : MonoBehaviour


{

    /// <summary>
    /// Set by the first instance to run Awake; later copies never replace it.
    /// </summary>
    public static UIAudioManager Instance { get; private set; }

    ButtonChoiceForSFXOption _buttonChoiceForSFXOption = ButtonChoiceForSFXOption._Aligner_SlidersVolumeSlidersHover;
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);

    }
    /// <summary>
    /// Each PlayOneShot starts an independent event instance, so rapid repeated calls can overlap.
    /// Options without a case fall to default and stay silent.
    /// </summary>
    public void PlayUIBtnSFX(ButtonChoiceForSFXOption soundEffect) 
    {
        switch (soundEffect)
        {
            default:

                break;
            // Every hover option, in any menu, uses the same pointer-enter sound.
            case ButtonChoiceForSFXOption._Aligner_SlidersVolumeSlidersHover:
            case ButtonChoiceForSFXOption._Canvas_MenuBtn_ShareHover:
            case ButtonChoiceForSFXOption._Canvas_MenuOptionsButtonHover:
            case ButtonChoiceForSFXOption._Canvas_MenuPlayButtonHover:
            case ButtonChoiceForSFXOption._Canvas_MenuQuitButtonHover:
            case ButtonChoiceForSFXOption._Canvas_MenuVolumeSlidersHover:
            case ButtonChoiceForSFXOption._PauseMenuOptionsButtonHover:
            case ButtonChoiceForSFXOption._PauseMenuQuitButtonHover:
            case ButtonChoiceForSFXOption._PauseMenuResumeButtonHover:
            case ButtonChoiceForSFXOption._PickAnUpgradeUIHover:
            case ButtonChoiceForSFXOption._PickAnUpgradeUIRerollHover:
            case ButtonChoiceForSFXOption._PopUpEndOkeyDuckeyButtonHover:
            case ButtonChoiceForSFXOption._SettingsMenuBackButtonHover:
            case ButtonChoiceForSFXOption._SettingsMenuCreditsButtonHover:
            case ButtonChoiceForSFXOption._SettingsMenuFullscreenHover:
            case ButtonChoiceForSFXOption._SettingsMenuLanguageArrowLeftHover:
            case ButtonChoiceForSFXOption._SettingsMenuLanguageArrowRightHover:
            case ButtonChoiceForSFXOption._SettingsMenuLegalButtonHover:
            case ButtonChoiceForSFXOption._SettingsMenuResetUserDataHover:
            case ButtonChoiceForSFXOption._SettingsMenuScrollbarHover:
            case ButtonChoiceForSFXOption._StatsPopupContinueHover:
            case ButtonChoiceForSFXOption._UpgradeElementHUDHover:
            case ButtonChoiceForSFXOption._CanvasDemoEndingSceneHover:
            case ButtonChoiceForSFXOption._PopUpStartButtonContinueHover:
            case ButtonChoiceForSFXOption._DeathScreenSurvivalModeButton_RetryHover:
            case ButtonChoiceForSFXOption._DeathScreenSurvivalModeButton_QuitHover:
                  

                    FMODUnity.RuntimeManager.PlayOneShot("event:/Menu/HoverButtonOnPointerEnter");

                break;
            // Confirming clicks. Paired controls are split by direction: FullscreenClickON and
            // LanguageArrowRightClick land here, while their OFF and Left twins use the go-back
            // sound.
            case ButtonChoiceForSFXOption._Canvas_MenuBtn_ShareClick:
            case ButtonChoiceForSFXOption._Canvas_MenuOptionsButtonClick:
            case ButtonChoiceForSFXOption._Canvas_MenuPlayButtonClick:
            case ButtonChoiceForSFXOption._PauseMenuOptionsButtonClick:
            case ButtonChoiceForSFXOption._PauseMenuUnpause:
            case ButtonChoiceForSFXOption._PauseMenuResumeButtonClick:
            case ButtonChoiceForSFXOption._PickAnUpgradeUIClick:
            case ButtonChoiceForSFXOption._PopUpEndOkeyDuckeyButtonClick:
            case ButtonChoiceForSFXOption._SettingsMenuCreditsButtonClick:
            case ButtonChoiceForSFXOption._SettingsMenuFullscreenClickON:
            case ButtonChoiceForSFXOption._SettingsMenuLanguageArrowRightClick:
            case ButtonChoiceForSFXOption._SettingsMenuLegalButtonClick:
            case ButtonChoiceForSFXOption._StatsPopupContinueClick:
            case ButtonChoiceForSFXOption._PopUpStartButtonContinueClick:
            case ButtonChoiceForSFXOption._DeathScreenSurvivalModeButton_RetryClick:

                FMODUnity.RuntimeManager.PlayOneShot("event:/Menu/ClickButton");

                break;
            // Go-back sound for leaving or cancelling; pausing also uses it, while unpausing uses
            // the plain click above.
            case ButtonChoiceForSFXOption._Canvas_MenuQuitButtonClick:
            case ButtonChoiceForSFXOption._PauseMenuPause:
            case ButtonChoiceForSFXOption._PauseMenuQuitButtonClick:
            case ButtonChoiceForSFXOption._SettingsMenuBackButtonClick:
            case ButtonChoiceForSFXOption._SettingsMenuFullscreenClickOFF:
            case ButtonChoiceForSFXOption._SettingsMenuLanguageArrowLeftClick:
            case ButtonChoiceForSFXOption._SettingsMenuResetUserDataClick:
            // Opening the stats popup shares the go-back sound, even though it is not a click.
            case ButtonChoiceForSFXOption._StatsPopupOpen:
            case ButtonChoiceForSFXOption._DeathScreenSurvivalModeButton_QuitClick:

                FMODUnity.RuntimeManager.PlayOneShot("event:/Menu/ClickButtonGoBack");

                break;
            // Reroll plays its own gameplay event instead of a menu sound.
            case ButtonChoiceForSFXOption._PickAnUpgradeUIRerollClick:

                FMODUnity.RuntimeManager.PlayOneShot("event:/Gameplay/Upgrades/RerollUpgrade");

                break;
            // Listed so that these stay silent; the hover options for the same sliders and
            // scrollbar still play the hover sound.
            case ButtonChoiceForSFXOption._Aligner_SlidersVolumeSlidersClick:
            case ButtonChoiceForSFXOption._Canvas_MenuVolumeSlidersClick:
            case ButtonChoiceForSFXOption._SettingsMenuScrollbarClick:
            case ButtonChoiceForSFXOption._CanvasDemoEndingSceneClick:

                break;
        }
    }
}
