using System;

/// <summary>
/// What an endless spawner instantiates (a portal): it reports each entity it spawns with
/// _owner.TrackEntity and calls _onSpawnCompleted once it is done, which restarts the owner's
/// cooldown.
/// </summary>
public interface IEntitySpawner
{
    void Initialize(endlessSpawner _owner, Action _onSpawnCompleted);
}
