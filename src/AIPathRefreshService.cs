/// <summary>
/// Batches pathfinding refreshes: any number of walkability changes in a frame cause a single
/// rescan of the A* graph, at the end of that frame.
/// </summary>
public class AIPathRefreshService : SingletonAsComponent<AIPathRefreshService>
{
    public static AIPathRefreshService Instance => _Instance;

    #region Fields
    private bool m_isDirty;
    #endregion

    #region Unity
    private void LateUpdate()
    {
        if (!m_isDirty)
        {
            return;
        }

        m_isDirty = false;
        if (AstarPath.active != null)
        {
            AstarPath.active.Scan();
        }
    }
    #endregion

    #region Public
    /// <summary>
    /// The walkable area changed (a tile broke, a gate moved): rescan before the next frame.
    /// </summary>
    public void SetFlagDirty()
    {
        m_isDirty = true;
    }
    #endregion
}
