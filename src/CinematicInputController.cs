/*
 * Routes input during a cinematic to callbacks the caller supplies. InterceptInputs binds one
 * click action to the main button and one cancel action to both cancel and pause. While enabled,
 * it forwards cancel and pause presses from the PlayerInputUpdater into its UnityEvents, and it
 * selects the main button for the event system when a gamepad is in use.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class CinematicInputController : MonoBehaviour
{
    public GameObject mainButton;
    
    public UnityEvent OnCancelPressed;
    public UnityEvent OnPauseGamePressed;

    private PlayerInputUpdater inputUpdater;
    public PlayerInputUpdater InputUpdater
    {
        get
        {
            if (inputUpdater == null)
            {
                inputUpdater = FindObjectOfType<PlayerInputUpdater>();
            }
            return inputUpdater;
        }
    }

    public void InterceptInputs(System.Action _onClick, System.Action _onCancel)
    {
        var mainButtonEventTrigger = mainButton.GetComponent<Button>();
        // Clearing first makes each call replace the earlier bindings, including any listeners set
        // in the inspector.
        mainButtonEventTrigger.onClick.RemoveAllListeners();
        mainButtonEventTrigger.onClick.AddListener(() => _onClick?.Invoke());

        OnCancelPressed.RemoveAllListeners();
        OnCancelPressed.AddListener(() => _onCancel?.Invoke());

        OnPauseGamePressed.RemoveAllListeners();
        // Pause gets the same cancel callback, so both presses act alike.
        OnPauseGamePressed.AddListener(() => _onCancel?.Invoke());
    }

    private void OnEnable()
    {
        if (InputUpdater != null)
        {
            InputUpdater.onSchemeChange.AddListener(Handle_OnSchemeChanged);
            // The field is set here because the property getter above has just filled it.
            inputUpdater.OnCancelPressed += Handle_OnCancelPressed;
            inputUpdater.OnPauseGamePressed += Handle_OnPauseGamePressed;
        }

        if (mainButton != null)
        {
            // Selecting the button on enable lets a submit press trigger it without a pointer.
            EventSystem.current.SetSelectedGameObject(mainButton);
        }
    }

    private void OnDisable()
    {
        if (InputUpdater != null)
        {
            InputUpdater.onSchemeChange.RemoveListener(Handle_OnSchemeChanged);
            inputUpdater.OnCancelPressed -= Handle_OnCancelPressed;
            inputUpdater.OnPauseGamePressed -= Handle_OnPauseGamePressed;
        }
    }

    void Handle_OnSchemeChanged(string _currentScheme)
    {
        // Only the exact scheme name "Gamepad" selects the button again; other schemes leave the
        // selection as it is.
        if (_currentScheme.Equals("Gamepad"))
        {
            EventSystem.current.SetSelectedGameObject(mainButton);
        }
    }

    void Handle_OnCancelPressed()
    {
        OnCancelPressed?.Invoke();
    }

    void Handle_OnPauseGamePressed()
    {
        OnPauseGamePressed?.Invoke();
    }
}
