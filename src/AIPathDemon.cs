using Pathfinding;

/// <summary>
/// The demon duck's path follower. Its endReachedDistance is the demon's attack range: once the
/// end of the path (the destination setter's target: the player, or the AI in world 3) is within
/// it, targetReached turns true and the demon stops through canMove to wind up a shot.
/// </summary>
public class AIPathDemon : AIPath
{
    public bool targetReached => reachedEndOfPath;
}
