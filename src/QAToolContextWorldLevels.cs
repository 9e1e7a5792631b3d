/*
 * Drives one world's level-select page of the QA popup. Each level button reports clicks and
 * pointer hovers back here. A click loads the matching scene for this page's world number. A hover
 * shows a saved screen capture of that level in the preview image.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QAToolContextWorldLevels : MonoBehaviour
{
    [SerializeField]
    public List<QAToolLevelButton> buttons;
    [SerializeField]
    public GameObject prefab;
    [SerializeField]
    public Transform layout;
    public Image preview;
    public Sprite defaultSprite; 

    [Header("Preview Image Naming Convention")]

    [SerializeField]
    public int world;

    private QAToolPopup popup;

    void Start()
    {
        popup = FindObjectOfType<QAToolPopup>();
        
        for (int i = 0; i < buttons.Count; i++)
        {
            buttons[i].Setup(OnLevelClick, OnSelected);
        }        
    }

    private void OnLevelClick(string _suffix )
    {      
        // For example, world 2 and suffix "phase1_3" give "Level_world2_phase1_3", while the
        // suffix "BOSS" gives "Level_world2_BOSS".
        string mapName = $"Level_world{world}_{_suffix}"; 
        PauseMenu pauseMenu = FindObjectOfType<PauseMenu>();
        // The pause menu is resumed before the scene changes, and the world identifier is set
        // before loading.
        pauseMenu.Resume();
        JourneyProgressionService.Instance.WorldIdentifier = world;
        UnityEngine.SceneManagement.SceneManager.LoadScene(mapName);
    }

    private void OnSelected(string _assetName)
    {       
        string name = _assetName + ".png";
        // Falls back to defaultSprite when no capture is stored under the asset name plus ".png".
        Sprite current = ScreenCaptureService.Instance.GetScreenCaptureAsSprite(name);

        if (current != null)
        {
            preview.sprite = current;
        }
        else
        {
            preview.sprite = defaultSprite;
        }
    }

    public void Handle_OnBackClick()
    {
        popup.Handle_BackClick();
    }

}
