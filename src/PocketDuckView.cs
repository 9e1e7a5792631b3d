/*
 * Shows or hides the pocket duck filter, progress bar and rainbow color components, and fills a UI
 * image from a progress value. On deactivation, both sprite renderers are set back to white after
 * the rainbow components are disabled.
 */
using CodeMonkey.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class PocketDuckView : MonoBehaviour
{
    public GameObject pocketDuckFilter;
    public GameObject progressBar;
    public RainbowColorChanger[] rainbowComps;
    public SpriteRenderer defaultRenderer;
    public SpriteRenderer duckRenderer;
    public Image slider;

    public void Handle_OnPocketDuckActivation() {
        pocketDuckFilter.SetActive(true);
        progressBar.SetActive(true);
        foreach (var comp in rainbowComps) {
            comp.enabled = true;
        }
    }
    
    public void Handle_OnPocketDuckDeactivation() {
        pocketDuckFilter.SetActive(false);
        progressBar.SetActive(false);
        foreach (var comp in rainbowComps) {
            comp.enabled = false;
        }
        defaultRenderer.color = Color.white;
        duckRenderer.color = Color.white;
    }

    /// <summary>
    /// Image.fillAmount is clamped to 0–1, so progress is expected as a fraction.
    /// </summary>
    public void Handle_OnValueChange(float _progress) {
        slider.fillAmount = _progress;
    }
}
