/*
 * Enemy variant that stops at its path target to fire one aimed bullet and, on death, plays an
 * animation before it is removed. TriggerAttack starts the attack when the AIPathDemon reaches its
 * target. shootCoroutine plays the wind-up particles and sound, then the attack animation.
 * UpdateAttackTimer drives the flashing, the downward tilt, the shot and the return to movement
 * over the attack's seconds. Aim, facing and tilt follow the player, or the world-3 AI transform
 * while IAActive is set.
 */
using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;
using FMODUnity;

public class EnemyDemon : Enemy
{
    [Space(40)]
    [Header("Demon Enemy Config")]
	public float attackTime;
	private float attackTimer;
	public float deathDelay;
	public float shootingDelay;
	public float shootingVelocity = 10.0f;
	[Space(8)]
	public Color defaultColor;
	public Color attackColorA;
	public Color attackColorB;

	[Space(8)]
	public GameObject bulletPrefab;
	public GameObject windUpParticles;
	public GameObject damageEffect;
	public Transform shootPos;
	public Transform windUpParticlesPos;
	public SpriteRenderer sr;
	public AIPathDemon path;
	public Animator animator;
	public Component[] deactivateOnDeath;

	public Transform rotationAnchor;

	private Transform player;

	public bool playerIsUnderneath
	{
		get {
			// True when the target lies mostly below: the unit direction's y is under -0.8, which
			// is more than about 53 degrees below the horizontal.
			return playerDirection.y < -0.8f;
		}
	}

	public bool rotatedDownwards
	{
		set {
			rotationAnchor.localRotation = value
				? Quaternion.Euler(0.0f, 0.0f, -70.0f)
				: Quaternion.Euler(0.0f, 0.0f, 0.0f);
		}
	}

	bool isDoingAttack;
	CircleCollider2D circleCollider;

	public Vector2 shootingDirection
	{
		get
		{
			if (IAActive)
			{
				return (drIATransform.position - shootPos.position).normalized;
			}
			return (player.position - shootPos.position).normalized;
		}
	}
	public Vector2 playerDirection
	{
		get
		{
			if (IAActive)
			{
				return (drIATransform.position - transform.position).normalized;
			}
			return (player.position - transform.position).normalized;
		}
	}

	void Start () {
		base.Start();
		// The base class's player field is private, so the demon keeps its own reference and finds
		// it by name.
		player = GameObject.Find("Player").transform;
		circleCollider = GetComponent<CircleCollider2D>();
		demonDuckWindUpSFX = demonDuckWindUpSFXGO.GetComponent<FMODUnity.StudioEventEmitter>();
	}

	[SerializeField] private GameObject demonDuckWindUpSFXGO;
	private StudioEventEmitter demonDuckWindUpSFX;

	private bool shotsFired = false;
	
	void Update () {
		// Calls the base first so time-machine deaths and the idle sound still run; the attack is
		// triggered on every frame the target is reached, and TriggerAttack ignores repeats while
		// an attack is running.
		base.Update();
		if (path.targetReached) {
			TriggerAttack();
		}
		UpdateAttackTimer();
		if (!dead) {
			// The collider is enabled again on every frame while the demon is alive.
			circleCollider.enabled = true;
		}
	}

    void FixedUpdate()
    {
	    // Facing follows the target's position rather than the path velocity, so the demon keeps
	    // facing the player while it stands still to attack.
	    bool playerIsRight;
	    if (IAActive)
	    {
		    playerIsRight = drIATransform.position.x > transform.position.x;
	    }
	    else
	    {
		    playerIsRight = (player.transform.position.x > transform.position.x);	        
	    }
        if (playerIsRight && !enemyIsFacingRight)
        {
            Flip();
        }
        else if (!playerIsRight && enemyIsFacingRight)
        {
            Flip();
        }
    }

	public void UpdateAttackTimer () {
		if (isDoingAttack) {
			// Checked before the timer advances, so the tilt is set on a frame whose timer lies
			// between 1.0 and 1.1 seconds; a frame longer than 0.1 seconds can skip this.
			if (attackTimer > 1f && attackTimer < 1.1f) {
				rotatedDownwards = playerIsUnderneath;
			}

			// Colors alternate every 0.1 seconds: A from 0.0 to 0.1, B from 0.1 to 0.2, and so on.
			if ((attackTimer % 0.2f) < 0.1f) {
				sr.color = attackColorA;
			}
			else {
				sr.color = attackColorB;
			}

			attackTimer += Time.deltaTime;
			// Fires once per attack; with shootingDelay 0.5 the shot goes out on the first frame
			// past 1.3 seconds.
			if (attackTimer > 0.8f + shootingDelay && !shotsFired) {
				shotsFired = true;
				Shoot();
			}
			if (attackTimer > 1.5f) {
				rotatedDownwards = false;
			}
			// From 3 seconds on the demon may move again, but a new attack cannot start until
			// attackTime ends this one.
			if (attackTimer >= 3f)
			{
				path.canMove = true;
				sr.color = defaultColor;
				rotatedDownwards = false;
			}
			if (attackTimer >= attackTime) {
				isDoingAttack = false;
			}
		}
	}

	public void Shoot () {
        demonDuckWindUpSFX.Stop();
        
		GameObject bullet = Instantiate(bulletPrefab, shootPos.position, default(Quaternion));
		BulletDemon bulletDemon = bullet.GetComponent<BulletDemon>();
		if (bulletDemon != null)
		{
			bulletDemon.InjectOwnerID(transform.GetInstanceID());
		}
		// The impulse scales the unit aim vector by shootingVelocity, so the push does not depend
		// on how far away the target is.
		bullet.GetComponent<Rigidbody2D>().AddForce(shootingDirection * shootingVelocity, ForceMode2D.Impulse);
	}
	public void TriggerAttack () {
		if (!isDoingAttack) {
			isDoingAttack = true;
			path.canMove = false;
			attackTimer = 0f;
            
			shotsFired = false;

			StartCoroutine(shootCoroutine());
		}
	}

	public override void DropOnDeath()
	{
		if (Random.Range(0f, 1000f) < chanceToDropLife) 
		{
			SpawnHeart();
		}
		// Eggs are skipped while the time machine is charged, which is also when the base Update
		// kills every enemy.
		if (!timeMachine.isCharged) {
			SpawnDemonEgg();
		}
	}

	public override void Die()
	{
		if (!dead)
		{
			dead = true;

			// Counters, drops and combo run now, while the object lingers with its dead animation
			// until DieCoroutine removes it after deathDelay.
			FMODUnity.RuntimeManager.PlayOneShotAttached(
                  "event:/Gameplay/SFX/Characters/Duck/DemonDuck_Die",
                  demonDuckWindUpSFXGO);
			
			animator.SetBool("dead", true);

			GameStateService.Instance.EnemiesKilled(1);
			DropOnDeath();
			cameraShaker.explosionShake();
			bulletCounter.addBullets(-3);
			enemyCounter.CountEnemies(-1);
			Player.comboCounter++;
			if(GameStateService.Instance.GetUpgradeStack((int)Upgrades.BlackHole) > 0 && Player.comboCounter >= 5 && !BlackHole.blackHoleIsCurrentlyActive)
			{
				SpawnBlackHole();
			}
			SpawnPocketDuckChance();
			SpawnCloudPlatform();

			StartCoroutine(DieCoroutine());
		}
	}

	public override void TakeDamage(int damage, Vector3? hitPos = null)
	{
		// The hit effect spawns before the cooldown check, so it appears even for ignored hits;
		// this version does not check readyToTakeDamage.
		if (hitPos != null) {
			Instantiate(damageEffect, (Vector3)hitPos, Quaternion.identity);
		}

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

	public IEnumerator DieCoroutine () {
		// Entries that are not a Behaviour, such as a Rigidbody2D, cannot be disabled and are
		// skipped.
		foreach (Component c in deactivateOnDeath)
		{
			Behaviour comp = c as Behaviour;
			if (comp != null)
			{
				comp.enabled = false;
			}
		}

		yield return new WaitForSeconds(deathDelay);

        Destroy(gameObject);
    }

	public IEnumerator shootCoroutine()
	{
		Transform particles = Instantiate(windUpParticles, windUpParticlesPos.position, windUpParticlesPos.rotation).transform;
		// Parented to windUpParticlesPos so the particles move with it.
		particles.parent = windUpParticlesPos.transform;
		
		demonDuckWindUpSFX.Play();
		// The attack animation starts after shootingDelay, the same delay that UpdateAttackTimer
		// adds to 0.8 seconds before the shot.
		yield return new WaitForSeconds(shootingDelay);
		animator.SetTrigger("attack");
	}
}
