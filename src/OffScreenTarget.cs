using UnityEngine;
using System.Collections;
using FMODUnity;

/// <summary>
/// Manages the display and logic of off-screen targets for the player.
/// Includes methods for initialization, particle effects, and state management.
/// </summary>
public class OffScreenTarget : SingletonAsComponent<OffScreenTarget>
{
    /// <summary>
    /// Singleton instance for global access.
    /// </summary>
    public static OffScreenTarget Instance
    {
        // Backed by the _Instance field of SingletonAsComponent.
        get => _Instance;
    }


    #region variables
    /* Public */
    [SerializeField]
    private float offset = 1;
    /// <summary>
    /// Mirrors the particles horizontally when the clamped marker sits in the left half of the
    /// view.
    /// </summary>
    private Vector3 leftscale = new Vector3(-1, 1, 1); 
    
    public Targets duckTarget;
    public Targets portalTarget;

    /// <summary>
    /// Viewport bounds, 0 to 1, that keep the marker inside the screen edges even when its target
    /// is off-screen.
    /// </summary>
    public float xminValue = 0.01f;
    public float xmaxValue = 0.96f;

    public float yminValue = 0.01f;
    public float ymaxValue = 0.96f;

    /* Private */
    private Camera mainCamera;

    private Targets currentTarget;

    [SerializeField]
    private float timeSinceLastParticlePlay;

    private bool isSurvivalMode;

    private Player player;
    private int world;
    private bool isBossLevel;
    #endregion

    #region Unity Functions

    private void Awake()
    {
        // Survives scene loads, so Initialize must run in each scene to find the player, camera
        // and targets again.
        DontDestroyOnLoad(gameObject);
    }

    private Vector3 v3Screen;
    /// <summary>
    /// Bumped for every first-play coroutine, so only the latest one plays; being a byte it wraps
    /// after 256 starts.
    /// </summary>
    private byte delayKey;


    /// <summary>
    /// Initializes off-screen targets, finding and assigning objects for tracking.
    /// </summary>
    public void Initialize()
    {
        player = FindObjectOfType<Player>();
        isSurvivalMode = player.isSurvivalMode;   

        Duck duckScene = FindObjectOfType<Duck>(true);
        world = JourneyProgressionService.Instance.WorldIdentifier;

        // A scene with an HPView counts as a boss level.
        HPView hpViewScene = FindObjectOfType<HPView>(true);
        if (hpViewScene)
        {
            isBossLevel = true;
        }
        else
        {
            isBossLevel = false;
        }

        if (duckScene != null)
        {
            duckTarget.target = duckScene.gameObject;

        }
            
        
        // Null when no object carries the "TimeMachine" tag; ValidateTarget then shows nothing.
        portalTarget.target = GameObject.FindGameObjectWithTag("TimeMachine");
        
        // Does not clear currentTarget; Reset does that.
        ResetValues();
        mainCamera = Camera.main;

        if(duckTarget != null)
        {
            // In world 2, and in world 3 outside boss levels, the duck is not tracked from the
            // start; SetDuckTarget can start it later.
            if(world == 2)
            {
                return;
            }

            if(world == 3 && !isBossLevel)
            {
                return;
            }

            currentTarget = duckTarget;
            currentTarget.playFirstTime = false;

        }
    }

    /// <summary>
    /// Resets target data to default state.
    /// </summary>
    private void ResetValues()
    {
        duckTarget.obtained = false;
        portalTarget.obtained = false;
        duckTarget.playFirstTime = false;
        portalTarget.playFirstTime = false;
        timeSinceLastParticlePlay = 0;
    }

    /// <summary>
    /// Validates current target state and triggers particle effects if necessary.
    /// </summary>
    void Update()
    {
        // Survival mode never shows target hints.
        if(!isSurvivalMode)
        ValidateTarget();
    }

    private void ValidateTarget()
    {
        if (currentTarget == null || currentTarget.target == null)
        {
            return;
        }
        // The timer only advances while a target with an object exists.
        timeSinceLastParticlePlay += Time.deltaTime;
        PlayParticlesOnTarget();
    }

    #endregion

    public void SetDuckTarget()
    {
        // Needs an active Duck in the scene, unlike Initialize, which also searches inactive
        // objects.
        Duck duckScene = FindObjectOfType<Duck>();
        duckTarget.target = duckScene.gameObject;

        currentTarget = duckTarget;
        currentTarget.playFirstTime = false;
    }


    /// <summary>
    /// Handles particle effect behavior and positioning logic for the current target.
    /// </summary>
    private void PlayParticlesOnTarget()
    {
        AdjustParticlePositionToViewport();

        // The first showing waits waitFirstTime in a coroutine; later showings use the waitTime
        // check below.
        if (!currentTarget.playFirstTime)
        {
            StartCoroutine(PlayParticlesFirstTime(++delayKey));
            currentTarget.playFirstTime = true;
        }

        // Replays only after the previous burst has finished and waitTime has passed since it
        // started. With waitTime 5, the hint repeats about every 5 s until the target is obtained.
        if (!currentTarget.targetParticles.isPlaying && !currentTarget.obtained && timeSinceLastParticlePlay >= currentTarget.waitTime)
        {
            PlayParticles();
        }

    }

    /// <summary>
    /// Coroutine that delays playing particles for the first time.
    /// </summary>
    /// <param name="_key">Unique key for validating the coroutine context.</param>
    private IEnumerator PlayParticlesFirstTime(byte _key)
    {
        // Scaled time, so the delay does not run down while Time.timeScale is 0.
        yield return new WaitForSeconds(currentTarget.waitFirstTime);
        if (_key == delayKey)
        {
            PlayParticles();
        }
        
        // On world 3 boss levels the duck hint is shown once and cleared 3 s later, unless the
        // target has moved on by then.
        if (world == 3 && isBossLevel && currentTarget == duckTarget)
        {
            yield return new WaitForSeconds(3);
            if (currentTarget == duckTarget)
            {
                currentTarget = null;
            }
        }
    }

    /// <summary>
    /// Plays the particle system and applies a left-side scaling if necessary.
    /// </summary>
    private void PlayParticles()
    {
        if (currentTarget == null || currentTarget.targetParticles == null)
        {
            return;
        }
        // Uses the viewport position from the last AdjustParticlePositionToViewport call; x below
        // 0.5 is the left half.
        currentTarget.targetParticles.transform.localScale = v3Screen.x < 0.5f ? leftscale : Vector3.one;

        currentTarget.targetParticles.Play();
        playSoundEffect();
        timeSinceLastParticlePlay = 0;
    }

    /// <summary>
    /// Adjusts the position of the particle system to align with the viewport.
    /// </summary>
    private void AdjustParticlePositionToViewport()
    {
        Vector3 pos = currentTarget.target.transform.position;
        // offset lifts the marker above the target's pivot.
        Vector3 position = new Vector3(pos.x, pos.y + offset, pos.z);
        v3Screen = mainCamera.WorldToViewportPoint(position);
        // Example: a target at viewport x 1.4 is drawn at x 0.96, on the right edge. z is kept so
        // the point maps back to the same depth.
        v3Screen.x = Mathf.Clamp(v3Screen.x, xminValue, xmaxValue);
        v3Screen.y = Mathf.Clamp(v3Screen.y, yminValue, ymaxValue);
        currentTarget.targetParticles.transform.position = mainCamera.ViewportToWorldPoint(v3Screen);
    }

    /// <summary>
    /// Marks the duck target as obtained and transitions to the next target.
    /// </summary>
    public void MarkDuckTargetAsComplete()
    {
        duckTarget.obtained = true;
        // The duck hint stops at once and the portal hint takes over after ChangeTarget's delay.
        StartCoroutine(ChangeTarget(portalTarget));
    }

    /// <summary>
    /// Marks the portal target as obtained and clears the current target.
    /// </summary>
    public void MarkPortalTargetAsComplete()
    {
        portalTarget.obtained = true;
        // A null target ends all hints.
        StartCoroutine(ChangeTarget(null));
    }

    /// <summary>
    /// Resets the off-screen target system, stopping particles and clearing the current target.
    /// </summary>
    public void Reset()
    {
        if (currentTarget != null && currentTarget.targetParticles != null)
        {
            currentTarget.targetParticles.Stop();
        }
        
        currentTarget = null;
    }


    private IEnumerator ChangeTarget(Targets _target)
    {
        if (currentTarget != null && currentTarget.targetParticles != null)
        {
            currentTarget.targetParticles.Stop();
            currentTarget.targetParticles.Clear();
        }
        // Scaled time, so the switch waits while the game is paused.
        yield return new WaitForSeconds(0.5f);
        currentTarget = _target;
    }

    private void playSoundEffect()
    {
         // Attached to the target so the sound follows it. pathSoundEffect is an FMOD event path.
         RuntimeManager.PlayOneShotAttached(currentTarget.pathSoundEffect, currentTarget.target);
    }
}
