/*
 * Base behaviour for a pathfinding enemy. In Start it registers itself with the level's
 * EnemyCounter and the bullet count, takes hits from collisions and triggers through TakeDamage,
 * and on death reverses those counts, rolls drops and destroys itself. Death comes from Die, from
 * a delayed chain explosion, or from Update whenever the time machine is charged or the boss is
 * dead. An idle sound plays only while the player is near and SFXSeatsManager grants a seat, and
 * it is released when the player leaves range or the enemy is destroyed. In world 3 the path
 * target can be redirected to a PrilavelParaducksIAObject through its OnAIActive event, and
 * subclasses hook in through CustomAwake, CustomStart and the virtual members.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public class Enemy : MonoBehaviour
{
	public int health = 100;
	/// <summary>
	/// Upper bound applied after every hit that gets past the cooldown; any health above it is
	/// clamped down, so negative damage cannot raise health beyond it.
	/// </summary>
	public int maxHealth = 1;
	/// <summary>
	/// Seconds after the last positive hit during which further TakeDamage calls are ignored; with
	/// 0.1, a hit at 5.00 lands, one at 5.05 is dropped and one at 5.11 lands.
	/// </summary>
	public float damageCooldown = 0.1f;
	public float lightSaberCooldown = 0.5f;

	[Space(8)]
	public float lastDamage;

	/// <summary>
	/// Captured from AIPath in Start; ActivatePathFinding restores maxSpeed to this after a black
	/// hole has slowed the enemy.
	/// </summary>
	public float initialMaxSpeed;
	public float initialMaxAcceleration;

	public float chainDelay;
	/// <summary>
	/// Chance per thousand, because DropOnDeath rolls 0 to 1000; a value of 50 gives a 5% heart
	/// drop.
	/// </summary>
	public float chanceToDropLife;
	/// <summary>
	/// Multiplied by the PocketDucky upgrade stack in SpawnPocketDuckChance.
	/// </summary>
	public float basechanceToDropPocketDucky;

	/// <summary>
	/// Squared distance, so IsCloseToPlayer can compare it with sqrMagnitude without a square root.
	/// </summary>
	[SerializeField] private float sqrPlayerRadius = 100.0f; // ~10 units

	[Space(8)]
	public bool dropKronobit;

	public bool EnemyCloudy;
	public bool cagedDuck;

	public bool WaitOneSecondToTakeDamage;
	/// <summary>
	/// Gate checked first in TakeDamage; Start sets it, and WaitToTakeDamage sets it after the
	/// delay when WaitOneSecondToTakeDamage is on.
	/// </summary>
	private bool readyToTakeDamage;

	public bool lavaResistent;

	public bool enemyIsFacingRight;

	public bool detroyGigaLasersOnImpact;

	public bool shieldIsActive;

	public bool insideTimeMachineSoulRange;
	/// <summary>
	/// Guards Die and the chain kill so the death bookkeeping runs only once, even though Update
	/// can call Die every frame.
	/// </summary>
	public bool dead;

	public bool alwaysInstantiateDeathEffect;

	const int defaultDamage = 1;

	[Space(10)]
	[Header("Objects References")]
	public AIPath aiPath;
	public AIDestinationSetter aiDestinationSetter;
	public cameraShake cameraShaker;
	public EnemyCounter enemyCounter;
	public GameObject deathEffect;
	public GameObject chainExplosion;
	public GameObject extraLifeGameObject;
	public GameObject demonEggGameObject;
	public GameObject shield;
	public GameObject shieldParticles;
	public GameObject blackHole;
	public GameObject cloudPlatform;
	public GameObject pocketDuck;
	public GameObject kronosObject;
	GameObject player;

	[SerializeField] private GameObject objectForSound;
	[SerializeField] private FMODUnity.EventReference enemyIdleSound;
	public FMOD.Studio.EventInstance enemyIdleSoundInstance;
	private bool isEnemyIdleSoundPlaying = false;

	[Space(8)]
	public TimeMachine timeMachine;
	[Space(8)]
	[Tooltip("Assign reference if the enemy has a parent, to destroy it when it has no more children.")]
	public EnemyParent enemiesContainer;

	LightSaberDamageControl lightSaberDC;

	private void Awake () {
		// Built before CustomAwake so subclasses can rely on it; it takes the cooldown value held
		// at Awake time.
		lightSaberDC = new LightSaberDamageControl(lightSaberCooldown);
		CustomAwake();
	}

	public void Start()
	{
		initialMaxSpeed = GetComponent<AIPath>().maxSpeed;
		initialMaxAcceleration = GetComponent<AIPath>().maxAcceleration;
		
		dead = false;
		cameraShaker = GameObject.FindGameObjectWithTag(TagsConstants.MAIN_CAMERA_TAG).GetComponent<cameraShake>();
		enemyCounter = GameObject.Find("LevelLoader").GetComponent<EnemyCounter>();
		// Each enemy adds one to the counter and three bullets here; both death paths subtract the
		// same amounts.
		enemyCounter.CountEnemies(1);
		insideTimeMachineSoulRange = false;
		bulletCounter.addBullets(3);
		player = GameObject.FindGameObjectWithTag("Player");
		
		// settings
		drAI = FindObjectOfType<PrilavelParaducksIAObject>();
		isWorld3 = JourneyProgressionService.Instance.WorldIdentifier == 3;

		// Redirects only when all three hold. prevDestination keeps the original target for
		// ChangeDestinationSetter to restore, and setterSuscribe tells OnDestroy to unsubscribe.
		if (isWorld3 && aiDestinationSetter != null && drAI != null)
		{
			prevDestination = aiDestinationSetter.target;
			drIATransform = drAI.gameObject.transform;
			drAI.OnAIActive += ChangeDestinationSetter;
			setterSuscribe = true;
			// Covers an AI that is already initialised when this enemy starts: the target switches
			// now instead of waiting for the event.
			if (drAI.init)
			{
				aiDestinationSetter.target = drIATransform;
				IAActive = true;
			}
		}

		timeMachine = GameObject.FindGameObjectWithTag(TagsConstants.TIME_MACHINE_TAG).GetComponent<TimeMachine>();

		// Without the wait flag the enemy can be hit at once; with it, WaitToTakeDamage opens the
		// gate after 0.3 seconds.
		readyToTakeDamage = !WaitOneSecondToTakeDamage;
		if (WaitOneSecondToTakeDamage) {
			StartCoroutine(WaitToTakeDamage());
		}

		CustomStart();
	}

	public virtual void CustomAwake () {}

	public virtual void CustomStart () {}

	IEnumerator WaitToTakeDamage () {
		yield return new WaitForSeconds(0.3f);
		readyToTakeDamage = true;
	}

	public virtual void Update()
	{
        float dt = Time.deltaTime;

        if (!cagedDuck){
			// Caged ducks are exempt; the early return also skips the saber tick and the sound
			// checks for the frame in which the enemy dies.
			if (timeMachine.isCharged || TimeMachine.bossDead)
			{
				Die();
				return;
			}
		}

		lightSaberDC.OnUpdate(dt);

		if (player && objectForSound)
		{
			// If no seat is granted, TrySubscribeSFX is tried again every frame while the player
			// stays close.
			if (!isEnemyIdleSoundPlaying && IsCloseToPlayer())
			{
				TrySubscribeSFX();
			}
			else if (isEnemyIdleSoundPlaying && !IsCloseToPlayer())
			{
				TryUnsubscribeSFX();
			}
		}
	}

	public void FixedUpdate()
	{
		// The ±0.01 dead zone keeps near-zero velocities from changing the facing.
		if (aiPath.desiredVelocity.x >= 0.01f && !enemyIsFacingRight)
		{
			Flip();
		}
		else if (aiPath.desiredVelocity.x <= -0.01f && enemyIsFacingRight)
		{
			Flip();
		}
	}

	public void Flip()
	{
		enemyIsFacingRight = !enemyIsFacingRight;
		// Rotating 180 degrees about Y mirrors the whole object, children included.
		transform.Rotate(0f, 180f, 0f);
	}


	public virtual void TakeDamage(int damage, Vector3? hitPos = null)
	{
		if (!readyToTakeDamage)
		{
			return;
		}
		// The cooldown also blocks negative damage, because it is checked before the sign of the
		// damage.
		if ((Time.time - lastDamage < damageCooldown))
		{
			return;
		}
		// Take damage
		if (shieldIsActive == false || damage < 0){
			health -= damage;
		}
		else {
			DeactivateShield();
		}
		// Only positive hits restart the cooldown, and this includes hits the shield absorbed.
		if (damage > 0)
		{
			lastDamage = Time.time;
		}
		if (health > maxHealth)
		{
			health = maxHealth;
		}

		// Die
		if (health <= 0)
		{
			Die();
        }

    }

	public virtual void chainExplode()
	{
		// Fires only when one default hit would kill: the enemy has no shield and its health is at
		// most 1.
		if (shieldIsActive == false && health <= defaultDamage)
		{
			StartCoroutine(startChainExplosion());
		}
	}

	IEnumerator startChainExplosion()
	{
		yield return new WaitForSeconds(chainDelay);
		cameraShaker.megaExplosionShake();
		// About 70% of the time this is a chain kill with its own drops; otherwise, or when the
		// enemy already died meanwhile, it falls back to Die.
		if (!dead && Random.value >= 0.3f)
		{
			// This path skips the explosion shake, the black hole and the pocket duck rolls of
			// Die; setting dead here keeps a later Die from counting the enemy twice.
			Instantiate(chainExplosion, transform.position, Quaternion.identity);
			FrameStopManager.StopFrameEffect(FrameStopManager.MegaExplosionStopParams);
			DropKronobit();
			bulletCounter.addBullets(-3);
			dead = true;
			GameStateService.Instance.EnemiesKilled(1);
			enemyCounter.CountEnemies(-1);
			DropOnDeath();
			SpawnCloudPlatform();
			if (alwaysInstantiateDeathEffect)
			{
				Instantiate(deathEffect, transform.position, Quaternion.identity);
			}
			Player.comboCounter++;
			// Destroy takes effect at the end of the frame, so ValidateChild below still runs, and
			// the container waits 0.3 seconds before it counts its children.
			Destroy(gameObject);
			if (enemiesContainer != null)
			{
				enemiesContainer.ValidateChild();
			}
		}
		else
		{
			Die();
		}
	}

	public virtual void Die()
	{
		if (!dead)
		{
			// Set first; from here on every later Die, chain kill or time-machine sweep does
			// nothing for this enemy.
			dead = true;

			GameStateService.Instance.EnemiesKilled(1);

			DropOnDeath();
			cameraShaker.explosionShake();
			Instantiate(deathEffect, transform.position, Quaternion.identity);
			bulletCounter.addBullets(-3);
			enemyCounter.CountEnemies(-1);
			DropKronobit();
			Player.comboCounter++;
			// A black hole needs the upgrade, a combo of at least 5 and no hole already active;
			// SpawnBlackHole then resets the combo to 0.
			if(GameStateService.Instance.GetUpgradeStack((int)Upgrades.BlackHole) > 0 && Player.comboCounter >= 5 && !BlackHole.blackHoleIsCurrentlyActive)
			{
				SpawnBlackHole();
			}
			SpawnPocketDuckChance();
			SpawnCloudPlatform();
			Destroy(gameObject);
			if (enemiesContainer != null)
			{
				enemiesContainer.ValidateChild();
			}
		}
		
	}

	public void ActivateShield()
	{
		if(shieldIsActive == false && !dead)
		{
			shield.SetActive(true);
			shieldIsActive = true;
		}
	}
	public void DeactivateShield()
	{
		if(shieldIsActive == true)
		{
			shield.SetActive(false);
			shieldIsActive = false;
			Instantiate(shieldParticles, transform.position, Quaternion.identity);
		}
	}
	public void OnCollisionEnter2D(Collision2D other)
	{
		if (other.gameObject.CompareTag(TagsConstants.LAVA_TAG))
		{
			if (!lavaResistent)
			{
				// Lava deals one point unless lavaResistent is set; giga lasers always deal one.
				TakeDamage(defaultDamage);
			}
		}
		else if (other.gameObject.CompareTag(TagsConstants.BULLET_GIGA_LASER_TAG))
		{
			TakeDamage(defaultDamage);
		}
	}

	public void OnTriggerEnter2D(Collider2D other)
	{
		if (other.gameObject.CompareTag(TagsConstants.DISCOBALL_TRIGGER_TAG))
		{
			TakeDamage(defaultDamage);
		}
		else if (other.gameObject.CompareTag(TagsConstants.EXPLOSION_NO_CHAIN_TAG))
		{

			TakeDamage(defaultDamage);

		}
		else if (other.gameObject.CompareTag(TagsConstants.RIFT_SLASHER_TAG))
		{
			TakeDamage(defaultDamage);
			FrameStopManager.StopFrameEffect(FrameStopManager.EnemyHitStopParams);
		}
		else if (other.gameObject.CompareTag(TagsConstants.LIGHT_SABER_TAG))
		{
			// Entering registers the saber with lightSaberDC and deals one hit at once; further
			// hits while it stays come only when OnStay returns true.
			lightSaberDC.OnEnter();
			TakeDamage(defaultDamage);
		}
	}

	public void OnTriggerStay2D(Collider2D other)
	{
		if (other.gameObject.CompareTag(TagsConstants.SOUL_RANGE_TAG))
		{
			insideTimeMachineSoulRange = true;
		}
		if (other.gameObject.CompareTag(TagsConstants.BLACK_HOLE_TAG))
		{
			// Runs on every physics step of overlap and holds maxSpeed at 1 until OnTriggerExit2D
			// restores initialMaxSpeed.
			DeactivatePathFinding();
		}
		if (other.gameObject.CompareTag(TagsConstants.LIGHT_SABER_TAG))
		{
			if (lightSaberDC.OnStay())
			{
				TakeDamage(defaultDamage);
			}
		}
	}

	private bool IsCloseToPlayer()
	{
		// Assigning to a Vector2 drops z, so only the 2D distance counts.
		Vector2 vectorToPlayer = player.transform.position - transform.position;
		return vectorToPlayer.sqrMagnitude < (sqrPlayerRadius);
	}

	private void TrySubscribeSFX()
	{
		if (SFXSeatsManager.Instance.TryGetSeatForEnemy(this))
		{
			enemyIdleSoundInstance = FMODUnity.RuntimeManager.CreateInstance(enemyIdleSound);
			FMODUnity.RuntimeManager.AttachInstanceToGameObject(enemyIdleSoundInstance, objectForSound.transform, objectForSound.GetComponent<Rigidbody2D>());
			enemyIdleSoundInstance.start();
			isEnemyIdleSoundPlaying = true;
		}
	}

	private void TryUnsubscribeSFX()
	{
		// Also called from OnDestroy, when the manager may already be gone; the IsAlive check
		// avoids touching Instance then, and the sound is still stopped and released.
		if (SingletonAsComponent<SFXSeatsManager>.IsAlive)
		{
			SFXSeatsManager.Instance.TryReleaseSeatForEnemy(this);
		}
		enemyIdleSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		enemyIdleSoundInstance.release();
		isEnemyIdleSoundPlaying = false;
	}

	public void OnTriggerExit2D(Collider2D other)
	{
		if (other.gameObject.CompareTag(TagsConstants.SOUL_RANGE_TAG))
		{
			insideTimeMachineSoulRange = false;
		}
		if (other.gameObject.CompareTag(TagsConstants.BLACK_HOLE_TAG))
		{
			ActivatePathFinding();
		}
		if (other.gameObject.CompareTag(TagsConstants.LIGHT_SABER_TAG))
		{
			lightSaberDC.OnExit();
		}
	}

	// Drops
	public virtual void DropOnDeath()
	{
		if (Random.Range(0f, 1000f) < chanceToDropLife)
		{
			SpawnHeart();
		}
	}
	public void DeactivatePathFinding()
	{
		GetComponent<AIPath>().maxSpeed = 1f;
	}
	public void ActivatePathFinding()
	{
		GetComponent<AIPath>().maxSpeed = initialMaxSpeed;
	}
	public void SpawnBlackHole()
	{
		if (blackHole != null)
		{
			Instantiate(blackHole, transform.position, Quaternion.identity);
			Player.comboCounter = 0;
		}
	}
	public void SpawnHeart()
	{
		if (extraLifeGameObject != null)
		{
			Instantiate(extraLifeGameObject, transform.position, Quaternion.identity);
		}
	}
	public void SpawnDemonEgg()
	{
		if (demonEggGameObject != null)
		{
			GameObject EggObject = Instantiate(demonEggGameObject, transform.position, Quaternion.identity);
			EggObject.GetComponent<Egg>().spawnDelay = 0.1f;
		}
	}

	public void SpawnCloudPlatform()
	{
		if (EnemyCloudy)
		{
			GameObject CloudObject = Instantiate(cloudPlatform, transform.position, Quaternion.identity);
			CloudObject.GetComponent<CloudPlatform>().Disappear();
		}
	}

	public void SpawnPocketDuckChance()
	{
		if (GameStateService.Instance.GetUpgradeStack((int)Upgrades.PocketDucky) > 0
		    && PocketDuckyDropCooldownManager.CanDropItem()
		    && Random.Range(0f, 1f) <= GameStateService.Instance.GetUpgradeStack((int)Upgrades.PocketDucky) * basechanceToDropPocketDucky)
		{
			Instantiate(pocketDuck, transform.position, Quaternion.identity);
		}
	}

	public void DropKronobit () {
		if(dropKronobit) {
			Instantiate(kronosObject, transform.position, Quaternion.identity);
		}
	}

	// Boss Mode settings
	Transform prevDestination;
	bool isWorld3;
	public bool IAActive;
	public Transform drIATransform;
	bool setterSuscribe;

	/// <summary>
	/// Handler for drAI.OnAIActive: true points pathfinding at the AI, and false restores the
	/// target saved in Start.
	/// </summary>
	void ChangeDestinationSetter (bool _iaActive)
	{
		if (aiDestinationSetter == null)
		{
			return;
		}
		if (_iaActive)
		{
			aiDestinationSetter.target = drIATransform;
		}
		else
		{
			aiDestinationSetter.target = prevDestination;
		}
		IAActive = _iaActive;
	}

	void OnDestroy()
	{
		TryUnsubscribeSFX();
		// Unsubscribes only if Start subscribed, so the AI's event keeps no reference to a
		// destroyed enemy.
		if (setterSuscribe && drAI != null)
		{
			drAI.OnAIActive -= ChangeDestinationSetter;
		}
	}

	private PrilavelParaducksIAObject drAI;
}
