/*
 * Makes a world-select button interactable once the saved world index reaches this button's world
 * index. When the saved level is past 10, it first advances that saved index by one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class WorldButton : MonoBehaviour
{
    private Button button;
    public int worldAtIndex;

    void Start()
    {
        if (PlayerPrefs.GetInt("levelAt") > 10)
            if (PlayerPrefs.GetInt("worldAtIndex") < worldAtIndex)
                PlayerPrefs.SetInt("worldAtIndex", PlayerPrefs.GetInt("worldAtIndex") + 1);

        button = GetComponentInChildren<Button>();

        if (PlayerPrefs.GetInt("worldAtIndex") >= worldAtIndex)
        {
            button.interactable = true;
        }
        else
            button.interactable = false;
    }

    void Update()
    {

    }
}
