/*
 * Serializable named integer counter that GameStateService reads and updates.
 */
using UnityEngine;

[System.Serializable]
public class StatState
{
    public string id;
    public int value;
}
