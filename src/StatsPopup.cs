/*
 * Popup showing a screenshot of the run. Each enable reloads the screenshot, plays the open sound
 * and listens for scheme changes, while Start applies the first scheme selection. Continue hides
 * the popup, plays a sound and invokes OnContinueClicked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using TMPro;

public class StatsPopup : MonoBehaviour {
    public Image m_Screenshot;
    public GameObject m_MainSelectButton;

    public StatView m_Stat_CurrentLevel;
    public StatView m_Stat_HighestLevel;
    public StatView m_Stat_BulletsShot;
    public StatView m_Stat_EnemiesDefeated;
    public StatView m_Stat_KronitsCollected;
    public StatView m_Stat_DucksSaved;

    public System.Action OnContinueClicked;

    PlayerInputUpdater inputUpdater;
	PlayerInputUpdater InputUpdater {
		get {
			if (inputUpdater == null) {
				inputUpdater = GameObject.FindObjectOfType<PlayerInputUpdater>();
			}
			return inputUpdater;
		}
	}

	private void Start() {
        // The scheme selection is applied here only, not on each enable; later changes arrive
        // through the listener.
        Handle_OnSchemeChanged(InputUpdater.CurrentScheme);
    }

    private void OnEnable() {
        RefreshContent();

        UIAudioManager.Instance.PlayUIBtnSFX(ButtonChoiceForSFXOption._StatsPopupOpen);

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

    void RefreshContent() {
        // The runs played count is the key, and ScreenCaptureService returns a sprite only when it
        // was captured with the same key, otherwise null. Example: a capture taken with key 7,
        // read while the stat is 8, gives no screenshot.
        int _key = GameStateService.Instance.GetStatValueWithID(GameStateService.STAT_GLOBAL_RUNSPLAYED);
        Sprite _screenshot = ScreenCaptureService.Instance.GetScreenCaptureAsSprite(_key);

        if (_screenshot != null) {
            m_Screenshot.sprite = _screenshot;
            m_Screenshot.preserveAspect = true;
            m_Screenshot.enabled = true;
        } else {
            // The Image is disabled rather than left showing an earlier sprite.
            m_Screenshot.enabled = false;
        }
    }

    public void Handle_OnContinueClick() {
        // Hiding first also removes the scheme listener through OnDisable before the callback
        // runs.
        gameObject.SetActive(false);

        UIAudioManager.Instance.PlayUIBtnSFX(ButtonChoiceForSFXOption._StatsPopupContinueClick);
        OnContinueClicked?.Invoke();
    }
}
