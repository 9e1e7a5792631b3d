using UnityEngine;

/// <summary>
/// One world item in the pause menu's item row: the finished item, or its collected pieces.
/// </summary>
[System.Serializable]
public class WorldItemsUIElement
{
    // World item id ("world1".."world3"); empty means "world" + (position in the row + 1).
    public string m_Identifier;
    public GameObject m_ItemCompleted;
    public GameObject m_ItemIncomplete;
    // One icon per shard, shown as the shards are collected.
    public GameObject[] m_Shards;
    // One icon per boss token.
    public GameObject[] m_BossTokens;
}
