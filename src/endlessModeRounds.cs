/*
 * Runs survival rounds. After a 3 s delay, FirstRound starts round 1 and tells every core spawner
 * to spawn a portal. It then sets readyForNextRound, which makes Update start advanceToNextRound.
 * That coroutine waits roundDuration seconds, advances the round, adds 3 to the duration and
 * spawns portals again. While the player is alive, each frame pushes the round number to the
 * spawners and the label. SetScores saves highestRound as the best survival score when it beats
 * the stored value.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class endlessModeRounds : MonoBehaviour
{
    public int currentRound, highestRound;
    public TextMeshProUGUI roundText;
    public bool readyForNextRound;
    public endlessSpawner MainSpawner;
    public endlessSpawner[] CoreSpawners;
    public int roundDuration;
    public GameObject endlessSpawner1, endlessSpawner2;
    public bool playerIsAlive;

    void Start()
    {
        playerIsAlive = true;
        // FirstRound raises this to 18, so round 2 starts 18 s after round 1, round 3 starts 21 s
        // after that, and so on.
        roundDuration = 17;
        currentRound = 0;
        roundText.text = currentRound.ToString();
        StartCoroutine(FirstRound());
    }

    void Update()
    {
        if (playerIsAlive == true)
        {
            roundText.text = currentRound.ToString();
            foreach (endlessSpawner spawner in CoreSpawners)
            {
                spawner.currentRound = currentRound;
            }

            if (readyForNextRound == true)
            {
                nextRound();
                // The flag is cleared right after the wait starts, so only one advance coroutine
                // runs at a time; that coroutine sets the flag again when it finishes.
                readyForNextRound = false;
            }
        }
    }      

    public IEnumerator FirstRound()  //delays the first round for 3 seconds
    {
        yield return new WaitForSeconds(3);
        if (playerIsAlive == true)
        {
            currentRound++;
            roundText.text = currentRound.ToString();
            roundDuration++;
            foreach (endlessSpawner spawner in CoreSpawners)
            {
                spawner.SpawnPortal();
            }
            readyForNextRound = true;

            if (highestRound < currentRound)
            {
                highestRound = currentRound;
            }
        }
    }

    public void nextRound()
    {
        StartCoroutine(advanceToNextRound());
    }

    private IEnumerator advanceToNextRound()
    {
        yield return new WaitForSeconds(roundDuration);
        // If the player died during the wait, readyForNextRound is never set again and the round
        // chain stops.
        if (playerIsAlive == true)
        {
            currentRound++;
            roundText.text = currentRound.ToString();
            roundDuration=roundDuration + 3;
            foreach (endlessSpawner spawner in CoreSpawners)
            {
                spawner.SpawnPortal();
            }
            readyForNextRound = true;

            if (highestRound < currentRound)
            {
                highestRound = currentRound;
            }

            // Round achievements are checked only here, so they start from round 2; FirstRound
            // never calls this.
            AchievementsService.Instance.UnlockSurvivalRound(currentRound);
        }
    }

    public void SetScores()
    {
        if (highestRound < currentRound)
        { highestRound = currentRound; }
        if (GameStateService.Instance.GetBestScoreValueWhitId(SceneConstants.SPECIAL_SURVIVAL) < highestRound)
        { GameStateService.Instance.SetBestScoreWithID(SceneConstants.SPECIAL_SURVIVAL, highestRound); }
    }
}
