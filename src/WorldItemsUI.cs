/*
 * Keeps the row of world items in step with the saved state. On enable it subscribes to the
 * state's world item change event and redraws at once, and on disable it unsubscribes. Each redraw
 * shows the finished or unfinished object for each item and turns on one icon per shard and per
 * boss token collected.
 */
using UnityEngine;

/// <summary>
/// Pause menu row of world items. Index = world id - 1. Each item shows finished once complete,
/// otherwise the shards and boss tokens collected so far.
/// </summary>
public class WorldItemsUI : MonoBehaviour
{
    #region Inspector
    public WorldItemsUIElement[] m_worldItems;
    #endregion

    #region Unity
    private void OnEnable()
    {
        // Redrawn right after subscribing, since changes made while this was disabled reached no
        // handler here.
        GameStateService.Instance.OnWorldItemChanged += ValidateActiveItems;
        ValidateActiveItems();
    }

    private void OnDisable()
    {
        // IsAlive never creates the service, so unsubscribing during shutdown cannot spawn a new
        // one.
        if (GameStateService.IsAlive)
        {
            GameStateService.Instance.OnWorldItemChanged -= ValidateActiveItems;
        }
    }
    #endregion

    #region Public
    public void ValidateActiveItems()
    {
        if (m_worldItems == null)
        {
            return;
        }

        for (int i = 0; i < m_worldItems.Length; i++)
        {
            WorldItemsUIElement item = m_worldItems[i];
            // For example, an empty identifier in slot 0 reads "world1", and in slot 2 "world3".
            string id = string.IsNullOrEmpty(item.m_Identifier) ? "world" + (i + 1) : item.m_Identifier;
            WorldItemState state = GameStateService.Instance.GetWorldItemStateWithID(id);
            bool complete = GameStateService.Instance.IsWorldItemCompleteForID(id);

            SetActive(item.m_ItemCompleted, complete);
            SetActive(item.m_ItemIncomplete, !complete);
            ShowCount(item.m_Shards, complete ? 0 : state.shards);
            ShowCount(item.m_BossTokens, complete ? 0 : state.bossToken);
        }
    }
    #endregion

    #region Private
    /// <summary>
    /// The first _count icons on, the rest off.
    /// </summary>
    private static void ShowCount(GameObject[] _icons, int _count)
    {
        if (_icons == null)
        {
            return;
        }

        // A count above the number of icons turns them all on, and a count of 0 or less turns none
        // on.
        for (int i = 0; i < _icons.Length; i++)
        {
            SetActive(_icons[i], i < _count);
        }
    }

    private static void SetActive(GameObject _go, bool _active)
    {
        if (_go != null)
        {
            _go.SetActive(_active);
        }
    }
    #endregion
}
