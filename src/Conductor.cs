/*
 * Plays the intro video together with its FMOD splash audio, lets the cancel input skip it, and
 * then moves on to the next scene. Awake creates the audio instance, OnEnable finds the video
 * player and input updater and subscribes to cancel, and Start calls DisplayIntro to play both and
 * listen for the video's end. Whichever comes first, the video ending or a skip, runs EndReached.
 * It closes the skip window and unsubscribes from the video's end event so it runs only once. It
 * then asks the game-state service to initialize and loads the next scene in that callback.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using FMODUnity;
using FMOD.Studio;

public class Conductor : MonoBehaviour
{
    public string nextSceneName = "Menu";

    private VideoPlayer introVP;
    private PlayerInputUpdater playerInputUpdater;
    /// <summary>
    /// True only between DisplayIntro and EndReached, so cancel presses before the video plays or
    /// after it finishes do nothing.
    /// </summary>
    private bool canCancelVideo;

    [SerializeField] private EventReference splashScreenAudio;
    private EventInstance splashScreenAudioInstance;

    private void Awake()
    {
        splashScreenAudioInstance = RuntimeManager.CreateInstance(splashScreenAudio);
    }
    private void OnDestroy()
    {
        splashScreenAudioInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        splashScreenAudioInstance.release();
    }
    void Start()
    {
        Cursor.lockState = CursorLockMode.Confined;
        DisplayIntro();
    }

    private void OnEnable()
    {
        // OnEnable runs before Start, so introVP is already set when Start calls DisplayIntro.
        introVP = FindObjectOfType<VideoPlayer>();
        playerInputUpdater = FindObjectOfType<PlayerInputUpdater>();
        playerInputUpdater.OnCancelPressed += Handle_OnCancelPressed;
    }

    private void Handle_OnCancelPressed()
    {
        if (canCancelVideo)
        {
            EndReached(introVP);
            splashScreenAudioInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            // OnDisable removes the handler again; removing a delegate that is no longer
            // subscribed has no effect.
            playerInputUpdater.OnCancelPressed -= Handle_OnCancelPressed;
        }
    }
    private void OnDisable()
    {
        playerInputUpdater.OnCancelPressed -= Handle_OnCancelPressed;
    }

    private IEnumerator WaitForSteamInitialization()
    {
        do
        {
            yield return 0;
        }
        while (!SteamManager.Initialized);

        DisplayIntro();
    }

    private void DisplayIntro()
    {
        introVP.Play();
        canCancelVideo = true;
        splashScreenAudioInstance.start();

        introVP.loopPointReached += EndReached;
    }

    /// <summary>
    /// Reached either by the video ending or by a skip, whichever comes first; the scene is only
    /// loaded once game state initialization calls back.
    /// </summary>
    void EndReached(VideoPlayer vp)
    {
        canCancelVideo = false;
        // Unsubscribing here stops the video's natural end from running this a second time after a
        // skip.
        vp.loopPointReached -= EndReached;
        splashScreenAudioInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

        GameStateService.Instance.Initialize(() =>
        {
            SceneManager.LoadScene(nextSceneName);
        });

        MusicManagerNEW.Instance.SetGlobalFMODMusicParameters("mainMenu");
    }
}
