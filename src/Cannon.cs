using System.Collections;
using UnityEngine;

/// <summary>
/// Turret that aims at its target and fires one bullet per cooldown after a wind-up. It dies from
/// hits or when the time machine is charged.
/// </summary>
public class Cannon : MonoBehaviour
{
    [Header("*Variables to adjust*")]
    public GameObject ActiveBullet;
    public Transform detectionRadiusCenterPoint;
    public float distanceToStartShooting;
    public bool shootingOtherObjects;
    public bool canChangeTarget;
    public int health = 1;
    public float windUpDuration = 1.5f;
    public float shootingCooldown = 7f;

    [Header("*Information*")]
    public bool inRange;
    public float distanceFromTarget;
    public GameObject target;
    public Vector2 shootDir;
    public Transform aimTransform;
    public Transform aimGunEndPointTransform;
    public GameObject shootingParticles;
    public GameObject gunTrail;
    public int bulletForce;
    public GameObject deathEffect;
    public cameraShake cameraShaker;
    public GameObject windUpParticles;
    public bool inCooldown;
    public float lastShot;
    public bool straightShooter;
    private TimeMachine timeMachine;
    public GameObject aimLaserLineRenderer;

    [SerializeField] private GameObject objectForSound;

    [SerializeField] private Transform owner;
    private Player player;
    private CircleCollider2D circleCollider;

    private PrilavelParaducksIAObject drAI;
    private bool canSwitchToAI;
    public bool IAActive;

    public GameObject drIAGO;

    private GameObject TargetToValidateDistance;
    private bool dead;

    private void Awake()
    {
        // Retargeting to the drAI object is possible only in world 3, with canChangeTarget set and
        // the object present. The subscription is removed in OnDestroy under the same condition.
        bool isWorld3 = (JourneyProgressionService.Instance.WorldIdentifier == 3);
        drAI = FindObjectOfType<PrilavelParaducksIAObject>();
        canSwitchToAI = isWorld3 && canChangeTarget && drAI != null;

        if (canSwitchToAI)
        {
            drIAGO = drAI.gameObject;
            drAI.OnAIActive += ChangeDestinationSetter;
        }
    }

    private void Start()
    {
        player = FindObjectOfType<Player>();

        // A target preset in the inspector is kept, but range is then measured to the player. Only
        // an auto-chosen target is also used for the range check.
        if(target == null)
        {
            if (canSwitchToAI)
            {
                if (drAI.init)
                {
                    target = drIAGO;
                    IAActive = true;
                }
                else
                {
                    target = player.gameObject;
                }
            }
            else
            {
                target = player.gameObject;
            }
            TargetToValidateDistance = target;
        }
        else
        {
            TargetToValidateDistance = player.gameObject;
        }

        // With shootingOtherObjects, bulletForce keeps its serialized value. Otherwise
        // ActiveBullet must carry an IShootable.
        if (!shootingOtherObjects) {
            bulletForce = ActiveBullet.GetComponent<IShootable>().ShootForce;
        }
        // Needs objects with both tags present, or GetComponent is called on null.
        cameraShaker = GameObject.FindGameObjectWithTag(TagsConstants.MAIN_CAMERA_TAG).GetComponent<cameraShake>();
        timeMachine = GameObject.FindGameObjectWithTag(TagsConstants.TIME_MACHINE_TAG).GetComponent<TimeMachine>();
        circleCollider = GetComponent<CircleCollider2D>();
    }

    private void Update()
    {
        if (target != null)
        {
            if (straightShooter)
            {
                // Range is measured from detectionRadiusCenterPoint when set, otherwise from the
                // cannon itself, the same centre the gizmo draws.
                distanceFromTarget = Vector2.Distance((detectionRadiusCenterPoint == null ? transform.position : detectionRadiusCenterPoint.position), TargetToValidateDistance.transform.position);
                
                // Straight shooters may not detect the player when there's something in the way.
                inRange = distanceFromTarget < distanceToStartShooting;

                if (inRange)
                {
                    // The ray aims at target, while the range above used TargetToValidateDistance.
                    Vector2 directionToTarget = target.transform.position - transform.position;

                     // << binds tighter than |, so each layer becomes one bit, e.g. layer 8 gives
                     // 1 << 8 = 256. Only these layers can block the shot.
                     int layerMask = 1 << Player.layerPlayer
                                    | 1 << Player.layerGround
                                    | 1 << Player.layerLava
                                    | 1 << Player.layerIgnoreWithSlash
                                    | 1 << Player.layerDestructibleWall;

                    // Shoot a raycast directed towards the player
                    var hit2d = Physics2D.Raycast(transform.position, directionToTarget, distanceToStartShooting, layerMask);

                    // Check if the raycast collides with something
                    if (hit2d.transform != null && 
                        hit2d.transform != target.transform)
                    {
                        // There's something inbetween, do not shoot the player
                        inRange = false;
                    }
                }
            }
            else
            {
                distanceFromTarget = Vector2.Distance((detectionRadiusCenterPoint == null ? transform.position : detectionRadiusCenterPoint.position), TargetToValidateDistance.transform.position);
                inRange = distanceFromTarget < distanceToStartShooting;
            }
            
            // Aiming runs every frame in range, but ShootingProcess fires only once per cooldown.
            if (inRange)
            {
                // Rotate the cannon to aim at the player.
                AimTowardsTarget();

                //Shoot at the player.
                ShootingProcess();
            }
        }

        // A charged time machine destroys the cannon and counts it as a kill, whatever its health.
        if (timeMachine.isCharged)
        {
            Die();
        }

        // While health stays positive, the collider is re-enabled every frame.
        if(health > 0)
        {
            circleCollider.enabled = true;
        }
    }

    /// <summary>
    /// wait for cooldown and call WindUp method
    /// </summary>
    public void ShootingProcess()
    {
        // lastShot starts at 0, so with the default 7 s cooldown no wind-up begins before 7 s of
        // game time.
        if ((Time.time - lastShot) < shootingCooldown) {
            return;
        }

        // StartCoroutine runs ShootingWindUp up to its first yield right away, so lastShot is set
        // this frame and later frames don't start a second wind-up. A windUpDuration longer than
        // shootingCooldown would let wind-ups overlap.
        StartCoroutine(ShootingWindUp());
    }
    /// <summary>
    /// wait for a bit after enemy got into attack radius and shoot at the end
    /// </summary>
    /// <returns></returns>
    public IEnumerator ShootingWindUp()
    {
        aimLaserLineRenderer.SetActive(true);

        // Increments cooldown
        lastShot = Time.time;

        // Play wind up particles.
        GameObject particles;
        // Parented to the gun end so the particles follow its rotation.
        particles = Instantiate(windUpParticles, aimGunEndPointTransform.position, aimGunEndPointTransform.rotation);
        particles.transform.parent = aimGunEndPointTransform.transform;

        // Wait for wind up before shooting.
        yield return new WaitForSeconds(windUpDuration);

        // Shoots the bullet.
        Shoot();
        // Runs even if the target left range during the wait. Destroying the cannon stops the
        // coroutine before it fires.
        aimLaserLineRenderer.SetActive(false);
    }

    /// <summary>
    /// shooting bullet
    /// </summary>
    public void Shoot()
    {
        // The direction is taken from the gun end at fire time, not at wind-up start. If the two
        // positions coincide, normalized gives zero and the bullet gets no force.
        Vector3 _shootPoint = aimGunEndPointTransform.position;
        Vector3 _target = target.transform.position;

        //Find the direction towards the player, normalise it.
        shootDir = (_target - _shootPoint).normalized;

        // Create gun trail
        Instantiate(shootingParticles, gunTrail.transform.position, gunTrail.transform.rotation);

        GameObject myBullet;

        myBullet = Instantiate(ActiveBullet, aimGunEndPointTransform.position, aimGunEndPointTransform.rotation);

        // The owner ID lets OnCollisionEnter2D ignore bullets from the same owner.
        if (owner != null)
        {
            var shootingScript = myBullet.GetComponent<BulletScript>();
            if (shootingScript != null)
                shootingScript.InjectOwnerID(owner.GetInstanceID());
        }

        // shootDir has unit length, so the impulse magnitude equals bulletForce, e.g. 20 gives an
        // impulse of 20.
        myBullet.GetComponent<Rigidbody2D>().AddForce(shootDir * bulletForce, ForceMode2D.Impulse);

        // The fire sound plays only for egg-tagged bullet prefabs when objectForSound is set, and
        // it follows that object.
        if(ActiveBullet.tag == TagsConstants.EGG_TAG)
        {
            if (objectForSound != null)
            {
                FMODUnity.RuntimeManager.PlayOneShotAttached("event:/Gameplay/SFX/Characters/Eggs/EggTurretFire", objectForSound);
            }
        }
    }

    /// <summary>
    /// making the cannon aim at taget 
    /// </summary>
    public void AimTowardsTarget()
    {
        //Find the angle in which the player is in relation to the turret.
        Vector3 lookDir = (target.transform.position - transform.position).normalized;
        // Atan2 gives -180 to 180 degrees with 0 along +x. A target straight above gives 90, so
        // the z rotation becomes 180.
        float targetAngle = Mathf.Atan2(lookDir.y, lookDir.x) * Mathf.Rad2Deg;

        //Apply angle. Offset by 90 degrees to look towards player.
        aimTransform.eulerAngles = new Vector3(0, 0, targetAngle + 90);
    }

    /// <summary>
    /// take damage cannon example: attack from bullet
    /// </summary>
    /// <param name="damage"> damage of  objects that can damage cannon</param>
    public void TakeDamage(int damage)
    {
        // Health may go below zero. Die runs at zero or less.
        health -= damage;

        if (health <= 0)
        {
            Die();
        }
    }

    /// <summary>
    /// dies when cannon out of health
    /// </summary>
    void Die()
    {
        // Several hits in one frame, or a hit in the frame the machine charges, die only once.
        if (dead)
        {
            return;
        }
        dead = true;

        if (cameraShaker != null)
            cameraShaker.explosionShake();

        GameStateService.Instance.EnemiesKilled(1);

        Instantiate(deathEffect, transform.position, Quaternion.identity);
        // Destroy takes effect at the end of the frame.
        Destroy(gameObject);
    }

    /// <summary>
    /// a collider signal for bullet
    /// </summary>
    /// <param name="other">something that enter the circle collider of cannon</param>
    void OnCollisionEnter2D(Collision2D other)
    {
        // Bullets from the same owner are ignored and left intact. With owner set, the bullet must
        // have a BulletScript.
        if (other.gameObject.CompareTag(TagsConstants.BULLET_TAG))
        {
            if (owner != null)
            {
                BulletScript bullet = other.gameObject.GetComponent<BulletScript>();
                if (owner.GetInstanceID() == bullet.OwnerID) {
                    return;
                }
            }
            Destroy(other.gameObject);
            TakeDamage(1);
        }
        // This is not an else, so a giga laser collision also deals 1 damage, just as its trigger
        // does.
        if (other.gameObject.CompareTag(TagsConstants.BULLET_GIGA_LASER_TAG))
        {
            TakeDamage(1);
        }
    }

    /// <summary>
    /// a trigger signal for damaging objects
    /// </summary>
    /// <param name="other">something that enters the trigger of cannon</param>
    void OnTriggerEnter2D(Collider2D other)
    {
        // The tags are exclusive, and each deals 1 damage per trigger entry.
        if(other.gameObject.CompareTag(TagsConstants.BULLET_GIGA_LASER_TAG))
        {
            TakeDamage(1);
        }
        else if(other.gameObject.CompareTag(TagsConstants.DISCOBALL_TRIGGER_TAG))
        {
            TakeDamage(1);
        }
        else if(other.gameObject.CompareTag(TagsConstants.RIFT_SLASHER_TAG))
        {
            TakeDamage(1);
        }
        else if(other.gameObject.CompareTag(TagsConstants.LIGHT_SABER_TAG))
        {
            TakeDamage(1);
        }
    }

    /// <summary>
    /// Handler for drAI.OnAIActive. It moves the aim target and the range target together: true
    /// sends them to drIAGO, false to the player.
    /// </summary>
    private void ChangeDestinationSetter(bool _iaActive)
    {
        if(_iaActive == true)
        {
            target = drIAGO;
        }
        else
        {
            target = player.gameObject;
        }

        TargetToValidateDistance = target;

        IAActive = _iaActive;
    }

    private void OnDestroy()
    {
        // Mirrors the subscription made in Awake.
        if (canSwitchToAI &&
            drAI != null)
        {
            drAI.OnAIActive -= ChangeDestinationSetter;
        }
    }

    void OnDrawGizmosSelected()
    {
        //A gizmo to see the enemy's shooting range.
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere((detectionRadiusCenterPoint == null ? transform.position : detectionRadiusCenterPoint.position), distanceToStartShooting);
    }
}
