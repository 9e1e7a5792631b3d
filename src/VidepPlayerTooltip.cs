/*
 * Shows its context object and starts the video, or hides it and stops playback.
 */
using UnityEngine;
using UnityEngine.Video;

public class VidepPlayerTooltip : MonoBehaviour
{    
    public VideoPlayer vPlayer;
	public GameObject context;

    public void ShowVideoPlayer()
    {
		context.SetActive(true);
        vPlayer.Play();
    }

    public void HideVideoPlayer()
    {
		context.SetActive(false);
        vPlayer.Stop();
    }
}
