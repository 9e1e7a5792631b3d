/*
 * Switches the QA popup between its pages: main, per-world level lists, upgrades and in-game. It
 * does this by toggling each page's GameObject and recording the current page in mode. Back
 * navigation and closing depend on mode. Leaving the upgrades page, by Back or by closing, makes
 * the player reload its upgrades so that stack edits take effect.
 */
using UnityEngine;

public class QAToolPopup : MonoBehaviour
{
    /// <summary>
    /// World1..World3 equal 1..3, which lets DisplayWorld cast a world number straight into the mode.
    /// </summary>
    private enum QAContextMode { Main, World1, World2, World3, Upgrades, Ingame, MAX }

    [SerializeField]
    public GameObject contextMain;
    [SerializeField]
    public GameObject[] contextWorlds;
    [SerializeField]
    public GameObject contextUpgrades;
    [SerializeField]
    public GameObject contextIngame;

    private QAContextMode mode;

    private void OnEnable()
    {
        // The popup always opens on the in-game page.
        Handle_IngameClick();
    }

    private void OnDisable()
    {
        if (mode== QAContextMode.Upgrades)
        {            
            // The null-conditional skips the refresh when no Player is in the scene. Passing true
            // includes an inactive player in the search.
            FindObjectOfType<Player>(true)?.RefreshUpgrades();
        }
        
    }

    public void Handle_MainClick()
    {
        mode = QAContextMode.Main;
        contextMain.SetActive(true);
        contextUpgrades.SetActive(false);
        contextIngame.SetActive(false);
        ActivateWorlds(-1);
    }

    public void Handle_BackClick()
    {
        // Back closes the popup from Main and returns to Main from every other page. From Upgrades
        // it first refreshes the player's upgrades.
        switch(mode)
        {
            case QAContextMode.Main:
                gameObject.SetActive(false);
                break;
            case QAContextMode.Upgrades:                
                FindObjectOfType<Player>(true).RefreshUpgrades();
                Handle_MainClick();
                break;
            default:
                Handle_MainClick();
                break;
        }
    }

    public void Handle_UpgradesClick()
    {
        mode = QAContextMode.Upgrades;
        contextMain.SetActive(false);
        contextUpgrades.SetActive(true);
        contextIngame.SetActive(false);
        ActivateWorlds(-1);
    }

    public void Handle_IngameClick()
    {
        mode = QAContextMode.Ingame;
        contextMain.SetActive(false);
        contextUpgrades.SetActive(false);
        contextIngame.SetActive(true);
        ActivateWorlds(-1);
    }

    /// <summary>
    /// Expects a 1-based world number. For example, 2 shows contextWorlds[1] and sets mode to
    /// World2.
    /// </summary>
    public void DisplayWorld(int _world)
    {
        contextMain.SetActive(false);     
        ActivateWorlds(_world);
        contextUpgrades.SetActive(false);
        contextIngame.SetActive(false);

        // Back treats every world page as the default case, returning to Main.
        mode = (QAContextMode)_world;
    }

    private void ActivateWorlds(int _world)
    {
        for (int i = 0; i < contextWorlds.Length; i++)
        {
            // Shows only the page at index _world-1. Passing -1 targets index -2, which never
            // exists, so every world page is hidden.
            contextWorlds[i].SetActive(i == (_world - 1));
        }
    }
}
