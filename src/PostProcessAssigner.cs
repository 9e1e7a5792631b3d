/*
 * Assigns a post-processing VolumeProfile to the target Volume once, at Start. Every ProfileType
 * value except auto maps straight to its serialized profile field. The auto value picks a profile
 * from the active scene's name.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

public class PostProcessAssigner : MonoBehaviour
{
    #region Public Members
    /// <summary>
    /// Only auto depends on the scene; every other value ignores it.
    /// </summary>
    public enum ProfileType
    {
        auto,
        main,
        hub,
        w1,
        w2,
        w3,
        slides,
        survival
    }

    public Volume target;

    public ProfileType profileType;

    public VolumeProfile profileMain;
    public VolumeProfile profileHUB;
    public VolumeProfile profileW1;
    public VolumeProfile profileW2;
    public VolumeProfile profileW3;
    public VolumeProfile profileSlides;
    public VolumeProfile profileSurvival;
    public VolumeProfile profileDefault;
    #endregion

    #region Private Methods
    /// <summary>
    /// The chosen profile's name is read right after assignment, so leaving that profile field
    /// unset makes Start throw. The default branch catches an integer cast to ProfileType outside
    /// the declared values.
    /// </summary>
    private void Start()
    {
        switch (profileType)
        {
            case ProfileType.auto:
                target.profile = GetAutomaticProfile();
                Log("auto: " + target.profile.name);
                break;
            case ProfileType.main:
                target.profile = profileMain;
                Log("main: " + target.profile.name);
                break;
            case ProfileType.hub:
                target.profile = profileHUB;
                Log("hub: " + target.profile.name);
                break;
            case ProfileType.w1:
                target.profile = profileW1;
                Log("w1: " + target.profile.name);
                break;
            case ProfileType.w2:
                target.profile = profileW2;
                Log("w2: " + target.profile.name);
                break;
            case ProfileType.w3:
                target.profile = profileW3;
                Log("w3: " + target.profile.name);
                break;
            case ProfileType.slides:
                target.profile = profileSlides;
                Log("slides: " + target.profile.name);
                break;
            case ProfileType.survival:
                target.profile = profileSurvival;
                Log("survival: " + target.profile.name);
                break;
            default:
                target.profile = profileDefault;
                Log("DEFAULT: " + target.profile.name);
                break;
        }
    }

    /// <summary>
    /// Exact scene names are tested first and substrings only afterwards, so the first match wins.
    /// The tutorial, for instance, gets profileW1 even though it is not a world1 scene.
    /// </summary>
    private VolumeProfile GetAutomaticProfile()
    {
        string activeSceneName = SceneManager.GetActiveScene().name;

        // The static string.Equals compares ordinally and is case-sensitive.
        if (string.Equals(activeSceneName, SceneConstants.SPECIAL_MENU) == true)
        {
            return profileMain;
        }
        else if (string.Equals(activeSceneName, SceneConstants.SPECIAL_TUTORIAL) == true)
        {
            return profileW1;
        }
        else if (string.Equals(activeSceneName, SceneConstants.SPECIAL_HUB) == true)
        {
            return profileHUB;
        }
        else if (string.Equals(activeSceneName, SceneConstants.SPECIAL_SURVIVAL) == true)
        {
            return profileSurvival;
        }
        else if (string.Equals(activeSceneName, SceneConstants.SLIDES_OPENING) == true || 
            string.Equals(activeSceneName, SceneConstants.SLIDES_ENDING) == true ||
            string.Equals(activeSceneName, SceneConstants.SLIDES_ENDINGSECRET) == true)
        {
            return profileSlides;
        }
        else if (activeSceneName.Contains("world1") == true)
        {
            return profileW1;
        }
        else if (activeSceneName.Contains("world2") == true)
        {
            return profileW2;
        }
        else if (activeSceneName.Contains("world3") == true)
        {
            return profileW3;
        }
        else
        {
            // This covers every scene that matches none of the names above.
            return profileDefault;
        }
    }

    private void Log(string _content)
    {
    }
    #endregion
}
