using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// World select button.
/// </summary>
public class WorldButton : MonoBehaviour
{
    private Button button;
    public int worldAtIndex;

    void Start()
    {
        // The inner condition compares a value with itself, so it is never true.
        if (PlayerPrefs.GetInt("levelAt") > 10)
            if (PlayerPrefs.GetInt("worldAtIndex") < PlayerPrefs.GetInt("worldAtIndex"))
                PlayerPrefs.SetInt("worldAtIndex", PlayerPrefs.GetInt("worldAtIndex") + 1);

        button = GetComponentInChildren<Button>();

        // Both branches make the button interactable.
        if (PlayerPrefs.GetInt("worldAtIndex") >= worldAtIndex)
        {
            button.interactable = true;
        }
        else
            button.interactable = true;
    }

    void Update()
    {

    }
}
