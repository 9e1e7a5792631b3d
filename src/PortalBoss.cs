/*
 * Runs a boss that patrols a loop of waypoints, turns toward the player and takes damage from
 * bullets, area hits, giga lasers and a light saber. Every hit goes through TakeDamage, which
 * applies a cooldown, lowers HP and plays a pain sound with a combo parameter. It also raises
 * speed, shakes the camera, recomputes the phase to switch spawners and checks for death. HP
 * events refresh the HP view and an FMOD health parameter. Die runs once, granting rewards, stats,
 * music changes and an achievement before destroying the boss. Awake resolves the FMOD parameter
 * ids that later setParameterByID calls use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using FMODUnity;
using FMOD.Studio;

public class PortalBoss : MonoBehaviour
{
    public BossHealth hpComponent; // HP Bar reference
    public HPView hpView;
    [Header("Variables to adjust")]
    public float highSpeed;
    public float lowSpeed;
    /// <summary>
    /// Minimum seconds between applied hits; hits inside this window are ignored by TakeDamage.
    /// </summary>
    public float damageCooldown;

    public GameObject deathEffect;
    public GameObject damageEffect;
    public GameObject enemySpawnee;
    public Transform DeathEffectTransform;

    [Header("Information")]
    public EnemyPortal Spawner;
    public bool dead;

    cameraShake cameraShaker;

    /// <summary>
    /// Time.time of the last applied hit, also read by bossScreamSFX to detect combos.
    /// </summary>
    public float lastDamage;
    public Transform SpawnerTransform;

    public int phase = 1;

    public Player player;

    private LightSaberDamageControl lightSaberDC;
    /// <summary>
    /// Read only in Awake, so changing it later does not affect the saber controller.
    /// </summary>
    public float lightSaberCooldown = 0.5f;

    public GameObject bossReward;

    public GameObject spawner1;
    public GameObject spawner2;
    public GameObject spawner3;

    [SerializeField] private EventReference bossDieSound;
    [SerializeField] private EventReference bossDieMusicCue;
    [SerializeField] private EventReference bossPainScreamSound;
    public GameObject objectForSound;
    public PARAMETER_ID PortalBossPresentYesOrNoID;
    public PARAMETER_ID PortalBossHealthPercentageID;
    public PARAMETER_ID BossDamageComboHitID;
    /// <summary>
    /// Combo parameter value: 15 for an isolated hit, then one lower for each hit that follows
    /// within a second.
    /// </summary>
    private float comboDamageForSound = 15;

    private const int defaultDamage = 1;

    private void Awake()
    {
        // Inicializa el controlador de daño en el lightsaber con el cooldown
        lightSaberDC = new LightSaberDamageControl(lightSaberCooldown);

        // Ids are resolved by name once here, so every later parameter change can go by id.
        RuntimeManager.StudioSystem.getParameterDescriptionByName("PortalBossPresentYesOrNo", out PARAMETER_DESCRIPTION parameterDescriptionPortalBossPresentYesOrNo);
        PortalBossPresentYesOrNoID = parameterDescriptionPortalBossPresentYesOrNo.id;

        RuntimeManager.StudioSystem.getParameterDescriptionByName("PortalBossHealthPercentage", out PARAMETER_DESCRIPTION parameterDescriptionPortalBossHealthPercentage);
        PortalBossHealthPercentageID = parameterDescriptionPortalBossHealthPercentage.id;

        RuntimeManager.StudioSystem.getParameterDescriptionByName("BossDamageComboHit", out PARAMETER_DESCRIPTION parameterDescriptionBossDamageComboHit);
        BossDamageComboHitID = parameterDescriptionBossDamageComboHit.id;
        _gigaLaserGUIDs = new List<int>();
    }

    private void Start()
    {
        cameraShaker = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<cameraShake>();
        player = FindObjectOfType<Player>();
        pauseMenu = FindObjectOfType<PauseMenu>();
        // The kill event also refreshes the view, so the bar and health parameter reach zero on
        // death.
        hpComponent.OnHPChanged.AddListener(RefreshHPView);
        hpComponent.OnKilled.AddListener(RefreshHPView);
        hpComponent.Initialize(JourneyProgressionService.Instance.Loop + 1);
        if (GameStateService.Instance.GetWorldItemStateWithID("world1").bossToken == 0)
        {
            PickupTrackerService.Instance.RegisterPickup(PickupTier.upgradeB1);
        }
    }

    // Update is called once per frame
    void Update()
    {
        float deltaTime = Time.deltaTime;
        // Flee moves at the moveSpeed chosen by the previous frame's RangeCheck.
        Flee();
        FacePlayer();
        RangeCheck();
        lightSaberDC.OnUpdate(deltaTime);
    }

    public void TakeDamage(int damage)
    {
        // For example, with damageCooldown 0.2 and a hit applied at 10.0 s, a hit at 10.1 s is
        // dropped and one at 10.25 s is applied.
        if ((Time.time - lastDamage) < damageCooldown)
        {
            return;
        }

        hpComponent.ApplyDamage(damage);
        // Called before lastDamage is updated, so the combo test measures the gap since the
        // previous applied hit.
        bossScreamSFX();
        lastDamage = Time.time;
        // Every applied hit speeds the boss up; after 10 hits lowSpeed is 0.2 and highSpeed 1.0
        // higher.
        lowSpeed += 0.02f;
        highSpeed += 0.1f;
        cameraShaker.shootShake();

        // The phase is set from the new HP before the death check runs.
        PhaseCheck();
        DeathCheck();
    }

    void Die()
    {
        // The flag keeps the death sequence from running twice when more damage arrives before the
        // boss is removed at the end of the frame.
        if (!dead)
        {
            player.ActivateGodMode();
            dead = true;
            GameStateService.Instance.BossKilled(1);
            GameStateService.Instance.EnemiesKilled(1);
            cameraShaker.explosionShake();
            Instantiate(deathEffect, DeathEffectTransform.position, Quaternion.identity);
            Instantiate(bossReward, DeathEffectTransform.position, Quaternion.identity);
            RuntimeManager.PlayOneShotAttached(bossDieSound, objectForSound);
            RuntimeManager.PlayOneShot(bossDieMusicCue);   //Portal Boss die music one-shot
            TimeMachine.bossDead = true;
            RuntimeManager.StudioSystem.setParameterByID(PortalBossPresentYesOrNoID, 0, false);
            RuntimeManager.StudioSystem.setParameterByID(MusicManagerNEW.Instance.MusicTypeParamID, 6, false);
            FrameStopManager.StopFrameEffect(FrameStopManager.bossDeathStopParams);
            AchievementsService.Instance.UnlockAchievement(AchievementsConstants.EL_ALICANTERONTE);
            Destroy(gameObject);
        }
    }

    private void RefreshHPView()
    {
        // The health parameter runs 0 to 100, while the view takes the 0 to 1 value.
        RuntimeManager.StudioSystem.setParameterByID(PortalBossHealthPercentageID, hpComponent.NormalizedHP * 100f, false);
        hpView.RefreshHP(hpComponent.NormalizedHP);
    }

    void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.CompareTag("Bullet"))
        {
            // Bullets without a BulletScript deal the default of 1.
            int damage = defaultDamage;
            BulletScript DamageTypeScript = other.gameObject.GetComponent<BulletScript>();
            if (DamageTypeScript != null)
            {
                damage = DamageTypeScript.damage;
            }
            // Effects spawn and the bullet is destroyed even when the damage cooldown makes
            // TakeDamage ignore the hit.
            Instantiate(damageEffect, other.transform.position, Quaternion.identity);
            Instantiate(enemySpawnee, other.transform.position, Quaternion.identity);
            Destroy(other.gameObject);
            TakeDamage(damage);
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("DiscoBallTrigger"))
        {
            TakeDamage(defaultDamage);
            Instantiate(damageEffect, transform.position, Quaternion.identity);
            Instantiate(enemySpawnee, other.transform.position, Quaternion.identity);
        }

        else if (other.gameObject.CompareTag("ExplosionNoChain"))
        {
            TakeDamage(defaultDamage);
            Instantiate(damageEffect, transform.position, Quaternion.identity);
            Instantiate(enemySpawnee, other.transform.position, Quaternion.identity);
        }

        else if (other.gameObject.CompareTag("RiftSlasher"))
        {
            TakeDamage(defaultDamage);
            Instantiate(damageEffect, transform.position, Quaternion.identity);
            Instantiate(enemySpawnee, other.transform.position, Quaternion.identity);
        }

        else if (other.gameObject.CompareTag(TagsConstants.BULLET_GIGA_LASER_TAG))
        {
            // Each giga laser transform damages the boss at most once, however many times its
            // trigger re-enters; the list is never cleared.
            int trId = other.transform.GetInstanceID();
            if (_gigaLaserGUIDs.Contains(trId))
            {
                return;
            }

            _gigaLaserGUIDs.Add(trId);
            int damage = defaultDamage;
            BulletScript DamageTypeScript = other.gameObject.GetComponent<BulletScript>();
            if (DamageTypeScript != null)
            {
                damage = DamageTypeScript.damage;
            }

            Instantiate(damageEffect, other.transform.position, Quaternion.identity);
            Instantiate(enemySpawnee, other.transform.position, Quaternion.identity);
            TakeDamage(damage);
        }

        else if (other.gameObject.CompareTag(TagsConstants.LIGHT_SABER_TAG))
        {
            // Entering deals one hit at once; repeat hits while the saber stays inside depend on
            // lightSaberDC.OnStay.
            lightSaberDC.OnEnter();
            TakeDamage(defaultDamage);
        }
    }

    public void OnTriggerStay2D(Collider2D other)
    {
        if (other.gameObject.CompareTag(TagsConstants.LIGHT_SABER_TAG))
        {
            if (lightSaberDC.OnStay())
            {
                TakeDamage(defaultDamage);
            }

            return;
        }
    }

    public void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.CompareTag(TagsConstants.LIGHT_SABER_TAG))
        {
            lightSaberDC.OnExit();
        }
    }

    public bool playerIsInRange;
    private float distanceFromPlayer;
    public float range;
    public float moveSpeed;
    private int currentWaypointIndex;
    public GameObject[] waypoints;

    public void RangeCheck()
    {
        distanceFromPlayer = Vector2.Distance(transform.position, player.transform.position);

        // The player counts as in range when close or far: with range 8, a distance of 5 or 30
        // uses highSpeed and 15 uses lowSpeed.
        if (distanceFromPlayer < range || distanceFromPlayer > 25)
        {
            playerIsInRange = true;
            moveSpeed = highSpeed;
        }
        else
        {
            playerIsInRange = false;
            moveSpeed = lowSpeed;
        }
    }

    public void FacePlayer()
    {
        if (player != null)
        {
            Vector3 playerPosition = player.transform.position;
            Vector3 currentPosition = transform.position;

            // Obtener la dirección hacia el jugador
            Vector3 directionToPlayer = playerPosition - currentPosition;

            // Si el jugador está a la derecha, voltear el sprite
            if (directionToPlayer.x > 0)
            {
                // This replaces the whole scale with unit size, mirrored on x.
                transform.localScale = new Vector3(-1, 1, 1); // Mirar a la derecha
            }
            else
            {
                transform.localScale = new Vector3(1, 1, 1); // Mirar a la izquierda
            }
        }
    }

    public void Flee()
    {
        // After the last waypoint is reached, the next frame resets the index to 0 without moving;
        // with no waypoints the boss stays put.
        if (currentWaypointIndex < waypoints.Length)
        {
            Vector3 targetPosition = waypoints[currentWaypointIndex].transform.position;
            transform.position = Vector3.MoveTowards(transform.position, targetPosition, moveSpeed * Time.deltaTime);

            // Si el objeto llega al punto actual, avanza al siguiente waypoint
            if (Vector3.Distance(transform.position, targetPosition) < 0.01f)
            {
                currentWaypointIndex++;
            }
        }
        else
        {
            currentWaypointIndex = 0;
        }
    }

    public void DeathCheck()
    {
        if (hpComponent.IsDead)
        {
            Die();
        }
    }

    public void PhaseCheck()
    {
        // For example, HP at 0.5 gives phase 2 and only spawner2 runs; HP at 0.05 gives phase 4
        // with spawners 1 and 3.
        phase = GetPhase(hpComponent.NormalizedHP);
        spawner1.SetActive(phase == 1 || phase == 4);
        spawner2.SetActive(phase == 2);
        spawner3.SetActive(phase == 3 || phase == 4);
    }

    private int GetPhase(float _value)
    {
        // Boundaries belong to the lower phase: exactly 0.66 gives 2, 0.33 gives 3 and 0.1 gives
        // 4.
        if (_value <= 0.1f)
        {
            return 4;
        }
        if (_value <= 0.33f)
        {
            return 3;
        }
        if (_value <= 0.66f)
        {
            return 2;
        }
        return 1;
    }
    private void bossScreamSFX()
    {
        // A gap of a second or more restarts the combo at 15; quicker hits lower it one per hit,
        // with no floor, for example 15, 14, 13.
        if((Time.time - lastDamage) >= 1) // para ver si he recibido el siguiente golpe antes de que haya pasado 1 segundo, y por lo tanto ha sido un combo.
        {
            comboDamageForSound = 15; // reseteamos el combo a 15.
            RuntimeManager.StudioSystem.setParameterByID(BossDamageComboHitID, comboDamageForSound);
            RuntimeManager.PlayOneShotAttached(bossPainScreamSound, objectForSound);
        }
        else // sigue el combo, otro golpe en menos de 1 seg.
        {
            RuntimeManager.PlayOneShotAttached(bossPainScreamSound, objectForSound);
            comboDamageForSound--;
            RuntimeManager.StudioSystem.setParameterByID(BossDamageComboHitID, comboDamageForSound);
        }
    }

    // Pausing Stuff ----------------------------------------------------------------------------
    private List<int> _gigaLaserGUIDs;
    private PauseMenu pauseMenu;
}
