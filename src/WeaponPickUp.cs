/*
 * Handles an egg pickup that first follows the player in a chain and, once the level is complete,
 * can be grabbed to request an upgrade. The first PickUp call starts following. Update then locks
 * eggs nobody touched, and once the level is complete it starts ReadyToGrab. A second PickUp
 * hatches the egg. When impossible mode is active the egg is petrified, and PickUp consumes it at
 * once. Collection is reported to the tracker at most once across these paths.
 */
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeaponPickUp : MonoBehaviour, IPickupTrackable
{
    /// <summary>
    /// Static, so one flag drives every egg in the scene.
    /// </summary>
    public static bool levelCompleted;
    public bool isEggDroppedFromPortal;
    public static string ANIMKEY_ISFOLLOWING = "isFollowing";
    public static string ANIMKEY_ACTIVE = "Active";
    public static string ANIMKEY_PETRIFIED = "isPetrified";

    public Animator animator;
    public int weaponToUnlock;
    public bool used;
    public bool customTier;
    public GameObject pickMeUpIndicator;

    public GameObject sparkles;
    public GameObject petrifiedParticles;
    public RainbowColorChanger rainbowVFX;
    public bool locked;
    public SpriteRenderer sprite;
    public GameObject lockObject;
    public Rigidbody2D rb;
    public CapsuleCollider2D circleCollider;
    public CapsuleCollider2D triggerCollider;

    [Header("If Petrified->ReenableAccordingToWorldState")]
    public Worlds worldItemIDToPetrify;

    public EggWithLegs eggWithLegs;
    public bool sandboxLevel;

    [Header("When Petrified, will this collectible enable again?")]
    public bool stillWorksAsPetrified;

    [Header("Reference")]
    [SerializeField] private GameObject objectForSound;    

    /// <summary>
    /// Comes straight from impossible mode and stays true even when Start shows the egg as active,
    /// so PickUp still takes the petrified path.
    /// </summary>
    private bool isPetrified;
    private bool readyToGrab;
    private bool isFollowing;
    private RandomUpgradesManager upgradesManager;
    private Vector3 normalScale = new Vector3(1, 1, 1);
    private Vector3 followingScale = new Vector3(0.7f, 0.7f, 1);
    private Vector3 readyScale = new Vector3(1.3f, 1.3f, 1);
    private Player player;
    public ParticleSystem pickUpParticles;
    private bool alreadyReported;

    [field: SerializeField]
    public PickupTier PickupTier { get; set; }
    [field: SerializeField]
    public bool SelfSubscribe { get; set; }
    [field: SerializeField]
    public bool ReportCollection { get; set; }

    public void PickupTrackServiceRegistration()
    {
        if (SelfSubscribe)
        {
            PickupTrackerService.Instance.RegisterPickup(this);
        }
    }

    public void PickupTrackServiceCollection()
    {
        // PickUp calls this both on follow and on hatch, and this guard makes the second call a
        // no-op.
        if (alreadyReported)
            return;

        alreadyReported = true;

        if (ReportCollection)
        {
            PickupTrackerService.Instance.CollectPickup(this);
        }
    }

    void Start()
    {
        upgradesManager = FindObjectOfType<RandomUpgradesManager>();
        player = FindObjectOfType<Player>();
        animator = GetComponentInChildren<Animator>();
        pickMeUpIndicator.active = false;

        if (player != null && player.isSandboxLevel)
        {
            sandboxLevel = true;
        }

        isPetrified = GameStateService.Instance.ImpossibleModeActive;

        // The egg looks petrified and skips tracker registration unless it still works when
        // petrified and its world's shard can still spawn.
        if (isPetrified && (!stillWorksAsPetrified ||
            !GameStateService.Instance.CanSpawnShardForID(
                this.worldItemIDToPetrify.ToString())))
        {
            if (rainbowVFX != null)
            {
                rainbowVFX.enabled = false;
            }

            sprite.color = Color.white;
            animator.SetBool(ANIMKEY_PETRIFIED, true);
        }
        else
        {
            PickupTrackServiceRegistration();
            animator.SetBool(ANIMKEY_ACTIVE, true);
        }
    }

    public void PickUp()
    {
        // Pick using the Petrified System
        if (isPetrified)
        {
            Instantiate(petrifiedParticles, transform.position, Quaternion.identity);
            used = true;
            // The petrified egg is always used up, but it grants an upgrade only under the same
            // condition that kept it active in Start.
            if (stillWorksAsPetrified && GameStateService.Instance.CanSpawnShardForID(
                this.worldItemIDToPetrify.ToString()))
            {
                upgradesManager.RequestUpgrade(this.PickupTier);
                PickupTrackServiceCollection();
            }
            this.gameObject.SetActive(false);

            return;
        }

        // The hatch needs readyToGrab, which only ReadyToGrab sets. Otherwise the first touch on
        // an unused egg starts following.
        if (!used && readyToGrab && !Player.dead)
        {
            used = true;
            GetComponent<CapsuleCollider2D>().enabled = false;
            sparkles.SetActive(false);
            circleCollider.enabled = false;
            triggerCollider.enabled = false;

            RuntimeManager.PlayOneShotAttached("event:/Gameplay/SFX/Characters/Eggs/RegEggHatch", objectForSound);

            animator.SetBool(ANIMKEY_ACTIVE, false);
            upgradesManager.RequestUpgrade(this.PickupTier);
            PickupTrackServiceCollection();
            this.gameObject.SetActive(false);
        }
        else if (!isFollowing && !used)
        {
            Follow();
            PickupTrackServiceCollection();
        }
    }

    private void Update()
    {
       
        // Once the level completes, eggs that were never picked up are locked instead of becoming
        // grabbable.
        if (levelCompleted && !locked && !readyToGrab && !isFollowing)
        {
            Lock();
        }

        // Sandbox levels, following eggs and unused portal eggs all move to the ready state. The
        // condition is checked every frame.
        if (sandboxLevel || (levelCompleted && isFollowing) || (levelCompleted && isEggDroppedFromPortal && !used))
        {
            isFollowing = false;
            StartCoroutine(ReadyToGrab());
        }
    }

    public void Lock()
    {
        // Eggs dropped from a portal are never locked.
        if (!isEggDroppedFromPortal)
        {
            locked = true;
            if (animator != null)
            {
                animator.SetBool(ANIMKEY_ISFOLLOWING, true);
            }
            circleCollider.enabled = false;
            triggerCollider.enabled = false;
            rb.bodyType = RigidbodyType2D.Static;
            lockObject.SetActive(true);
            sprite.color = Color.black;
            sparkles.SetActive(false);
            transform.localScale = normalScale;
        }
    }

    public void Follow()
    {
        isFollowing = true;
        animator.SetBool(ANIMKEY_ISFOLLOWING, true);
        RuntimeManager.PlayOneShotAttached("event:/Gameplay/SFX/Characters/Eggs/RegEggHatch", objectForSound);
        FrameStopManager.StopFrameEffect(FrameStopManager.CollectItemStopParams);
        if (pickUpParticles != null) { pickUpParticles.Play(); }

        //change to last grabbed egg
        if (TimeMachine.grabbedEggs.Count > 0)
        {
            GetComponent<EggWithLegs>().followTarget = TimeMachine.grabbedEggs[TimeMachine.grabbedEggs.Count - 1].transform;
        }

        TimeMachine.grabbedEggs.Add(this.gameObject);
        if (eggWithLegs != null)
        {
            eggWithLegs.isFollowing = true;
            eggWithLegs.CalculateSpeed();
        }

        // Colliders off and a static body keep the following egg from colliding or falling.
        circleCollider.enabled = false;
        triggerCollider.enabled = false;
        rb.bodyType = RigidbodyType2D.Static;
        transform.localScale = followingScale;
    }

    public IEnumerator ReadyToGrab()
    {
        pickMeUpIndicator.active = true;
        readyToGrab = true;
        if (animator != null)
        {
            animator.SetBool(ANIMKEY_ISFOLLOWING, false);
        }
        if (eggWithLegs != null)
        {
            eggWithLegs.isFollowing = false;
        }
        lockObject.SetActive(false);
        transform.localScale = readyScale;
        // Staged release: physics turns on after 0.2 seconds, and the colliders and sparkles after
        // another 0.2 seconds.
        yield return new WaitForSeconds(0.2f);
        rb.bodyType = RigidbodyType2D.Dynamic;
        yield return new WaitForSeconds(0.2f);
        circleCollider.enabled = true;
        triggerCollider.enabled = true;
        sparkles.SetActive(true);
    }

    public void Activate()
    {
        StartCoroutine(ReadyToGrab());
    }

}
