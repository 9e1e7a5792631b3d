/*
 * Runs a single-use pickup that fades in or out with the player's slow-motion state and applies
 * its effects once on player contact. Start may swap a spent shard for a blue egg or hide a spent
 * boss token; otherwise it subscribes to the player's slow-motion event and the time machine's
 * charge event. Those events call SetVisible, which sets the fade target, and Update moves the
 * alpha toward it each frame. RefreshInteractability turns alpha into sprite, collider and
 * rigidbody state. The first valid player contact, or the time machine charging, sets used and
 * destroys the object after 0.2 seconds.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using FMODUnity;

public class PickUpOneUse : MonoBehaviour, IPickupTrackable
{
    public SpriteRenderer mySprite;
    public CircleCollider2D myCollider;
    public Rigidbody2D rigidBody;
    /// <summary>
    /// The heart, shield and pocketDuck flags are checked independently on pickup, so setting more
    /// than one applies each effect.
    /// </summary>
    public bool heart;
    public bool shield;
    public bool pocketDuck;
    public WorldItemData worldItemData;
    /// <summary>
    /// Both keeps the pickup fully visible. Slowmo shows it only during slow motion, and Regular
    /// shows it only outside slow motion.
    /// </summary>
    public enum VisibilityMode { Both, Regular, Slowmo }
    public VisibilityMode mode;

    [Header("Distinguishing between types")]
    [SerializeField] private GameObject objectForSound;
    [SerializeField] private GameObject blueEgg;
    [SerializeField] private GameObject bossTokenAuraObject;
    /// <summary>
    /// Taken from bossTokenAuraObject in Start and used only for the hub-scene boss token case.
    /// </summary>
    private StudioEventEmitter bossTokenAuraEmitter;



    [Header("Must start as true if level is decided by time travel")]
    public bool interactableOnStart;

    private Player player;
    private TimeMachine timeMachine;

    /// <summary>
    /// Set before any pickup effect runs, so a second trigger or charge event in the 0.2 second
    /// destroy delay is ignored.
    /// </summary>
    private bool used;
    /// <summary>
    /// Stays false if Start deactivates the object early, which keeps OnTriggerEnter2D inert.
    /// </summary>
    private bool initialized;
    private bool interactable;

    // Fade In/Out
    public float alphaUpDuration = 0.5f;
    public float alphaDownDuration = 4f;
    public float interactableThreshold = 0.25f;
    /// <summary>
    /// Fades upward until it passes 1 and downward until it reaches 0 or below, so it can overshoot
    /// by one frame's step.
    /// </summary>
    private float alphaValue;
    private bool toVisible;
    private float alphaUpSpeed;
    private float alphaDownSpeed;
    public ParticleSystem pickUpParticles;
    [field: SerializeField]
    public PickupTier PickupTier { get; set; }
    [field: SerializeField]
    public bool SelfSubscribe { get; set; }
    [field: SerializeField]
    public bool ReportCollection { get; set; }
    [Serializable]
    public class WorldItemData
    {
        public string identifier;
        public bool isShard;
        public bool isBossToken;
    }

    public void PickupTrackServiceRegistration()
    {
        if (SelfSubscribe)
        {
            PickupTrackerService.Instance.RegisterPickup(this);
        }
    }

    public void PickupTrackServiceCollection()
    {
        if (ReportCollection)
        {
            PickupTrackerService.Instance.CollectPickup(this);
        }
    }
    public void Start()
    {
        if (SelfSubscribe)
        {
            PickupTrackServiceRegistration();
        }

        // Converts durations to rates per second. For example, 0.5 seconds gives 2 per second, so
        // the alpha reaches the 0.25 threshold after about 0.125 seconds. With 4 seconds, a fade
        // from 1 falls below 0.25 after 3 seconds.
        alphaUpSpeed = 1f / alphaUpDuration;
        alphaDownSpeed = 1f / alphaDownDuration;

        if(bossTokenAuraObject != null)
        {
            bossTokenAuraEmitter = bossTokenAuraObject.GetComponent<StudioEventEmitter>();
        }

        if (worldItemData != null && !string.IsNullOrEmpty(worldItemData.identifier))
        {
            // The blue egg replaces a shard only when the shard can no longer spawn and the
            // identifier is "world1". Other spent shards skip this branch and continue setting up
            // normally.
            if (worldItemData.isShard && !GameStateService.Instance.CanSpawnShardForID(worldItemData.identifier) && worldItemData.identifier == "world1")
            {
                Instantiate(blueEgg, transform.position, Quaternion.identity);
                this.gameObject.SetActive(false);
                return;
            }
            else if(worldItemData.isBossToken)
            {
                // In the hub scene the aura emitter is stopped and hidden, and the global
                // parameter is reset, before the spawn check runs.
                if(SceneManager.GetActiveScene().name == "HUB Level")
                {           
                    bossTokenAuraEmitter.SetParameter("ResetDuckVolumeForWorldItem", 1);
                    bossTokenAuraEmitter.Stop();
                    bossTokenAuraObject.SetActive(false);
                    RuntimeManager.StudioSystem.setParameterByName("DuckVolumeForWorldItem", 20);
                }
                if (!GameStateService.Instance.CanSpawnBossTokenForID(worldItemData.identifier))
                {
                    this.gameObject.SetActive(false);
                    return;
                }
            }
        }

        // Reached only by pickups that stay active, so deactivated ones never subscribe. OnDestroy
        // null-checks both references for that reason.
        player = FindObjectOfType<Player>();
        player.OnSlowmoChanged += Handle_OnSlowmoChanged;

        timeMachine = FindObjectOfType<TimeMachine>();

        if (timeMachine != null)
        {
            timeMachine.OnCharged += Handle_OnTimeMachineCharged;
        }

        initialized = true;
        interactable = interactableOnStart;
        // Applies the non-slow-motion state at once, so Slowmo pickups start fading out and the
        // others start fading in.
        Handle_OnSlowmoChanged(false);
    }

    private void Update()
    {
        // Both mode is set to full alpha directly by SetVisible, so no per-frame fade is needed.
        if (mode == VisibilityMode.Both)
            return;

        float dt = Time.deltaTime;
        if (toVisible)
        {
            if (alphaValue <= 1f)
            {
                alphaValue += dt * alphaUpSpeed;
            }
        }
        else
        {
            if (alphaValue > 0)
            {
                alphaValue -= dt * alphaDownSpeed;
            }
        }

        RefreshInteractability(alphaValue);
    }

    private void RefreshInteractability(float _value)
    {
        // The collider and a non-null rigidbody follow the threshold. Below 0.25 alpha the sprite
        // can still be seen, but it cannot be collected.
        interactable = _value >= interactableThreshold;
        mySprite.enabled = _value > 0;
        Color c = mySprite.color;
        c.a = _value;
        mySprite.color = c;

        myCollider.enabled = interactable;
        if (rigidBody != null)
        {
            if (interactable)
                rigidBody.WakeUp();
            else
                rigidBody.Sleep();
        }
    }

    private void Handle_OnTimeMachineCharged()
    {
        // Unsubscribes first so that a later charge does not call into an object that is about to
        // be destroyed.
        timeMachine.OnCharged -= Handle_OnTimeMachineCharged;
        used = true;
        SetVisible(false);
        Destroy(gameObject, 0.2f);
    }

    private void OnDestroy()
    {
        // Restores the global parameter on every destroy path, including deactivated or
        // uncollected pickups.
        RuntimeManager.StudioSystem.setParameterByName("DuckVolumeForWorldItem", 20);
        if (timeMachine != null)
        {
            timeMachine.OnCharged -= Handle_OnTimeMachineCharged;
        }

        if (player != null)
        {
            player.OnSlowmoChanged -= Handle_OnSlowmoChanged;
        }
    }

    private void Handle_OnSlowmoChanged(bool _slowmo)
    {
        switch (mode)
        {
            case VisibilityMode.Both:
                SetVisible(true);
                break;
            case VisibilityMode.Slowmo:
                SetVisible(_slowmo);
                break;
            case VisibilityMode.Regular:
                SetVisible(!_slowmo);
                break;
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Blocks collection before Start finishes setup and while the pickup is faded below the
        // threshold.
        if (!initialized || !interactable)
            return;

        if (used)
            return;

        if (other.gameObject.CompareTag(TagsConstants.PLAYER_TAG))
        {          
            Player player = FindObjectOfType<Player>();
            if (player != null && !Player.dead)
            {
                if (pickUpParticles != null) {
                    pickUpParticles.Play();
                }
                used = true;
                if (shield)
                {
                    player.ActivateShield();
                }
                if (heart)
                {
                    FrameStopManager.StopFrameEffect(FrameStopManager.CollectItemStopParams);
                    player.GetExtraLife();
                    RuntimeManager.PlayOneShotAttached("event:/Gameplay/SFX/Characters/Normal/NewWeaponAcquired", objectForSound);
                }
                if (pocketDuck)
                {
                    FrameStopManager.StopFrameEffect(FrameStopManager.CollectItemStopParams);
                    player.pocketDuckComponent.Restart();
                }
                if (this.worldItemData != null)
                {
                    if (this.worldItemData.isShard)
                    {
                        GameStateService.Instance.AddShardForID(this.worldItemData.identifier);
                        RuntimeManager.PlayOneShotAttached("event:/Gameplay/SFX/WorldItems/WorldItemPart_Pickup", objectForSound);
                    }
                    if (this.worldItemData.isBossToken)
                    {
                        FrameStopManager.StopFrameEffect(FrameStopManager.CollectItemStopParams);
                        GameStateService.Instance.AddBossTokenForID(this.worldItemData.identifier);                        
                        RuntimeManager.PlayOneShot("event:/Gameplay/Upgrades/PickupBossToken");                   
                    }
                    RuntimeManager.StudioSystem.setParameterByName("DuckVolumeForWorldItem", 20);
                }
                // Unsubscribes before the delayed destroy so that slow-motion changes cannot make
                // the sprite or collider visible again.
                player.OnSlowmoChanged -= Handle_OnSlowmoChanged;
                PickupTrackServiceCollection();
                // Hides the sprite at once, while the GameObject lives 0.2 seconds longer until
                // Destroy runs.
                mySprite.gameObject.SetActive(false);
                Destroy(gameObject, 0.2f);
            }
        }
    }

    private void SetVisible(bool _visible)
    {
        // While the time machine is charged, requests to show the pickup are ignored, so a charged
        // pickup stays hidden.
        if (_visible && timeMachine != null && timeMachine.isCharged)
            return;

        toVisible = _visible;
        if (mode == VisibilityMode.Both)
        {
            // Only Both mode applies full alpha immediately. Other modes rely on Update to fade
            // toward toVisible.
            RefreshInteractability(1f);
        }
    }
}
