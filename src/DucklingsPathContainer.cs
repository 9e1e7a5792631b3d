/*
 * Picks a uniformly random node's transform; integer Random.Range excludes its maximum, so every
 * index is valid.
 */
using System.Collections.Generic;
using UnityEngine;

public class DucklingsPathContainer : MonoBehaviour
{
    public List<DucklingPathNode> nodes;

    public Transform GetRandomNode()
    {
        int randomIndex = Random.Range(0, nodes.Count);
        return nodes[randomIndex].transform;
    }
}
