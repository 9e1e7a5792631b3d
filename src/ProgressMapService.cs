/*
 * Persists across scene loads to carry a load command, a target scene name and an index into the
 * progress map scene, which is loaded first. The map later loads the stored scene either directly
 * or asynchronously. The asynchronous path holds the new scene inactive until AllowSceneStart is
 * called.
 */
using Scripts.Data;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ProgressMapService : SingletonAsComponent<ProgressMapService>
{
    public static ProgressMapService Instance => _Instance;

    public enum LoadCommandType
    {
        FirstLevel,
        Level,
        Boss,
        Ending
    }

    private LoadCommandType m_LoadCommand; // Type of the load command
    public string m_SceneName;
    public string m_SceneName_ProgressMap = "ProgressMap";
    private int m_AuxIndex; // Index of the level or world

    private bool externalLoadPermission = false;

    public LoadCommandType CommandType => m_LoadCommand;
    public int AuxIndex => m_AuxIndex;

    private void Awake()
    {
        // Keeping the object alive is what lets the stored command survive the switch to the
        // progress map scene.
        DontDestroyOnLoad(this);
    }

    public void LoadSceneByCommand(LoadCommandType _type, string _sceneName, int _index = -1)
    {
        m_LoadCommand = _type;
        m_SceneName = _sceneName;
        m_AuxIndex = _index;
        SceneManager.LoadScene(m_SceneName_ProgressMap);
    }

    [EditorUtils.Button]
    public void LoadLastCommand()
    {
        SceneManager.LoadScene(m_SceneName);
    }
    [EditorUtils.Button]
    public void LoadLastCommandAsync()
    {
        // Cleared before loading, so permission from an earlier load cannot activate this one
        // early.
        externalLoadPermission = false;
        StartCoroutine(LoadSceneAsycPipeline());
    }
    public bool AllowSceneStart()
    {
        // Assigns the flag and returns the assigned value, so the result is always true.
        return externalLoadPermission = true;
    }
    private IEnumerator LoadSceneAsycPipeline()
    {
        yield return null;

        AsyncOperation asyncOperation = SceneManager.LoadSceneAsync(m_SceneName);
        asyncOperation.allowSceneActivation = false;

        while (!asyncOperation.isDone)
        {
            // Unity stops async loading at 0.9 progress while activation is off. The scene
            // activates once that point is reached and permission has been given, whichever comes
            // first.
            if (asyncOperation.progress >= 0.9f && externalLoadPermission)
            {
                asyncOperation.allowSceneActivation = true;
            }

            yield return null;
        }
    }
}
