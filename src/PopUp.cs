/*
 * A popup that follows the input scheme and closes on cancel while it is active. ShowPopUp stores
 * a callback and activates the object, and OnEnable then subscribes and selects the first button
 * for a pad. ClosePopUp plays the configured sound and deactivates the object, which unsubscribes
 * through OnDisable, then invokes the callback.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using UnityEngine.EventSystems;

public class PopUp : MonoBehaviour {
    public GameObject m_firstButton;
    public ButtonChoiceForSFXOption ButtonSFX; //FMOD

    System.Action callback;

    PlayerInputUpdater inputUpdater;
	public PlayerInputUpdater InputUpdater {
		get {
			if (inputUpdater == null) {
				inputUpdater = GameObject.FindObjectOfType<PlayerInputUpdater>();
			}
			return inputUpdater;
		}
	}

    void Start() { }

    private void Handle_OnSchemeChanged(string _currentScheme) {
		if (_currentScheme.Equals("Gamepad")) {
			EventSystem.current.SetSelectedGameObject(m_firstButton);
		}
		else {
			EventSystem.current.SetSelectedGameObject(null);
		}
	}

    /// <summary>
    /// Checking the scheme on enable selects m_firstButton for a pad user without waiting for a
    /// scheme change.
    /// </summary>
    private void OnEnable() {
		if (InputUpdater != null) {
			Subscribe();
			Handle_OnSchemeChanged(InputUpdater.CurrentScheme);
		}
	}

	private void OnDisable() {
		if (InputUpdater != null) {
			Unsubscribe();
		}
	}

	private void Subscribe() {
		InputUpdater.onSchemeChange.AddListener(Handle_OnSchemeChanged);
        InputUpdater.OnCancelPressed += Handle_OnCancelPressed;
    }

	private void Unsubscribe() {
		InputUpdater.onSchemeChange.RemoveListener(Handle_OnSchemeChanged);
        InputUpdater.OnCancelPressed -= Handle_OnCancelPressed;
    }

    private void Handle_OnCancelPressed() {
        ClosePopUp();
    }

    /// <summary>
    /// Each call replaces the stored callback; closing does not clear it.
    /// </summary>
    public void ShowPopUp(System.Action _callback) {
        callback = _callback;
        gameObject.SetActive(true);
    }


    public void ClosePopUp() {
        UIAudioManager.Instance.PlayUIBtnSFX(ButtonSFX);
        this.gameObject.SetActive(false);
        callback?.Invoke();
    }
}
