/// <summary>
/// Scene types understood by MusicManagerNEW.SetGlobalFMODMusicParameters; each value is one of
/// its cases.
/// </summary>
public static class FMODMusicParams
{
    /// <summary>
    /// Fourteen scene-type names, each string spelled exactly as its constant, so a value can be
    /// found by searching for its identifier; a changed string must still match the case it stands
    /// for.
    /// </summary>
    public const string mainMenu = "mainMenu";
    public const string hubWorld = "hubWorld";
    public const string labWorld = "labWorld";
    public const string normalSlides = "normalSlides";
    public const string normalLevel = "normalLevel";
    public const string normalBoss = "normalBoss";
    public const string discoSlides = "discoSlides";
    public const string discoLevel = "discoLevel";
    public const string discoBoss = "discoBoss";
    /// <summary>
    /// Duckwash has level and boss entries but no slides entry, unlike the normal and disco worlds.
    /// </summary>
    public const string duckwashLevel = "duckwashLevel";
    public const string duckwashBoss = "duckwashBoss";
    public const string endingSlide = "endingSlide";
    public const string credits = "credits";
    public const string survivalMode = "survivalMode";
}
