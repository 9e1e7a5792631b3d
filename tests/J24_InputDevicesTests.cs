/*
 * Checks how the input layer reacts to control-scheme switches, gameplay actions and device loss
 * once the game has booted to the menu. Each test drives the scene's PlayerInput directly: it
 * switches schemes, triggers actions by name or raises device events. It then asserts on
 * InputDeviceManager.Instance, the cursor, the EventSystem selection or the disconnection alert
 * object. The Input property looks up the PlayerInput again on every access, so it always refers
 * to the one present at that moment.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using Xunit;

public class J24_InputDevicesTests : GameTest
{
    /// <summary>
    /// A fresh lookup on each access, with no cached field, so every helper call sees the
    /// PlayerInput that exists when it runs.
    /// </summary>
    private static PlayerInput Input => Object.FindObjectOfType<PlayerInput>();

    /// <summary>
    /// Fires the named action in its Performed phase, with an optional value such as a Vector2 for
    /// stick-like actions.
    /// </summary>
    private static void Perform(string _action, object _value = null)
    {
        Input.actions.FindAction(_action).Trigger(InputActionPhase.Performed, _value);
    }

    [Fact]
    public void AGamepadTakesTheMenuFocusAndHidesTheCursor()
    {
        BootToMenu();
        Cursor.visible = true;

        Input.SwitchCurrentControlScheme(PlayerInputUpdater.GAMEPAD_SCHEME);
        // One frame runs before the asserts, so the gamepad scheme's per-frame effects can take
        // hold: the PlayButton gets focus and the cursor is hidden.
        PlayerLoopHost.RunFrame();
        Assert.True(InputDeviceManager.Instance.gamepad);
        Assert.False(Cursor.visible);
        Assert.Equal("PlayButton", EventSystem.current.currentSelectedGameObject.name);

        // No frame runs after switching back, so the keyboard-mouse side must clear the gamepad
        // flag, show the cursor and drop the selection during the switch itself.
        Input.SwitchCurrentControlScheme(PlayerInputUpdater.KEYBOARD_MOUSE_SCHEME);
        Assert.False(InputDeviceManager.Instance.gamepad);
        Assert.True(Cursor.visible);
        Assert.Null(EventSystem.current.currentSelectedGameObject);
    }

    [Fact]
    public void EachGameplayActionReachesItsEventAndTheSticksAreKept()
    {
        BootToMenu();
        InputDeviceManager devices = InputDeviceManager.Instance;
        List<string> heard = new List<string>();
        devices.OnFire += _c => heard.Add("Fire");
        devices.OnJump += _c => heard.Add("Jump");
        devices.OnSlowDownTime += _c => heard.Add("SlowDownTime");
        devices.OnPauseTheGame += _c => heard.Add("PauseTheGame");
        devices.OnDash += _c => heard.Add("Dash");
        devices.OnCrouch += _c => heard.Add("Crouch");
        devices.OnAim += _c => heard.Add("Aim");
        devices.OnSwitchWeapon += _c => heard.Add("SwitchWeapon");

        // Actions fire in a fixed order with Aim last, so the expected list checks that each event
        // fires once, in call order, and only for its own action.
        foreach (string action in new[] { "Fire", "Jump", "SlowDownTime", "PauseTheGame", "Dash", "Crouch", "SwitchWeapon" })
        {
            Perform(action);
        }
        Perform("Aim", new Vector2(0.5f, -1f));
        // DuckMove has no event subscribed in this test; it is checked only through
        // MoveDuckOutputValue.
        Perform("DuckMove", new Vector2(-1f, 0f));

        Assert.Equal(new[] { "Fire", "Jump", "SlowDownTime", "PauseTheGame", "Dash", "Crouch", "SwitchWeapon", "Aim" }, heard);
        Assert.Equal(new Vector2(0.5f, -1f), devices.AimOutputValue);
        Assert.Equal(new Vector2(-1f, 0f), devices.MoveDuckOutputValue);
        // Cancelling DuckMove must reset the stored move value to zero, so a released stick does
        // not keep its last direction.
        Input.actions.FindAction("DuckMove").Trigger(InputActionPhase.Canceled);
        Assert.Equal(Vector2.zero, devices.MoveDuckOutputValue);
    }

    [Fact]
    public void ALostPadShowsTheAlertUntilItIsBackOrTheKeyboardIsUsed()
    {
        BootToMenu();
        GameObject alert = GameObject.Find("PlayerInput").transform.Find("GamepadDisconnectionAlert").gameObject;
        Input.SwitchCurrentControlScheme(PlayerInputUpdater.GAMEPAD_SCHEME);

        // Loss is raised with the gamepad scheme active. The first alert is cleared by regaining
        // the device, and the second by switching to keyboard-mouse with no regain.
        Input.RaiseDeviceLost();
        Assert.True(alert.activeSelf);
        Input.RaiseDeviceRegained();
        Assert.False(alert.activeSelf);

        Input.RaiseDeviceLost();
        Input.SwitchCurrentControlScheme(PlayerInputUpdater.KEYBOARD_MOUSE_SCHEME);
        Assert.False(alert.activeSelf);
    }

    [Fact]
    public void TheUpdaterRaisesCancelAndPauseOnlyWhenPerformed()
    {
        BootToMenu();
        PlayerInputUpdater updater = Object.FindObjectOfType<PlayerInputUpdater>();
        List<string> heard = new List<string>();
        updater.OnCancelPressed += () => heard.Add("Cancel");
        updater.OnPauseGamePressed += () => heard.Add("Pause");

        // Started and Canceled phases come before each Performed trigger. The expected list of
        // exactly one Cancel and one Pause shows that only Performed raises the updater's events.
        Input.actions.FindAction(PlayerInputUpdater.CANCEL_ACTION).Trigger(InputActionPhase.Started);
        Perform(PlayerInputUpdater.CANCEL_ACTION);
        Input.actions.FindAction(PlayerInputUpdater.PAUSE_ACTION).Trigger(InputActionPhase.Canceled);
        Perform(PlayerInputUpdater.PAUSE_ACTION);

        Assert.Equal(new[] { "Cancel", "Pause" }, heard);
    }
}
