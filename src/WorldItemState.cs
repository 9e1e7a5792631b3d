/*
 * Configured shard and boss-token requirements for a world item, and the saved counts collected
 * toward them.
 */
using UnityEngine;

[System.Serializable]
public class WorldItemConfig
{
    public string identifier;
    public int requiredShards;
    public int requiredBossTokens;
}

[System.Serializable]
public class WorldItemState
{
    public string identifier;
    public int shards;
    public int bossToken;
}
