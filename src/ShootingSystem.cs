/*
 * Fires bullets from origin at whichever target FindClosestTarget currently reports. The player
 * and other targets have separate cooldowns, 3 and 0.5 seconds by default. Timers run only while
 * allowedToShoot is set and m_IAObject has finished initialising, and a shot is skipped when a
 * raycast finds an obstacle in the way.
 */
using UnityEngine;

public class ShootingSystem : MonoBehaviour {
    public float shootPlayerCooldown = 3f;
    public float shootEnemyCooldown = 0.5f;
    public float maxbulletspeed = 1000;
    
    [SerializeField] private Transform origin;
    [SerializeField] private PrilavelParaducksIAObject m_IAObject;
    [SerializeField] private FindClosestTarget m_findClosestTarget;
    [SerializeField] private GameObject bullet;
    
    public bool allowedToShoot;
    private int bulletForce; 
    private Player player;
    private float ellapsedEnemyShootTime;
    private float ellapsedPlayerShootTime;
    private int layerMask;
    [SerializeField] public LayerMask ObstaclesToShootLayerMask;

    Transform target
    {
        get { return m_findClosestTarget.target; }
    }

    // Start is called before the first frame update
    void Start() {
        player = FindObjectOfType<Player>();
        bulletForce = bullet.GetComponent<IShootable>().ShootForce;
        layerMask = ~(ObstaclesToShootLayerMask.value);
    }

    // Update is called once per frame
    void Update() {

        if (allowedToShoot == false) {
            // Both timers are cleared while shooting is off, so a full cooldown must pass after it
            // is turned back on before the first shot.
            ellapsedPlayerShootTime = 0f;
            ellapsedEnemyShootTime = 0f;
            return;
        }
        if (m_IAObject.init == false) return;

        ShootValidation(Time.deltaTime);
       
    }

    private void ShootValidation(float _dt) {
        // Both timers advance every frame, whatever the target. After switching from an enemy to
        // the player, a shot can fire at once if the player timer has already reached its
        // cooldown.
        ellapsedEnemyShootTime += _dt;
        ellapsedPlayerShootTime += _dt;
        if (target != null) {
            if (target.gameObject.CompareTag(TagsConstants.PLAYER_TAG)) {
                if (ellapsedPlayerShootTime >= shootPlayerCooldown) {
                    ellapsedPlayerShootTime = 0f;
                    Shoot();
                }
            } else {
                if (ellapsedEnemyShootTime >= shootEnemyCooldown) {
                    ellapsedEnemyShootTime = 0f;
                    Shoot();
                }
            }
        }
    }
    

    public void Shoot() {
        if (target != null){
            // A blocked shot still uses up the cooldown, because ShootValidation resets the timer
            // before calling Shoot.
            if (!IsAClearShoot())
            {
                return;
            }
        
            Vector2 direction = target.position - origin.transform.position;
            direction.Normalize();
            GameObject _bullet = Instantiate(bullet, origin.transform.position, origin.transform.rotation);
            _bullet.GetComponent<BulletScript>().InjectOwnerID(m_IAObject.transform.GetInstanceID());
            Rigidbody2D rb =  _bullet.GetComponent<Rigidbody2D>();
            rb.AddForce(direction * bulletForce, ForceMode2D.Impulse);
            if (rb.velocity.x > maxbulletspeed)
            {
                Destroy(_bullet);
            }
        }
    }

    bool IsAClearShoot()
    {
        var direction = (Vector2) target.position - (Vector2) origin.position;
        // Only layers in ObstaclesToShootLayerMask are hit. Any hit other than the target itself
        // or a collider named EnemyDetector counts as blocking.
        RaycastHit2D[] check = Physics2D.RaycastAll(origin.position, direction, direction.magnitude,ObstaclesToShootLayerMask);
        Debug.DrawLine(origin.position, target.position, Color.white);
        foreach (RaycastHit2D raycast in check)
        {
            if (raycast.collider != null && raycast.collider.transform != target && raycast.collider.name != "EnemyDetector")
            {
                return false;
            }
        }

        return true;
    }
}
