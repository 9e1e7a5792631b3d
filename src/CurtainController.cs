/*
 * Controls a screen curtain. It can switch an image on or off at once, or play crossfade animator
 * states by hashed name. The hashes are computed once in Start, so PlayIntro and PlayOutro depend
 * on Start having run.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurtainController : MonoBehaviour
{
    public Image instantImage;
    public Animator crossfade;

    /// <summary>
    /// Changing these names after Start has no effect, because only the hashes computed in Start
    /// are used.
    /// </summary>
    public string introClipName = "Crossfade_End";
    public string outroClipName = "Crossfade_Start";

    private int introHash;
    private int outroHash;

    void Start()
    {
        // Precompute animation state name hashes.
        introHash = Animator.StringToHash(introClipName);
        outroHash = Animator.StringToHash(outroClipName);
    }

    [EditorUtils.Button]
    public void ShowInstantImage()
    {
        instantImage.enabled = true;
    }


    [EditorUtils.Button]
    public void HideInstantImage()
    {
        instantImage.enabled = false;
    }

    [EditorUtils.Button]
    public void PlayIntro()
    {
        crossfade.Play(introHash);
    }

    [EditorUtils.Button]
    public void PlayOutro()
    {
        crossfade.Play(outroHash);
    }
}
