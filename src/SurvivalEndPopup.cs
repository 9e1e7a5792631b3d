/*
 * End screen for survival mode. It shows the round reached from endlessModeRounds, keeps pad
 * selection on the main button while enabled, and offers continue, retry and quit. Retry reloads
 * the active scene by build index and quit loads "HUB Level". Each plays a click sound first and
 * sets a music parameter for that scene afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.SceneManagement;

public class SurvivalEndPopup : MonoBehaviour {
    public GameObject m_MainSelectButton;
    public TMP_Text m_CurrentRounds;

    public System.Action OnContinueClicked;

    PlayerInputUpdater inputUpdater;
	PlayerInputUpdater InputUpdater {
		get {
			if (inputUpdater == null) {
				// The true argument lets the search include an inactive PlayerInputUpdater.
				inputUpdater = GameObject.FindObjectOfType<PlayerInputUpdater>(true);
			}
			return inputUpdater;
		}
	}

	private void Start() {
        Handle_OnSchemeChanged(InputUpdater.CurrentScheme);
        // Set only in Start, so the text shows the round from when the popup first started; a
        // later enable does not refresh it.
        m_CurrentRounds.text = FindObjectOfType<endlessModeRounds>().currentRound.ToString();
    }

    private void OnEnable() {
		if (InputUpdater != null) {
			InputUpdater.onSchemeChange.AddListener(Handle_OnSchemeChanged);
		}
    }

    private void OnDisable() {
		if (InputUpdater != null) {
			InputUpdater.onSchemeChange.RemoveListener(Handle_OnSchemeChanged);
		}
	}

	private void Handle_OnSchemeChanged(string _currentScheme) {
		bool _gamePad = _currentScheme.Equals("Gamepad");

		if (_gamePad) {
            EventSystem.current.SetSelectedGameObject(m_MainSelectButton);
        }
		else {
			EventSystem.current.SetSelectedGameObject(null);
		}
	}

    public void Handle_OnContinueClick() {
        gameObject.SetActive(false);
        OnContinueClicked?.Invoke();
    }

    public void Handle_OnRetry() {
        UIAudioManager.Instance.PlayUIBtnSFX(ButtonChoiceForSFXOption._DeathScreenSurvivalModeButton_RetryClick);
        // LoadScene takes effect on the next frame, so the music call below still runs.
        UnityEngine.SceneManagement.SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        MusicManagerNEW.Instance.SetGlobalFMODMusicParameters("survivalMode"); // Start music based on the scene
    }

    public void Handle_OnQuit() {
        UIAudioManager.Instance.PlayUIBtnSFX(ButtonChoiceForSFXOption._DeathScreenSurvivalModeButton_QuitClick);
        UnityEngine.SceneManagement.SceneManager.LoadScene("HUB Level");
        MusicManagerNEW.Instance.SetGlobalFMODMusicParameters("hubWorld"); // Start music based on the scene   
    }
}
