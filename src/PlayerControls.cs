using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Code form of the player's input actions: the Gameplay map (the actions InputDeviceManager
/// relays) and the UI map. Enable and Disable switch all of them.
/// </summary>
public class PlayerControls
{
    private static readonly string[] GAMEPLAY_ACTIONS = { "Fire", "Jump", "SlowDownTime", "PauseTheGame", "Dash", "Crouch", "Aim", "DuckMove", "SwitchWeapon" };
    private static readonly string[] UI_ACTIONS = { "Navigate", "Submit", "Cancel" };

    #region Fields
    private readonly InputActionAsset m_asset;
    #endregion

    #region Properties
    public InputActionAsset asset => m_asset;
    #endregion

    public PlayerControls()
    {
        m_asset = ScriptableObject.CreateInstance<InputActionAsset>();
        m_asset.name = nameof(PlayerControls);
        AddMap("Gameplay", GAMEPLAY_ACTIONS);
        AddMap("UI", UI_ACTIONS);
    }

    #region Public
    public void Enable()
    {
        m_asset.Enable();
    }

    public void Disable()
    {
        m_asset.Disable();
    }
    #endregion

    #region Private
    private void AddMap(string _mapName, string[] _actionNames)
    {
        InputActionMap map = m_asset.AddActionMap(_mapName);
        foreach (string actionName in _actionNames)
        {
            map.AddAction(actionName);
        }
    }
    #endregion
}
