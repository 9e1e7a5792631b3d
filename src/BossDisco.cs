/*
 * Runs a boss fight that switches between an armored phase and a vulnerable phase, which
 * BecomeVulnerable starts. In the armored phase the boss spawns eggs through a portal and bites on
 * a timer. During the vulnerable phase Update counts a recovery timer down, then reopens and
 * respawns the beak when the timer runs out or when more than 200 raw damage builds up. Every
 * collision and trigger hit goes through TakeDamage, which throttles hits, scales them and passes
 * them to BossHealth, whose events drive the HP view and an FMOD parameter. Die acts only once,
 * then destroys the boss.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using UnityEngine.Events;

public class BossDisco : MonoBehaviour
{

    /// <summary>
    /// Start subscribes to its HP-changed and killed events, and TakeDamage reads IsDead after each
    /// hit it accepts.
    /// </summary>
    public BossHealth hpComponent;
    public HPView hpView;
    [Header("Variables to adjust")]
    public int normalDamageTaken;
    public int criticalDamageTaken;
    /// <summary>
    /// Minimum number of seconds between accepted hits, measured against lastDamage.
    /// </summary>
    public float damageCooldown;
    /// <summary>
    /// Length of the vulnerable window, copied into recoveryTimer at Start and at each reset.
    /// </summary>
    public float recoveryTime;
    /// <summary>
    /// Used as both the first delay and the repeat period for SpawnEgg.
    /// </summary>
    public float eggSpawnRate;
    public float biteAttackCooldown;
    public GameObject deathEffect;
    public GameObject damageEffect;
    public Transform DeathEffectTransform;
    public Transform transformEyeAux;
    [Header("Information")]
    public EnemyPortal spawner;
    public float recoveryTimer;
    public Animator animator;
    public bool dead = false;
    private cameraShake cameraShaker;
    public GameObject bossReward;
    /// <summary>
    /// Time.time of the last hit that TakeDamage accepted.
    /// </summary>
    public float lastDamage;
    public Transform eggSpawnTransform;
    public GameObject breakableBeak;
    public BossDiscoBeak bossDiscoBeak;
    /// <summary>
    /// Also passed as the critical flag for bullet, laser and saber hits, so those use
    /// criticalDamageTaken only while the boss is vulnerable.
    /// </summary>
    public bool vulnerable;
    /// <summary>
    /// Only the end of BiteCooldown sets this true, and Update clears it every frame while the boss
    /// is vulnerable.
    /// </summary>
    public bool readyToBite;
    public Player player;
    /// <summary>
    /// Sums unmultiplied damage taken while vulnerable, and a total over 200 forces the beak to
    /// reset.
    /// </summary>
    public int damageTakenInThisWindow = 0;

    [SerializeField] private FMODUnity.EventReference bossDieSound;
    [SerializeField] private FMODUnity.EventReference bossDieMusicCue;
    [SerializeField] private FMODUnity.EventReference bossPainScreamSound;
    [SerializeField] private FMODUnity.EventReference bossAttackSound;
    /// <summary>
    /// Starts at 15 and drops by one on each vulnerable hit, so after three hits the combo
    /// parameter reads 12; RespawnBeak sets it back to 15.
    /// </summary>
    private float comboDamageForSound = 15;

    public GameObject objectForSound;

    public FMOD.Studio.PARAMETER_ID DiscoBossHealthParamID;
    public FMOD.Studio.PARAMETER_ID BossDamageComboHitID;

    /// <summary>
    /// Used when a bullet has no BulletScript, and for hits identified by tag alone.
    /// </summary>
    private const int defaultDamage = 1;

    public float lightSaberCooldown = 0.5f;
    private LightSaberDamageControl lightSaberDC;

    private void Awake()
    {
        // Built once from lightSaberCooldown, so changing that field later does not affect the
        // saber pacing.
        lightSaberDC = new LightSaberDamageControl(lightSaberCooldown);
        FMOD.Studio.PARAMETER_DESCRIPTION healthParam;
        // Looks the FMOD parameters up by name once, so later updates can set them by ID.
        RuntimeManager.StudioSystem.getParameterDescriptionByName("DiscoBossHealth", out healthParam);
        DiscoBossHealthParamID = healthParam.id;
        FMOD.Studio.PARAMETER_DESCRIPTION comboHitParam;
        RuntimeManager.StudioSystem.getParameterDescriptionByName("BossDamageComboHit", out comboHitParam);
        BossDamageComboHitID = comboHitParam.id;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Clears the static flag for this fight, and Die sets it back to true.
        TimeMachine.bossDead = false;
        player = FindObjectOfType<Player>();
        cameraShaker = FindObjectOfType<cameraShake>();
        // SpawnEgg repeats every eggSpawnRate seconds from here; BecomeVulnerable restarts it.
        InvokeRepeating("SpawnEgg", eggSpawnRate, eggSpawnRate);
        recoveryTimer = recoveryTime;
        // Holds back the first bite for biteAttackCooldown seconds.
        StartCoroutine(BiteCooldown());

        // Both events go to RefreshHPView, so the killing hit also updates the bar and the music
        // parameter.
        hpComponent.OnHPChanged.AddListener(RefreshHPView);
        hpComponent.OnKilled.AddListener(RefreshHPView);
        // The value grows by 0.3 for each loop: loop 0 gives 1 and loop 2 gives 1.6.
        hpComponent.Initialize(1 + JourneyProgressionService.Instance.Loop * 0.3f);

        // Registers the upgradeB2 pickup only when the world2 boss token is 0.
        if(GameStateService.Instance.GetWorldItemStateWithID("world2").bossToken == 0)
        {
            PickupTrackerService.Instance.RegisterPickup(PickupTier.upgradeB2);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // De forma de segundos
        float deltaTime = Time.deltaTime;

        hpView.UpdateVulnerableMode(vulnerable);

        //Reseteo del decanso con daño maximo
        //Tambien lo reseteo si me hacen 200 de daño sin romper el pico. Asi esta claro!
        if ((vulnerable && recoveryTimer <= 0) || damageTakenInThisWindow > 200)
        {
            // Reached when the timer runs out or past 200 damage, so 201 damage resets even with
            // time left; RespawnBeak also restarts the bite cooldown.
            damageTakenInThisWindow = 0;
            animator.SetTrigger("OpenBeak");
            RespawnBeak();
            recoveryTimer = recoveryTime;
        }
        //Cooldown de daño si esta en ventana vulnerable
        if (vulnerable)
        {
            // The reset check runs before this decrement, so a timer that reaches zero is acted on
            // in the next frame.
            recoveryTimer -= deltaTime;
            // Clearing this every frame stops a finished cooldown from causing a bite while the
            // boss is vulnerable.
            readyToBite = false;
        }
        //Ataque si no esta en ventana vulnerable
        if (!vulnerable && readyToBite)
        {
            // BiteAttack clears readyToBite at once, so only one bite happens per cooldown.
            BiteAttack();
        }
        lightSaberDC.OnUpdate(deltaTime);
    }

    public void TakeDamage(int damage, bool _critical = false)
    {
        // With a damageCooldown of 0.2, a hit at 1.1 s that follows one at 1.0 s is ignored
        // completely.
        if (Time.time - lastDamage < damageCooldown) return;

        cameraShaker.shootShake();

        if (vulnerable)
        {
            // The scream and the combo parameter respond only to hits taken while vulnerable.
            RuntimeManager.PlayOneShotAttached(bossPainScreamSound, objectForSound);
            comboDamageForSound--;
            RuntimeManager.StudioSystem.setParameterByID(BossDamageComboHitID, comboDamageForSound);
        }
        if (_critical)
        {
            hpComponent.ApplyDamage(damage * criticalDamageTaken);
        }
        else
        {
            hpComponent.ApplyDamage(damage * normalDamageTaken);
        }
        if (vulnerable)
        {
            // Adds the raw damage before the multiplier, so the 200 threshold counts hits and not
            // scaled health loss.
            damageTakenInThisWindow = damageTakenInThisWindow + damage;
        }
        // Updated only for accepted hits, so ignored hits do not extend the throttle.
        lastDamage = Time.time;
        if (hpComponent.IsDead)
        {
            Die();
        }
    }

    private void Die()
    {
        // The dead flag keeps a second hit that arrives before destruction from granting another
        // reward or death sequence.
        if (!dead)
        {
            player.ActivateGodMode();
            dead = true;

            cameraShaker.explosionShake();

            Instantiate(deathEffect, DeathEffectTransform.position, Quaternion.identity);
            Instantiate(bossReward, DeathEffectTransform.position, Quaternion.identity);

            RuntimeManager.PlayOneShotAttached(bossDieSound, objectForSound);
            RuntimeManager.PlayOneShot(bossDieMusicCue);

            // Records one boss kill and one enemy kill in the saved game state.
            GameStateService.Instance.BossKilled(1);
            GameStateService.Instance.EnemiesKilled(1);

            TimeMachine.bossDead = true;
            // Switches the music to its boss-killed state.
            RuntimeManager.StudioSystem.setParameterByName("DiscoBossPresentYesNo", 0);
            RuntimeManager.StudioSystem.setParameterByID(MusicManagerNEW.Instance.MusicTypeParamID, (int)MusicTypes.DISCO_BOSS_KILL);
            FrameStopManager.StopFrameEffect(FrameStopManager.bossDeathStopParams);

            AchievementsService.Instance.UnlockAchievement(AchievementsConstants.EL_REY_PATOTECA);

            Destroy(gameObject);

        }
    }

    void RefreshHPView()
    {
        // Scales health by 100 for FMOD, so 0.25 sends 25.
        RuntimeManager.StudioSystem.setParameterByID(DiscoBossHealthParamID, hpComponent.NormalizedHP*100);
        hpView.RefreshHP(hpComponent.NormalizedHP);
    }

    public void SpawnEgg()
    {
        // The spawner coroutine runs on this component, so destroying the boss stops it.
        StartCoroutine(spawner.SpawnObject());
    }

    public void RespawnBeak()
    {
        bossDiscoBeak.Refresh();
        comboDamageForSound = 15;
        StartCoroutine("BiteCooldown");
    }

    public void BecomeVulnerable()
    {
        // Cancelling and reinvoking restarts the egg timer, so the next egg comes a full
        // eggSpawnRate after the boss becomes vulnerable.
        animator.SetTrigger("BecomeVulnerable");
        vulnerable = true;
        CancelInvoke("SpawnEgg");
        InvokeRepeating("SpawnEgg", eggSpawnRate, eggSpawnRate);
    }

    public void BiteAttack()
    {
        readyToBite = false;
        animator.SetTrigger("OpenBeak");
        RuntimeManager.PlayOneShotAttached(bossAttackSound, objectForSound);
        StartCoroutine("BiteCooldown");
    }

    public IEnumerator BiteCooldown()
    {
        readyToBite = false;
        yield return new WaitForSeconds(biteAttackCooldown);
        readyToBite = true;
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        // Regular bullets are destroyed on contact and leave the effect where they hit.
        if (other.gameObject.CompareTag("Bullet"))
        {
            int BulletDamage = defaultDamage; // Default damage

            // Try to get the BulletScript component
            BulletScript bulletScript = other.gameObject.GetComponent<BulletScript>();
            if (bulletScript != null)
            {
                // If the component exists, use its damage value
                BulletDamage = bulletScript.damage;
            }

            Instantiate(damageEffect, other.transform.position, Quaternion.identity);
            Destroy(other.gameObject);
            TakeDamage(BulletDamage, vulnerable);
        }
        else if (other.gameObject.CompareTag("BulletGigaLaser"))
        {
            int BulletDamage = defaultDamage; // Default damage

            // Try to get the BulletScript component
            BulletScript bulletScript = other.gameObject.GetComponent<BulletScript>();
            if (bulletScript != null)
            {
                // If the component exists, use its damage value
                BulletDamage = bulletScript.damage;
            }

            Instantiate(damageEffect, transformEyeAux.position, Quaternion.identity);
            TakeDamage(BulletDamage, vulnerable);
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Disco ball, explosion and rift hits are always critical, whether or not the boss is
        // vulnerable.
        if (other.gameObject.CompareTag("DiscoBallTrigger"))
        {
            TakeDamage(defaultDamage, true);
            Instantiate(damageEffect, transform.position, Quaternion.identity);
        }
        else if (other.gameObject.CompareTag("ExplosionNoChain"))
        {
            TakeDamage(defaultDamage, true);
            Instantiate(damageEffect, transform.position, Quaternion.identity);
        }
        else if (other.gameObject.CompareTag("RiftSlasher"))
        {
            TakeDamage(defaultDamage, true);
            Instantiate(damageEffect, transform.position, Quaternion.identity);
        }
        else if (other.gameObject.CompareTag(TagsConstants.BULLET_GIGA_LASER_TAG))
        {
            int BulletDamage = defaultDamage; // Default damage

            // Try to get the BulletScript component
            BulletScript bulletScript = other.gameObject.GetComponent<BulletScript>();
            if (bulletScript != null)
            {
                // If the component exists, use its damage value
                BulletDamage = bulletScript.damage;
            }

            Instantiate(damageEffect, other.transform.position, Quaternion.identity);
            TakeDamage(BulletDamage, vulnerable);
        }
        else if (other.gameObject.CompareTag(TagsConstants.LIGHT_SABER_TAG))
        {
            // The saber deals damage as soon as it enters, and after that OnTriggerStay2D deals
            // damage only when the controller allows it.
            lightSaberDC.OnEnter();
            TakeDamage(defaultDamage, vulnerable);
        }
    }

    public void OnTriggerStay2D(Collider2D other)
    {
        if (other.gameObject.CompareTag(TagsConstants.LIGHT_SABER_TAG))
        {
            if (lightSaberDC.OnStay())
            {
                TakeDamage(defaultDamage, vulnerable);
            }
        }
    }

    public void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.CompareTag(TagsConstants.LIGHT_SABER_TAG))
        {
            // Tells the controller the saber has left, which ends the stay damage.
            lightSaberDC.OnExit();
        }
    }
}
