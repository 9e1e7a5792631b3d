/*
 * Plays the share-button click sound, then opens urlString through Application.OpenURL.
 */
using UnityEngine;

public class openLinkScript : MonoBehaviour
{
    public string urlString;
    
    public void OpenUrl()
    {
        UIAudioManager.Instance.PlayUIBtnSFX(ButtonChoiceForSFXOption._Canvas_MenuBtn_ShareClick);
        Application.OpenURL(urlString);
    }
}
