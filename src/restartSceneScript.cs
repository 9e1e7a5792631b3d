using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Leaves the level after a death: a lost life reloads the same scene; the last life ends the run
/// through the stats popup, the survival end popup or straight back to the hub from the lab.
/// Player.DeathProcess has already waited for the death effect when these are called.
/// </summary>
public class restartSceneScript : MonoBehaviour
{
    #region Variables
    public float transitionTime = 0.2f;

    private bool m_leaving;
    #endregion

    #region Public Methods
    public void SceneRestarter()
    {
        if (m_leaving)
        {
            return;
        }
        m_leaving = true;
        StartCoroutine(LoadAfterTransition(SceneManager.GetActiveScene().name, null));
    }

    /// <summary>
    /// stats: the end-of-run popup is shown and Continue goes to the hub (the hub directly when the
    /// scene has none). survival: the survival popup is shown; its Retry and Quit load the scene.
    /// lab: back to the hub.
    /// </summary>
    public void PermaDeathMethod(SceneExitMode _mode)
    {
        if (m_leaving)
        {
            return;
        }

        switch (_mode)
        {
            case SceneExitMode.stats:
                StatsPopup statsPopup = FindObjectOfType<StatsPopup>(true);
                if (statsPopup != null)
                {
                    statsPopup.OnContinueClicked = GoToHub;
                    statsPopup.gameObject.SetActive(true);
                    return;
                }
                break;

            case SceneExitMode.survival:
                SurvivalEndPopup survivalPopup = FindObjectOfType<SurvivalEndPopup>(true);
                if (survivalPopup != null)
                {
                    survivalPopup.OnContinueClicked = GoToHub;
                    survivalPopup.gameObject.SetActive(true);
                    return;
                }
                break;
        }

        GoToHub();
    }
    #endregion

    #region Private Methods
    private void GoToHub()
    {
        if (m_leaving)
        {
            return;
        }
        m_leaving = true;
        StartCoroutine(LoadAfterTransition(SceneConstants.SPECIAL_HUB, "hubWorld"));
    }

    /// <summary>
    /// Plays the "LevelLoader" transition when the scene has one, then loads with normal time.
    /// </summary>
    private IEnumerator LoadAfterTransition(string _sceneName, string _musicParams)
    {
        GameObject levelLoader = GameObject.Find("LevelLoader");
        Animator transition = levelLoader != null ? levelLoader.GetComponentInChildren<Animator>() : null;
        if (transition != null)
        {
            transition.SetTrigger("Start");
            yield return new WaitForSecondsRealtime(transitionTime);
        }

        Time.timeScale = 1f;
        SceneManager.LoadScene(_sceneName);
        if (_musicParams != null)
        {
            MusicManagerNEW.Instance.SetGlobalFMODMusicParameters(_musicParams);
        }
    }
    #endregion
}
