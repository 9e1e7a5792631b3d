/*
 * Serializable pair that links an upgrade tier to its background sprite in the inspector.
 */
using UnityEngine;

[System.Serializable]
public class TierElement {
    public UpgradeTier tier;
    public Sprite sprite;
}
