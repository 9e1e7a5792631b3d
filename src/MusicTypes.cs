/// <summary>
/// Values of the FMOD global parameter "MusicType" (MusicManagerNEW.MusicTypeParamID).
/// </summary>
public enum MusicTypes
{
    Runtime_Normal = 0,
    Runtime_Menu = 1,
    Runtime_Disco = 2,
    Runtime_DiscoSlides = 3,
    Runtime_Default = 5,
    Runtime_Hub = 6,
    /// <summary>
    /// After a boss dies the calm hub music plays, as the portal and hydra bosses do with 6.
    /// </summary>
    DISCO_BOSS_KILL = Runtime_Hub,
    Runtime_Duckwash = 7,
    Runtime_DuckwashAI = 8,
    Runtime_Slides = 9
}
