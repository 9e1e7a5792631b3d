/*
 * Persists across scenes and relays PlayerInput action callbacks to C# events that other scripts
 * subscribe to. It caches the aim and duck-move stick values for polling. It also tracks whether
 * the active control scheme is "Gamepad", which drives cursor visibility, the OnSchemeChanged
 * event and the gamepad disconnection alert.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class InputDeviceManager : SingletonAsComponent<InputDeviceManager>{

    public enum eActionsMap{
        UI,
        Gameplay
    }

    [SerializeField]
    public static bool isGamepad;
    /// <summary>
    /// Receives true when the new scheme is "Gamepad".
    /// </summary>
    public System.Action<bool> OnSchemeChanged;

    public System.Action<InputAction.CallbackContext> OnFire;
    public System.Action<InputAction.CallbackContext> OnJump;
    public System.Action<InputAction.CallbackContext> OnSlowDownTime;
    public System.Action<InputAction.CallbackContext> OnPauseTheGame;
    public System.Action<InputAction.CallbackContext> OnDash;
    public System.Action<InputAction.CallbackContext> OnCrouch;
    public System.Action<InputAction.CallbackContext> OnAim;
    public System.Action<InputAction.CallbackContext> OnSwitchWeapon;

    [SerializeField] private GameObject gamepadDisconnectionAlert;

    private Vector2 aimValue;
    private Vector2 leftStickForDuck;

    public static InputDeviceManager Instance {
        get { return _Instance; }
    }

    /// <summary>
    /// Reads the static flag, so every caller sees the same value however it reaches it.
    /// </summary>
    public bool gamepad {
        get { return isGamepad; }
    }
    
    public Vector2 AimOutputValue {
        get { return aimValue; }
    }

    public Vector2 MoveDuckOutputValue {
        get { return leftStickForDuck; }
    }

    private void Awake() {
        // Keeps the manager, and the event subscriptions on it, alive across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    public void OnFireAction(InputAction.CallbackContext context) {
        OnFire?.Invoke(context);
    }

    public void OnJumpAction(InputAction.CallbackContext context) {
        OnJump?.Invoke(context);
    }

    public void OnSlowDownTimeAction(InputAction.CallbackContext context) {
        OnSlowDownTime?.Invoke(context);
    }

    public void OnPauseTheGameAction(InputAction.CallbackContext context) {
        OnPauseTheGame?.Invoke(context);
    }
    
    public void OnDashAction(InputAction.CallbackContext context) {
        OnDash?.Invoke(context);
    }
    
    public void OnCrouchAction(InputAction.CallbackContext context) {
        OnCrouch?.Invoke(context);
    }
    
    public void OnAimAction(InputAction.CallbackContext context) {
        // The value is stored before the event is raised, so subscribers that read AimOutputValue
        // get the new vector.
        aimValue = context.ReadValue<Vector2>();
        OnAim?.Invoke(context);
    }

    public void OnDuckMoveAction(InputAction.CallbackContext context) {
        // No event is raised for duck movement; consumers poll MoveDuckOutputValue instead.
        leftStickForDuck = context.ReadValue<Vector2>();
    }

    public void OnSwitchWeaponAction(InputAction.CallbackContext context) {
        OnSwitchWeapon?.Invoke(context);
    }

    public void OnDeviceLostEvent(PlayerInput input){
        gamepadDisconnectionAlert.SetActive(true);
	}

    public void OnDeviceRegainedEvent(PlayerInput input){
        gamepadDisconnectionAlert.SetActive(false);
	}

    public void OnControlsChangedEvent(PlayerInput input){
        // Hides the alert when the player switches to any non-gamepad scheme, for example after a
        // gamepad disconnects. The comparison is an exact string match.
        if(!input.currentControlScheme.Equals("Gamepad")){
            gamepadDisconnectionAlert.SetActive(false);
        }
    }

    public void OnDeviceChange(string _schema){
        // The cursor is shown only for non-gamepad schemes.
        isGamepad = _schema.Equals("Gamepad");
        Cursor.visible = !isGamepad;

        OnSchemeChanged?.Invoke(isGamepad);
	}
}
