/*
 * Persists a slider value in PlayerPrefs under "sfxSlider": loads on Start, falling back to the
 * inspector value, saves on change, and flushes on quit.
 */
using UnityEngine.UI;
using UnityEngine;

public class sfxSliderSaved : MonoBehaviour
{
    [SerializeField] private Slider slider;

    void Start()
    {
        slider.value = PlayerPrefs.GetFloat("sfxSlider", slider.value);
    }

    void Update()
    {
        
    }

    public void sfxSliderChanged()
    {
        PlayerPrefs.SetFloat("sfxSlider", slider.value); 
    }
    
    void OnApplicationQuit()
    {
        PlayerPrefs.Save();
    }
}
