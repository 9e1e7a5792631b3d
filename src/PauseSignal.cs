/*
 * Passes the pause menu's OnPause(bool) on to two inspector events, OnPause when pausing and
 * OnUnpause when resuming, but only while this component is enabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class PauseSignal : MonoBehaviour
{
    public UnityEvent OnPause;
    public UnityEvent OnUnpause;

    PauseMenu pauseMenu;
    PauseMenu PauseMenu {
        get {
            if (pauseMenu == null) {
                // The true argument lets the search find a PauseMenu that is inactive.
                pauseMenu = GameObject.FindObjectOfType<PauseMenu>(true);
            }
            return pauseMenu;
        }
    }

    void OnEnable() {
        PauseMenu.OnPause += Handle_OnPause;
    }

    void OnDisable() {
        PauseMenu.OnPause -= Handle_OnPause;
    }

    private void Handle_OnPause(bool _paused) {
        if (_paused) {
            OnPause?.Invoke();
        }
        else {
            OnUnpause?.Invoke();
        }
    }
}
