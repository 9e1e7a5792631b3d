/*
 * Sets saturation and brightness on every child sprite's material by comparing an unlocked node
 * index with firstNodeIndex. It does this at start and again each time the map reports an unlock
 * change.
 */
using UnityEngine;

public class SaturationClouds : MonoBehaviour
{
    public int firstNodeIndex;
    SpriteRenderer[] sprites;

    const string saturationID = "_saturation";
    const string brigthnessID = "_brightness";

    private void Start()
    {
        ProgressMapViewController.Instance.OnUnlockChanged += SetupSaturation;

        sprites = GetComponentsInChildren<SpriteRenderer>();

        if (ProgressMapViewController.Instance.editorMode)
        {
            SetupSaturation(0);
            return;
        }

        SetupSaturation(ProgressMapService.Instance.AuxIndex - 1);
    }
    void SetupSaturation(int _index)
    {
        // Example: firstNodeIndex 3 and index 2 give saturation 0 and brightness 0.1; an index of
        // 3 or more gives 1 and 1.
        float saturationValue = _index >= firstNodeIndex ? 1 : 0;
        float brightnessValue = _index >= firstNodeIndex ? 1 : 0.1f;

        foreach (var sprite in sprites)
        {
            sprite.material.SetFloat(saturationID, saturationValue);
            sprite.material.SetFloat(brigthnessID, brightnessValue);
        }
    }
}
