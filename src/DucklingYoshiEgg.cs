/*
 * Makes a duckling trail the player with a delay. Each frame it records the player's position with
 * a running timestamp. Once the oldest record is older than ducklingN / 10 seconds, it moves
 * toward that recorded spot. Initialize must be called after spawning, because Update does nothing
 * until Initialize copies the upgrade's sprites into the animator and sets initialized. The
 * duckling also fades while an enemy is near the player, hides with particles during a
 * time-machine warp when close to the player, faces the player, and destroys itself when its
 * upgrade's stack drops below one.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using UnityEngine;

public class DucklingYoshiEgg : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer ducklingSprite;
    [SerializeField]
    private RendererSpriteAnimation animator;

    [SerializeField]
    private GameObject warpParticles;
    
    public float warpDistanceThreshold = 1.0f;
    /// <summary>
    /// Set by Initialize and readable by other code; this class does not apply it to the renderer.
    /// </summary>
    public int SortingOrder { get; private set; }
    
    /// <summary>
    /// This value controls the trail lag of ducklingN / 10 seconds, so a value of 3 trails 0.3 s
    /// behind the player.
    /// </summary>
    private float ducklingN;
    
    public float minAlpha = 0.1f;
    public float maxAlpha = 0.8f;
    private bool isTransparent;

    private bool warping;

    private Upgrade myUpgrade;

    private Transform playerT;

    private Queue<Vector2> lastPlayerPositions;
    private Queue<float> timestamps;
    
    private float currentTime;

    private bool initialized;

    private void Start()
    {
        lastPlayerPositions = new Queue<Vector2>();
        timestamps = new Queue<float>();
        playerT =  FindObjectOfType<Player>().transform;
    }

    public void Initialize(Upgrade _upgrade, float _ducklingN, int _sortingOrder)
    {
        myUpgrade = _upgrade;
        ducklingN = _ducklingN;
        SortingOrder = _sortingOrder;
        
        // Array.CopyTo writes into the animator's existing array from index 0, so that array must
        // be at least as long as ducklingSprites or the call throws.
        myUpgrade.ducklingSprites.CopyTo(animator.sprites, 0); // todos los sprites
        animator.PlayAnimation();

        initialized = true;
    }
    
    private void BecomeTransparent()
    {
        isTransparent = true;
        Color color = ducklingSprite.color;
        color.a = minAlpha;
        ducklingSprite.color = color;
    }

    private void BecomeVisible()
    {
        isTransparent = false;
        Color color = ducklingSprite.color;
        color.a = maxAlpha;
        ducklingSprite.color = color;
    }
    
    private void Warp()
    {
        float distance = Vector3.Distance(transform.position, playerT.position);
        
        // If the duckling is farther than the threshold, warping stays false and Update retries
        // every frame while TimeMachine.warping remains set.
        if (distance <= warpDistanceThreshold) {
            warping = true;
            ducklingSprite.enabled = false;
            Instantiate(warpParticles, transform.position, Quaternion.identity);
        }
    }

    private void Update()
    {
        if (!initialized)
        {
            return;
        }
        
        if (Player.enemyNearPlayer && !isTransparent)
        {
            BecomeTransparent();
        }
        else if (!Player.enemyNearPlayer && isTransparent)
        {
            BecomeVisible();
        }

        if (TimeMachine.warping && !warping)
        {
            Warp();
        }
        
        if (GameStateService.Instance.GetUpgradeStack(myUpgrade.upgradeIndex) < 1) { 
            Destroy(this.gameObject);
        }

        // A Y rotation of 180° mirrors the duckling so it faces right when the player is on its
        // right.
        if (playerT.position.x > transform.position.x)
        {
            transform.rotation = Quaternion.Euler(0, 180, 0);
        }
        else
        {
            transform.rotation = Quaternion.Euler(0, 0, 0);
        }

        // Frames with zero deltaTime, such as while paused, add no sample and do not advance the
        // clock, so the trail freezes.
        if (Time.deltaTime > 0)
        {
            currentTime += Time.deltaTime;

            lastPlayerPositions.Enqueue(playerT.position);
            timestamps.Enqueue(currentTime);

            // Only one sample is dequeued per frame, so about the delay's worth of frames stays
            // queued. For example, ducklingN 2 gives 0.2 s, which at 60 fps keeps about 12
            // samples, and the duckling chases where the player was 0.2 s earlier.
            if (timestamps.Count > 0 && currentTime - timestamps.Peek() > ducklingN / 10)
            {
                Vector2 targetPos = lastPlayerPositions.Dequeue();
                timestamps.Dequeue();

                Vector2 dir = (targetPos - new Vector2(this.transform.position.x, this.transform.position.y)).normalized;
                // Aiming at targetPos minus the unit direction stops the duckling one unit short
                // of the recorded spot, moving at most 20 units per second.
                transform.position = Vector2.MoveTowards(transform.position, targetPos - dir, Time.deltaTime * 20);
            }
        }
    }
}
