using UnityEngine;

/// <summary>
/// Base of the persistent services: one instance of T, found in the loaded objects or made on first use.
/// </summary>
public abstract class SingletonAsComponent<T> : MonoBehaviour where T : SingletonAsComponent<T>
{
    #region Fields
    private static T m_instance;
    #endregion

    #region Properties
    protected static T _Instance
    {
        get
        {
            if (m_instance != null)
            {
                return m_instance;
            }
            m_instance = FindObjectOfType<T>(true);
            if (m_instance == null)
            {
                m_instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return m_instance;
        }
    }

    /// <summary>
    /// True while an instance exists; never creates one (safe in OnDestroy).
    /// </summary>
    public static bool IsAlive
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = FindObjectOfType<T>(true);
            }
            return m_instance != null;
        }
    }
    #endregion

}
