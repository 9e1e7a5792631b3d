/*
 * Holds scene names per world: a start scene, a boss scene and phases of level scenes. A
 * persistent singleton keeps them, and the journey service reads them by index.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class WorldContainer
{
    public int world;
    public string start;
    public string boss;
    public List<PhaseData> phases;

    /// <summary>
    /// The phase list starts empty, and start and boss stay null until they are set.
    /// </summary>
    public WorldContainer(int _world)
    {
        this.world = _world;
        this.phases = new List<PhaseData>();
    }

}

[System.Serializable]
public class PhaseData
{
    public List<string> levels;
}

public class WorldContainerService : SingletonAsComponent<WorldContainerService>
{
    public static WorldContainerService Instance
    {
        get
        {
            return _Instance;
        }
    }

    public List<WorldContainer> containers;

    private void Awake()
    {
        DontDestroyOnLoad(this);
    }
}
