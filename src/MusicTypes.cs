/// <summary>
/// Values of the FMOD global parameter "MusicType" (MusicManagerNEW.MusicTypeParamID).
/// </summary>
public enum MusicTypes
{
    Runtime_Normal = 0,
    /// <summary>
    /// After a boss dies the calm hub music plays, as the portal and hydra bosses do with 6.
    /// </summary>
    DISCO_BOSS_KILL = 6
}
