/*
 * Keeps a UI slider's value in PlayerPrefs under "musicSlider": it is restored on Start, stored on
 * each change and written to disk on quit.
 */
using UnityEngine;
using UnityEngine.UI;

public class MusicSliderSaved : MonoBehaviour
{
    [SerializeField] private Slider slider;

     
    void Start()
    {
        // If nothing is saved yet, the slider keeps its inspector value.
        slider.value = PlayerPrefs.GetFloat("musicSlider", slider.value);
    }
    
    void Update()
    {
        
    }

    public void musicSliderChanged()
    {
        PlayerPrefs.SetFloat("musicSlider", slider.value);
    }

    private void OnApplicationQuit()
    {
        PlayerPrefs.Save();
    }
}
