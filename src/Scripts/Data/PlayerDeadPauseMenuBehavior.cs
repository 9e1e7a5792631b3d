namespace Scripts.Data
{
    /// <summary>
    /// Values of the FMOD global parameter "PlayerDeadPauseMenuBehavior".
    /// </summary>
    public enum PlayerDeadPauseMenuBehavior
    {
        PauseMenuEnabled = 0,
        PauseMenuDisabled = 1
    }
}
