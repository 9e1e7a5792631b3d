/*
 * A level select menu. It disables buttons past the saved progress in PlayerPrefs "levelAt", and
 * each public method loads one fixed scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelSelector : MonoBehaviour
{
    public Button[] lvlButtons; 

    void Start()
    {
        // Defaults to 1 when nothing is saved, so only the first button stays usable.
        int levelAt = PlayerPrefs.GetInt("levelAt", 1);

        for (int i = 0; i < lvlButtons.Length; i++)
        {
            // With levelAt 3, buttons at indices 0 to 2 stay usable and index 3 onward are
            // disabled; this never re-enables a button.
            if(levelAt < i + 1)
                lvlButtons[i].interactable = false;
        }
    }

    public void returnToMenu()
    {
        SceneManager.LoadScene("WorldSelection");
    }

    public void Level1()
    {
        // The first level starts at the opening slides scene rather than a Level_1 scene.
        SceneManager.LoadScene(SceneConstants.SLIDES_OPENING);
    }

    public void Level2()
    {
        SceneManager.LoadScene("Level_1_02");
    }

    public void Level3()
    {
        SceneManager.LoadScene("Level_1_03");
    }

    public void Level4()
    {
        SceneManager.LoadScene("Level_1_04");
    }

    public void Level5()
    {
        SceneManager.LoadScene("Level_1_05");
    }

    public void Level6()
    {
        SceneManager.LoadScene("Level_1_06");
    }

    public void Level7()
    {
        SceneManager.LoadScene("Level_1_07");
    }

    public void Level8()
    {
        SceneManager.LoadScene("Level_1_08");
    }

    public void Level9()
    {
        SceneManager.LoadScene("Level_1_09");
    }

    public void Level10()
    {
        SceneManager.LoadScene("Level_1_10");
    }

    public void LevelX()
    {
        SceneManager.LoadScene("Level_X Survival Mode");
    }

}
