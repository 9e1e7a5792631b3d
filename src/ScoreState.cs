/*
 * Serializable best score for one level id, kept separately for impossible mode.
 */
using UnityEngine;

[System.Serializable]
public class ScoreState
{
    public string id;
    public float score;
    public bool impossibleMode;
}
