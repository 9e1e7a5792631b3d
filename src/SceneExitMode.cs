/// <summary>
/// Where a run ends on perma-death: the stats screen, the survival end or back from the lab.
/// </summary>
public enum SceneExitMode
{
    stats,
    survival,
    lab
}
