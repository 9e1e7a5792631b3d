/*
 * Moves between slides. A click deactivates one object and activates another, and each of them is
 * optional. While enabled, the view selects mainButton on enable and on every scheme change,
 * whatever the new scheme is.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class SlideView : MonoBehaviour
{
    public GameObject deactivateOnClick;
    public GameObject activateOnClick;
    public GameObject mainButton;

    PlayerInputUpdater inputUpdater;
	public PlayerInputUpdater InputUpdater {
		get {
			if (inputUpdater == null) {
				inputUpdater = FindObjectOfType<PlayerInputUpdater>();
			}
			return inputUpdater;
		}
	}

    private void OnEnable() {
        if (InputUpdater != null) {
            InputUpdater.onSchemeChange.AddListener(Handle_OnSchemeChanged);
        }

        // Unlike the other views, this selection does not depend on the current scheme.
        if (mainButton != null) {
            EventSystem.current.SetSelectedGameObject(mainButton);
        }
    }

    private void OnDisable() {
        if (InputUpdater != null) {
            InputUpdater.onSchemeChange.RemoveListener(Handle_OnSchemeChanged);
        }
    }

    private void Handle_OnSchemeChanged(string _currentScheme) {
        if (mainButton != null) {
            EventSystem.current.SetSelectedGameObject(mainButton);
        }
    }

    /// <summary>
    /// Either target may be left unassigned; each one is null-checked separately.
    /// </summary>
    public void Handle_OnButtonClick() {
        if (deactivateOnClick != null) {
            deactivateOnClick.SetActive(false);
        }

        if (activateOnClick != null) {
            activateOnClick.SetActive(true);
        }
    }
}
