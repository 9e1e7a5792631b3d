/*
 * Starts a new run from the hub. Start resets lives to 3, clears the journey and sets hub music.
 * When the player enters the trigger, PlayRoguelike marks a new run and runs Warp, which plays the
 * teleport effect, fades the curtain, loads the journey's first level and switches music to the
 * normal-level setting. Update also toggles the cheat flag it shares with TimeMachine.
 */
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using UnityEngine.SceneManagement;
using LoadCommandType = ProgressMapService.LoadCommandType;
using UnityEngine.UIElements;
using static ProgressMapService;

public class HubTimeMachine : MonoBehaviour
{
    public Player thePlayer;
    public bool warping = false;
    public GameObject RunCounter;
    public GameObject DemoAttemptsCounter;
    public bool locked; 
    public BoxCollider2D collider;
    public GameObject lockObject;
    CurtainController crossfadeCtrl;

    private void Start()
    {
        thePlayer = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
        // Lives are set here and again in PlayRoguelike, so a run from the hub starts with 3 lives
        // whatever the last run left.
        GameStateService.Instance.Lives = 3;

        crossfadeCtrl = GameObject.FindObjectOfType<CurtainController>();

        // The journey is cleared on hub entry, before Warp asks it for the first level.
        JourneyProgressionService.Instance.ClearJourney(true);

        MusicManagerNEW.Instance.SetGlobalFMODMusicParameters(FMODMusicParams.hubWorld);
    }

    private void Update()
    {
        //CHEATS
        // Toggles once per chord: in the frame its last key goes down.
        if (Input.GetKey("x") && Input.GetKey("l") && Input.GetKey("r") && Input.GetKey("o")
            && (Input.GetKeyDown("x") || Input.GetKeyDown("l") || Input.GetKeyDown("r") || Input.GetKeyDown("o")))
        {

            // TimeMachine.cheatsEnabled is static, so flipping it here carries into later levels,
            // where TimeMachine reads it.
            if (!TimeMachine.cheatsEnabled)
            {
                TimeMachine.cheatsEnabled = true;
            }
            else if (TimeMachine.cheatsEnabled)
            {
                TimeMachine.cheatsEnabled = false;
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // The warping check keeps repeated trigger entries during the three-second Warp from
        // starting more coroutines.
        if (other.tag == "Player" && !warping)
        {
            PlayRoguelike();
        }
    }

    public void PlayRoguelike()
    {
        warping = true; 
        GameStateService.Instance.Lives = 3;
        GameStateService.Instance.NewRun = true;
        StartCoroutine(Warp());
    }

    public IEnumerator Warp()
    {
        thePlayer.TeleportPlayerEffect();
        RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Other/TeleportSFX");

        // 2 s for the teleport effect, then the curtain outro (skipped when Start found no
        // CurtainController), then 1 s more before the load: about 3 s in total.
        yield return new WaitForSeconds(2f);

        if (crossfadeCtrl != null)
        {
            crossfadeCtrl.PlayOutro();
        }

        yield return new WaitForSeconds(1);

        RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Other/TeleportSFXEndlessMode");

        var firstLevelFromJourney = JourneyProgressionService.Instance.GetNextLevel(1);
        ProgressMapService.Instance.LoadSceneByCommand(ProgressMapService.LoadCommandType.FirstLevel, firstLevelFromJourney, 1);

        RuntimeManager.StudioSystem.setParameterByName("NumberOfBullets", 0);
        RuntimeManager.StudioSystem.setParameterByName("NumberOfBulletsDisco", 0);

        MusicManagerNEW.Instance.SetGlobalFMODMusicParameters(FMODMusicParams.normalLevel);
    }
}
