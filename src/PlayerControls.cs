using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Code form of the player's input actions: the Gameplay map (the actions InputDeviceManager
/// relays) and the UI map. Enable and Disable switch all of them.
/// </summary>
public class PlayerControls
{
    public const string GAMEPLAY_MAP = "Gameplay";
    public const string UI_MAP = "UI";

    private static readonly string[] GAMEPLAY_ACTIONS = { "Fire", "Jump", "SlowDownTime", "PauseTheGame", "Dash", "Crouch", "Aim", "DuckMove", "SwitchWeapon" };
    private static readonly string[] UI_ACTIONS = { "Navigate", "Submit", "Cancel" };

    #region Fields
    private readonly InputActionAsset m_asset;
    private readonly InputActionMap m_gameplay;
    private readonly InputActionMap m_ui;
    #endregion

    #region Properties
    public InputActionAsset asset => m_asset;
    public InputActionMap Gameplay => m_gameplay;
    public InputActionMap UI => m_ui;
    #endregion

    public PlayerControls()
    {
        m_asset = ScriptableObject.CreateInstance<InputActionAsset>();
        m_asset.name = nameof(PlayerControls);
        m_gameplay = AddMap(GAMEPLAY_MAP, GAMEPLAY_ACTIONS);
        m_ui = AddMap(UI_MAP, UI_ACTIONS);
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
    private InputActionMap AddMap(string _mapName, string[] _actionNames)
    {
        InputActionMap map = m_asset.AddActionMap(_mapName);
        foreach (string actionName in _actionNames)
        {
            map.AddAction(actionName);
        }
        return map;
    }
    #endregion
}
