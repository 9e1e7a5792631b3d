/*
 * Animates one duckling tied to an upgrade. An unlocked upgrade makes it appear in its nest after
 * a random delay, and a locked one hides it. A panic sends it flying between random nodes of a
 * path container and later back home. Initialize builds the sprite sequences, rolls this
 * duckling's speeds and starts the activate or deactivate coroutine. ApplyPanic sets a panic
 * timer. Update moves a pivot between previousTarget and nextTarget over a timed leg shaped by the
 * state's curve. Each finished leg chains into travel while panic lasts, or into a return and then
 * idle once it expires.
 */
using System.Collections;
using UnityEngine;
using FMODUnity;

public class DucklingNest : MonoBehaviour
{
    private enum DState
    {
        Idle,
        FlyingFlee,
        FlyingTravel,
        FlyingReturn
    }

    public float maxDelay = 1f;

    public GameObject activeGO;
    public GameObject inactiveGO;

    [SerializeField] private GameObject objectForSound;

    [Header("Active mode")]
    public RendererSpriteAnimation animIdle;
    public RendererSpriteAnimation animFlying;
    public Transform movablePivot;

    private float fleeSpeed;
    private float returnSpeed;
    private float travelSpeed;

    [Header("Flying parameters")]
    public AnimationCurve fleeCurve;
    public AnimationCurve returnCurve;
    public AnimationCurve travelCurve;

    public float minPanicDuration = 3;
    public float maxPanicDuration = 6;

    public bool NestIsOnTheLeft { get; private set; }

    public bool showInactiveDucklings;

    public float minfleeSpeed = 7;
    public float minreturnSpeed = 4f;
    public float mintravelSpeed = 7;
    public float maxfleeSpeed = 10;
    public float maxreturnSpeed = 5f;
    public float maxtravelSpeed = 9;

    /// <summary>
    /// Seconds of panic left; every ApplyPanic call rerolls it, so panicking mid-flight extends the
    /// trip instead of restarting it.
    /// </summary>
    private float panicCooldown;
    /// <summary>
    /// Leg length in seconds: distance between the two targets divided by the state's speed.
    /// </summary>
    private float expectedDuration;
    /// <summary>
    /// Seconds elapsed in the current leg, reset to zero by SetupFlyingParamenters.
    /// </summary>
    private float flyingETA;
    private AnimationCurve curCurve;
    private Transform nextTarget;
    private Transform previousTarget;
    private bool isTargetingLeft;
    private bool isActive;
    private DState curState = DState.Idle;

    [Header("Testing purposes")]
    [SerializeField] private Upgrade upgrade;
    private DucklingsPathContainer container;

    public void Initialize(Upgrade _upgrade, DucklingsPathContainer _pathContainer)
    {
        upgrade = _upgrade;
        container = _pathContainer;
        curState = DState.Idle;
        // Decided by the sign of the local x position, so a nest at x = 0 counts as on the right.
        NestIsOnTheLeft = transform.localPosition.x < 0;
        // The idle loop uses sprites 1 and 3, and the flying loop uses all four, so
        // ducklingSprites needs at least four entries.
        animIdle.sprites = new Sprite[2];
        animIdle.sprites[0] = upgrade.ducklingSprites[1];
        animIdle.sprites[1] = upgrade.ducklingSprites[3];
        animFlying.sprites = new Sprite[4];
        animFlying.sprites[0] = upgrade.ducklingSprites[0];
        animFlying.sprites[1] = upgrade.ducklingSprites[1];
        animFlying.sprites[2] = upgrade.ducklingSprites[2];
        animFlying.sprites[3] = upgrade.ducklingSprites[3];
        // Speeds are rolled once per Initialize, giving each duckling its own pace for the rest of
        // its life.
        fleeSpeed = Random.Range(minfleeSpeed, maxfleeSpeed);
        travelSpeed = Random.Range(mintravelSpeed, maxtravelSpeed);
        returnSpeed = Random.Range(minreturnSpeed, maxreturnSpeed);

        if(GameStateService.Instance.IsUpgradeUnlocked(upgrade.upgradeIndex))
        {
            StartCoroutine(Activate());
        }
        else
        {
            StartCoroutine(Deactivate());
        }
    }

    [EditorUtils.Button]
    public void ApplyPanic()
    {
        if (!isActive)
        {
            return;
        }

        panicCooldown = Random.Range(minPanicDuration, maxPanicDuration);
        // From Idle a flight starts now; mid-flight only the timer is refreshed, and Update reads
        // it when the leg ends.
        if (curState == DState.Idle)
        {
            StartFlying();
            return;
        }
    }

    private void Update()
    {
        float dt = Time.deltaTime;

        if (panicCooldown > 0)
        {
            panicCooldown -= dt;
        }

        if (curState != DState.Idle)
        {
            flyingETA += dt;
            // For example, a 6-unit leg at fleeSpeed 8 lasts 0.75 s. A zero-length leg also ends
            // on its first frame, because flyingETA is never negative, so the division below never
            // sees a zero duration.
            if (flyingETA >= expectedDuration)
            {
                // When panic has expired, a return leg ends in idle and any other leg turns into a
                // return from its current target. While panic lasts, a return leg restarts with a
                // flee from the nest, and other legs chain into travel toward a new random node.
                if (panicCooldown <= 0)
                {
                    if(curState == DState.FlyingReturn)
                    {
                        ReturnToIdle();
                        return;
                    }
                    SetupFlyingParamenters(DState.FlyingReturn, nextTarget, !isTargetingLeft);
                    return;
                }

                if(curState == DState.FlyingReturn)
                {
                    SetupFlyingParamenters(DState.FlyingFlee, transform, NestIsOnTheLeft);
                }
                else
                {
                    SetupFlyingParamenters(DState.FlyingTravel, nextTarget, !isTargetingLeft);
                }                
                return;
            }

            // For example, 0.3 s into a 0.75 s leg gives progress 0.4 before the curve reshapes
            // it. Vector3.Lerp clamps its factor to 0..1, so curve values outside that range pin
            // the pivot at an end point.
            float progress = flyingETA / expectedDuration;
            float curvedProgress = curCurve.Evaluate(progress);

            // The sprite is flipped whenever the leg heads toward larger x.
            animFlying.renderer.flipX = previousTarget.position.x < nextTarget.position.x;
            movablePivot.position = Vector3.Lerp(previousTarget.position, nextTarget.position, curvedProgress);
        }
    }

    private void ReturnToIdle()
    {
        curState = DState.Idle;
        // Snaps the pivot back onto the nest so idle always starts from the same spot.
        movablePivot.position = transform.position;
        animIdle.gameObject.SetActive(true);
        animFlying.gameObject.SetActive(false);
        animFlying.renderer.flipX = Random.value > 0.5f;
    }

    private void StartFlying()
    {
        if (curState != DState.Idle)
        {
            return;
        }
        SetupFlyingParamenters(DState.FlyingFlee, transform, NestIsOnTheLeft);
        animIdle.gameObject.SetActive(false);
        animFlying.gameObject.SetActive(true);
    }

    private void SetupFlyingParamenters(DState _toState, Transform _previousTarget, bool _isGoingLeft)
    {
        // Returns always aim at the nest itself; other legs pick any node, possibly the same one
        // as before.
        if(_toState == DState.FlyingReturn)
        {
            nextTarget = transform;
        }
        else
        {
            nextTarget = container.GetRandomNode();
        }
        
        previousTarget = _previousTarget;
        isTargetingLeft = _isGoingLeft;

        // The scare sound fires at the start of every leg, returns included.
        RuntimeManager.PlayOneShotAttached("event:/Gameplay/SFX/Characters/Duck/DucklingScare", objectForSound);

        switch (_toState)
        {
            case DState.FlyingFlee:
                expectedDuration = Vector3.Distance(previousTarget.position, nextTarget.position) / fleeSpeed;
                curCurve = fleeCurve;
                break;
            case DState.FlyingTravel:
                expectedDuration = Vector3.Distance(previousTarget.position, nextTarget.position) / travelSpeed;
                curCurve = travelCurve;
                break;
            case DState.FlyingReturn:
                expectedDuration = Vector3.Distance(previousTarget.position, nextTarget.position) / returnSpeed;
                curCurve = returnCurve;
                break;
        }

        flyingETA = 0f;
        curState = _toState;

    }

    private IEnumerator Activate()
    {
        // A random delay between 0 and maxDelay staggers ducklings so they do not all appear or
        // vanish on the same frame.
        float delay = Random.value * maxDelay;

        yield return new WaitForSeconds(delay);
        activeGO.SetActive(true);
        inactiveGO.SetActive(false);

        isActive = true;
        ReturnToIdle();
    }

    private IEnumerator Deactivate()
    {
        float delay = Random.value * maxDelay;

        yield return new WaitForSeconds(delay);
        activeGO.SetActive(false);
        // The inactive placeholder is shown only when showInactiveDucklings is set.
        inactiveGO.SetActive(showInactiveDucklings);

        isActive = false;
    }
}
