/*
 * Provides a hit-stop effect: callers use the static methods to drop Time.timeScale for a fixed
 * span of real time, and the coroutine then restores it based on the game's state. Start caches
 * the player components and the static instance, so no stop can begin before it runs. A stop
 * requested while another is running is ignored.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;

public class FrameStopManager : MonoBehaviour
{
    public static bool isDoingFrameStop = false;
    public static Player player;
    public static PlayerModeDefault playerModeDefault;
    public static FrameStopManager instance;

    // Preset frame stop params
    public static float[] bossDeathStopParams = { 1.5f, 0.2f };
    public static float[] PlayerHitStopParams = { 0.3f, 0.05f };
    public static float[] CollectItemStopParams = { 0.3f, 0.05f };
    public static float[] MegaExplosionStopParams = { 0.1f, 0.05f };
    public static float[] CollectQuarkStopParams = { 0.3f, 0.05f };
    public static float[] CollectShieldWhileDashingParams = { 0.2f, 0.2f };
    public static float[] EnemyHitStopParams = { 0.08f, 0.05f };
    public static float[] TimeMachineCompletedStopParams = { 1f, 0.4f };
    public static float[] playerDeathStopParams = { 0.5f, 0.1f };

    void Start()
    {
        player = GameObject.Find("Player").GetComponent<Player>();
        playerModeDefault = GameObject.Find("Player").GetComponent<PlayerModeDefault>();
        instance = this;
        isDoingFrameStop = false;
    }
    
    void Update()
    {

    }
   
    public static void StopFrameEffect(float[] parameters)
    {
        StopFrameEffect(parameters[0],parameters[1]);
    }

    public static void StopFrameEffect(float seconds = 0.35f, float timeScale = 0.05f)
    {
        if (isDoingFrameStop == false)
        {
            instance.StartCoroutine(instance.stopFrame(seconds, timeScale));
        }
               
    }

    public IEnumerator stopFrame(float seconds, float timeScale)
    {
        isDoingFrameStop = true;
        float currentTimeScale = Time.timeScale;
        bool wasSlomo = player.IsUsingSlowMoPower;
        Time.timeScale = timeScale;
        // The wait uses real time, because scaled time would crawl at the reduced scale.
        yield return new WaitForSecondsRealtime(seconds);

        // A dead player gets normal speed and the default 0.02 s physics step; while the game is
        // paused or an upgrade is being picked, the scale is left as it is.
        if (Player.dead == true)
        {
            Time.timeScale = 1;
            Time.fixedDeltaTime = Time.timeScale * 0.02f; // Reset fixed delta time to normal
        }
        else if (PauseMenu.GameIsPaused == false && PauseMenu.pickingUpgrade == false)
        {
            // If slow-mo ended during the stop, the saved slowed scale no longer applies, so
            // normal speed is used instead.
            if (wasSlomo && !player.IsUsingSlowMoPower)
            {
                Time.timeScale = 1;
            }
            else
            {
                Time.timeScale = currentTimeScale;
            }
        }
        isDoingFrameStop = false;

    }
}
