/*
 * Holds inspector-editable skin data for a DucklingYoshiEgg: a skin index and an array of Skins,
 * each an array of sprites.
 */
using System.Net.NetworkInformation;
using UnityEngine;

public class DucklingSkins : MonoBehaviour {
    public DucklingYoshiEgg duckling;
    public int skinNr;
    public Skins[] skins;
    
    private SpriteRenderer spriteRenderer;
    
    public bool useDucklingBase;

    [System.Serializable]
    public struct Skins {
        public Sprite[] sprites;
    }
}
