/*
 * Sends any object that reaches the level's edges back to one fixed spawn point. Start caches the
 * first four children as the up, down, left and right bounds, so the order of the children in the
 * hierarchy matters. Each teleport method takes the collider position and the object that crossed
 * the edge.
 */
using UnityEngine;

public class ParadoxBounds : MonoBehaviour
{
    GameObject boundsUp;
    GameObject boundsDown;
    GameObject boundsLeft;
    GameObject boundsRight;

    public Transform initialPosition;

    // Start is called before the first frame update
    void Start()
    {
        // GetChild throws if this object has fewer than four children.
        boundsUp = this.gameObject.transform.GetChild(0).gameObject;
        boundsDown= this.gameObject.transform.GetChild(1).gameObject;
        boundsLeft = this.gameObject.transform.GetChild(2).gameObject;
        boundsRight= this.gameObject.transform.GetChild(3).gameObject;
    }

    /// <summary>
    /// Like the other three methods, this places the object at initialPosition whatever
    /// colliderPosition or edge is given.
    /// </summary>
    public void TeleportToUp(float colliderPosition, GameObject teleportingObject)
    {
        teleportingObject.transform.position = initialPosition.position;
    }

    public void TeleportToDown(float colliderPosition, GameObject teleportingObject)
    {
        teleportingObject.transform.position = initialPosition.position;
    }

    public void TeleportToLeft(float colliderPosition, GameObject teleportingObject)
    {
        teleportingObject.transform.position = initialPosition.position;
    }

    public void TeleportToRight(float colliderPosition, GameObject teleportingObject)
    {
        teleportingObject.transform.position = initialPosition.position;
    }
}
