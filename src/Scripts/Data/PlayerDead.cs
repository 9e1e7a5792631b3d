namespace Scripts.Data
{
    /// <summary>
    /// Values of the FMOD global parameter "PlayerDeadOrNot".
    /// </summary>
    public enum PlayerDead
    {
        PlayerAlive = 0,
        PlayerDead = 1
    }
}
