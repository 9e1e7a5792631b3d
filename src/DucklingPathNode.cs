/*
 * Marks a point ducklings can fly to and stores its column and row.
 */
using UnityEngine;

public class DucklingPathNode : MonoBehaviour
{
    public int column;
    public int row;
}
