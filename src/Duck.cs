/*
 * Drives a collectible duck through three phases: waiting in the level, following the player by A*
 * pathfinding once touched, and gliding to a time machine target. Touching the player starts the
 * pickup sequence, which includes a frame stop, sounds, a bullet reward and, outside boss and
 * credits levels, a delayed enemy portal. Touching an unlocked converter flower of another type
 * runs ConvertQuak, which pauses game time, moves the duck onto the flower's shadow point, swaps
 * the active visuals and restores time. Pathfinding is never disabled; it is stopped and resumed
 * by writing AIPath.maxSpeed, with initialMaxSpeed holding the value captured at Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.InputSystem;
using EditorUtils;
using Pathfinding;
using UnityEngine;

public class Duck : MonoBehaviour
{
    /// <summary>
    /// The order is significant because DuckFlashes casts a type to int to pick a sprite, so
    /// Normal, Disco and Rubber map to 0, 1 and 2.
    /// </summary>
    public enum QuarkType {
        Normal,
        Disco,
        Rubber,
    }

    public QuarkType currentType;

    public Animator transitionAnimator;
    public Animator normalAnimator;
    public Animator discoAnimator;
    public Animator rubberAnimator;
    public GameObject blackScreen;
    public bool isFollowing;
    public float followSpeed;
    public Transform followTarget;
    public RandomUpgradesManager upgradesManager;
    public GameObject EnemySpawner;
    public GameObject player;
    public GameObject portalSpawnPos;
    public Player playerScript;
    public GameObject normalVisuals;
    public GameObject discoVisuals;
    public GameObject rubberVisuals;
    
    public ParticleSystem particleDisco;
    public ParticleSystem particleRubber;
    public ParticleSystem pickUpParticles;
    
    public TimeMachine timeMachine;
    public UnityEngine.Events.UnityEvent OnFollowStart;

    private int playerLayer;
    private int duckLayer;
    public static string ANIMKEY_ISFOLLOWING = "isFollowing";
    public static string ANIMKEY_ACTIVATED = "activated";
    public AIPath aiPath;

    public System.Action OnGrabbingQuark;

    public float initialMaxSpeed;
    public bool facingRight = false;
    public GameObject visuals;
    /// <summary>
    /// Only FlyToTimeMachine sets this. Once it is true, Update moves the duck by lerping instead
    /// of pathfinding, and OnTriggerEnter2D ignores every trigger.
    /// </summary>
    bool targetSetToTimeMachine;
    public CircleCollider2D[] circleColliders2D;

    private void Start() {
        timeMachine = GameObject.Find("TimeMachine").GetComponent<TimeMachine>();
        upgradesManager = GameObject.FindGameObjectWithTag("LevelLoader").GetComponent<RandomUpgradesManager>();
        playerScript = FindObjectOfType<Player>();
        player = GameObject.Find("Player");
        levelView = FindObjectOfType<LevelView>();
        followTarget = player.transform.Find("FollowTargetObject");
        normalAnimator.GetComponent<SpriteRenderer>().color = Color.white;
        discoAnimator.GetComponent<SpriteRenderer>().color = Color.white;
        rubberAnimator.GetComponent<SpriteRenderer>().color = Color.white;
        
        NormalDuck();

        playerLayer = LayerMask.NameToLayer("Player");
        duckLayer = LayerMask.NameToLayer("Duck");

        // The speed must be read before DeactivatePathFinding zeroes it. If the order were
        // reversed, initialMaxSpeed would be 0 and ActivatePathFinding could never move the duck.
        initialMaxSpeed = GetComponent<AIPath>().maxSpeed;
        DeactivatePathFinding();
        
        foreach (var circleCollider2D in circleColliders2D) {
            circleCollider2D.enabled = true;
        }
    }

    private void Update() {
        // While following, the speed is restored on every frame, so any other code that writes
        // maxSpeed is overwritten on the next Update.
        if (isFollowing) {
            ActivatePathFinding();
        }
        // The duck approaches the target exponentially. With followSpeed 5 at 50 frames per second
        // the factor is 0.1, so each frame closes a tenth of the remaining gap and the duck slows
        // as it nears the target.
        if (targetSetToTimeMachine) {
            transform.position = Vector3.Lerp(transform.position, followTarget.position, followSpeed * Time.deltaTime);
        }
    }
    
    private void FixedUpdate()
    {
        // The 0.01 dead band on both sides stops the sprite from flipping back and forth while the
        // desired velocity hovers near zero.
        if(aiPath.desiredVelocity.x >= 0.01f && !facingRight) {
            Flip();
        }
        else if(aiPath.desiredVelocity.x <= -0.01f && facingRight) {
            Flip();
        }
    }
    
    /// <summary>
    /// Rotating the visuals 180 degrees about Y mirrors the sprite without touching scale.
    /// facingRight records the current side, so FixedUpdate flips only on a change of direction.
    /// </summary>
    public void Flip()
    {
        facingRight = !facingRight;
        visuals.transform.Rotate(0f,180f,0f);
    }

    /// <summary>
    /// Zeroing the speed limit instead of disabling AIPath lets ActivatePathFinding resume movement
    /// just by restoring initialMaxSpeed.
    /// </summary>
    public void DeactivatePathFinding() {
        GetComponent<AIPath>().maxSpeed = 0;
    }
    
    public void ActivatePathFinding() {
        GetComponent<AIPath>().maxSpeed = initialMaxSpeed;
        
    }
    
    
    
    void OnTriggerEnter2D(Collider2D other) {
        if(targetSetToTimeMachine) return;
        
        if (other.tag == "DiscoFlower") {
            DuckConverter discoFlower = other.GetComponent<DuckConverter>();
            // A flower converts the duck only when it is unlocked and requests a different type. A
            // Normal request has no branch below, so it does nothing.
            if (discoFlower.IsLocked == false) {
                QuarkType requestedType = discoFlower.GetQuarkType();

                if (currentType != requestedType) {
                    // targetPos has to be set before the conversion starts, because MoveDuck reads
                    // it to slide the duck onto the flower's shadow point.
                    targetPos = discoFlower.GetDuckShadowPosition();
                    if (requestedType == QuarkType.Disco) {
                        var sounds = other.gameObject.GetComponent<FMODUnity.StudioEventEmitter>();
                        sounds.SetParameter("ResetDuckVolumeForWorldItem", 1f);
                        sounds.Stop();
                        DiscoDuck();
                    }

                    if (requestedType == QuarkType.Rubber) {
                        var sounds = other.gameObject.GetComponent<FMODUnity.StudioEventEmitter>();
                        sounds.SetParameter("ResetDuckVolumeForWorldItem", 1f);
                        sounds.Stop();
                        RubberQuark();
                    }
                }
            }
        }
        
        // Checking isFollowing makes pickup happen once, and disabling the trigger colliders below
        // stops further enter events.
        if (other.tag == "Player" && isFollowing == false) {
            
            OffScreenTarget.Instance.MarkDuckTargetAsComplete();
            Player player = FindObjectOfType<Player>();
            isFollowing = true;
            if (levelView != null) {
                levelView.ChangeToPortal();
            }
            foreach (var circleCollider2D in circleColliders2D) {
                circleCollider2D.enabled = false;
            }
            OnFollowStart?.Invoke();
            SetFollowing(true);
            player.followingDuck = this;

            FrameStopManager.StopFrameEffect(FrameStopManager.CollectQuarkStopParams);
            pickUpParticles.Play();
            // Boss and credits levels still get the pickup sound and the bullets, but no alarm and
            // no enemy portal.
            if (timeMachine.bossLevel == false && timeMachine.creditsLevel == false) {
                FMODUnity.RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Characters/Duck/CollectDuckAlarm");
                StartCoroutine(SpawnPortal());
            }
            FMODUnity.RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Characters/Duck/CollectDuck");
            bulletCounter.addBullets(3);
        }
    }

    /// <summary>
    /// Each of the three animators is optional, and a null one is skipped.
    /// </summary>
    void SetFollowing(bool _following) {
        if(discoAnimator != null)
            discoAnimator.SetBool(ANIMKEY_ISFOLLOWING, _following);
        if(normalAnimator != null)
            normalAnimator.SetBool(ANIMKEY_ISFOLLOWING, _following);
        if(rubberAnimator != null)
            rubberAnimator.SetBool(ANIMKEY_ISFOLLOWING, _following);
    }
    public void SetActivated(bool _activated) {
        if(discoAnimator != null)
            discoAnimator.SetBool(ANIMKEY_ACTIVATED, _activated);
        if(normalAnimator != null)
            normalAnimator.SetBool(ANIMKEY_ACTIVATED, _activated);
        if(rubberAnimator != null)
            rubberAnimator.SetBool(ANIMKEY_ACTIVATED, _activated);
    }
    
    /// <summary>
    /// The spawner appears one unit above portalSpawnPos. The one-second wait uses scaled time, so
    /// a pause with timeScale 0 delays the portal. If the spawned object has no endlessSpawner, no
    /// portal is opened.
    /// </summary>
    public IEnumerator SpawnPortal() {
        Vector3 spawnPos = portalSpawnPos.transform.position;
        spawnPos.y = spawnPos.y + 1;
        GameObject EnemySpawnerObject = Instantiate(EnemySpawner, spawnPos, Quaternion.identity);

        yield return new WaitForSeconds(1f);


        endlessSpawner _endlessSpawner = EnemySpawnerObject.GetComponent<endlessSpawner>();
        
        if (_endlessSpawner != null) {
            _endlessSpawner.OpenEndlessPortal();
        }
        
    }

    public void NormalDuck() {
        currentType = QuarkType.Normal;
        normalVisuals.SetActive(true);
        discoVisuals.SetActive(false);
        rubberVisuals.SetActive(false);
    }

    public void DiscoDuck() {
        StartCoroutine(ConvertQuak(QuarkType.Disco, discoAnimator));
    }

    public void RubberQuark() {
        StartCoroutine(ConvertQuak(QuarkType.Rubber, rubberAnimator));
    }

    /// <summary>
    /// Control the visuals of the duck when changing its type
    /// </summary>
    IEnumerator ConvertQuak(QuarkType _quarkType, Animator _targetAnimator) {
        // Time.timeScale stays 0 for the whole sequence, which is why every wait is
        // WaitForSecondsRealtime and MoveDuck uses unscaled time; scaled waits would never resume.
        // The real-time length is about 0.5 + 0.3 + 1 + 0.2 = 2 seconds, and player control is off
        // throughout.
        playerScript.DisableControl();
        ConvertAnimConfig(true, 0);
        // currentType changes before the move, so another flower hit during the sequence that
        // requests the same type is ignored.
        currentType = _quarkType;
        yield return StartCoroutine(MoveDuck());
        m_duckFlashes.CompleteWhiteEffect(true);

        //Put the duck in current transaction state
        if (_quarkType == QuarkType.Disco) {
            transitionAnimator.SetBool("transitionDisco", true);
        }
        else {
            transitionAnimator.SetBool("transitionRubber", true);
        }
        yield return new WaitForSecondsRealtime(0.3f);

        //Set the visuals of the duck corresponding to the current type
        normalVisuals.SetActive(currentType == QuarkType.Normal);
        discoVisuals.SetActive(currentType == QuarkType.Disco);
        rubberVisuals.SetActive(currentType == QuarkType.Rubber);
        _targetAnimator.SetBool("isFollowing", true);

        //Play sound for the target quark type
        PlayAudioForQuarkType(_quarkType);

        yield return new WaitForSecondsRealtime(1f);

        //Reset transaction state and play corresponding particles system
        if (_quarkType == QuarkType.Disco) {
            transitionAnimator.SetBool("transitionDisco", false);
            particleDisco.Play();
        }
        else {
            transitionAnimator.SetBool("transitionRubber", false);
            particleRubber.Play();
        }

        // Time is restored to a fixed 1, not to any earlier scale, and the black screen is hidden
        // before control returns.
        ConvertAnimConfig(false, 1);
        yield return new WaitForSecondsRealtime(0.2f);
        playerScript.EnableControl();
        m_duckFlashes.InitFlashEffect(currentType);
    }

    /// <summary>
    /// The duck moves linearly over 0.5 real seconds. The loop exits before t reaches 1, so the
    /// last line snaps the duck exactly onto targetPos.
    /// </summary>
    IEnumerator MoveDuck() {
        Vector3 currentPos =transform.position;
        float elapsedTime = 0f;
        float duration = 0.5f;
        while (elapsedTime < duration) {
            transform.position = Vector3.Lerp(currentPos, targetPos, elapsedTime / duration);
            elapsedTime += Time.unscaledDeltaTime;
            yield return null;
        }
        transform.position = targetPos;
    }

    /// <summary>
    /// Configure animation when converting
    /// </summary>
    void ConvertAnimConfig(bool _EnableblackScreen, float _timeScale) {
        blackScreen.SetActive(_EnableblackScreen);
        Time.timeScale = _timeScale;
    }
    
    Vector3 targetPos;

    /// <summary>
    /// Normal has no case and plays no sound. The two other cases set the same two global FMOD
    /// parameters before playing a one-shot attached to objectForSound.
    /// </summary>
    void PlayAudioForQuarkType(QuarkType _quarkType) {
        switch (_quarkType) {
            case QuarkType.Disco:
                FMODUnity.RuntimeManager.StudioSystem.setParameterByName("PlayerDeadOrNot", 1f);
                FMODUnity.RuntimeManager.StudioSystem.setParameterByName("PlayerDeadPauseMenuBehavior", 1f);
               
                FMODUnity.RuntimeManager.PlayOneShotAttached("event:/Gameplay/SFX/Characters/Duck/DiscoFlowerConvertsQuark", objectForSound);
                break;
            case QuarkType.Rubber:
                FMODUnity.RuntimeManager.StudioSystem.setParameterByName("PlayerDeadOrNot", 1f);
                FMODUnity.RuntimeManager.StudioSystem.setParameterByName("PlayerDeadPauseMenuBehavior", 1f);

                FMODUnity.RuntimeManager.PlayOneShotAttached("event:/Gameplay/SFX/Characters/Duck/WashFlowerConvertsQuark" , objectForSound);
                break;
        }
    }
    [SerializeField] GameObject objectForSound;
    [SerializeField] DuckFlashes m_duckFlashes;

    private LevelView levelView;
    
    /// <summary>
    /// isFollowing must be cleared here, or Update would call ActivatePathFinding every frame and
    /// undo the DeactivatePathFinding below. After this call the duck moves only through Update's
    /// lerp toward _target.
    /// </summary>
    public void FlyToTimeMachine(Transform _target) {
        isFollowing = false;
        targetSetToTimeMachine = true;
        followTarget = _target;
        DeactivatePathFinding();
    }

}
