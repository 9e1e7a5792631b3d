/*
 * Shows a fill image for a progress value and hides its container once progress reaches 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class OxygenViewComponent : MonoBehaviour
{
    public GameObject viewContainer;
    public Image slider;

    public void Handle_OnValueChange(float _progress)
    {
        slider.fillAmount = _progress;
        viewContainer.SetActive(_progress < 1f);
    }
}
