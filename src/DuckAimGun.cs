/*
 * Aims and fires a gun carried by an assist duck in step with the player: each time PlayerAimGun
 * raises OnShoot, Shoot spawns a bullet at the gun's end point. Aiming follows the mouse, or on a
 * gamepad the aim vector copied from PlayerAimGun each frame. The input scheme is tracked through
 * PlayerInputUpdater's change event.
 */
using System;
using UnityEngine;

public class DuckAimGun : MonoBehaviour
{
    public PlayerAimGun playerAimGun;
    public bool isGamepad;
    [SerializeField] private float controllerDeadzone = 0.1f;
    [SerializeField] private float gamepadRotateSmoothing = 1000f;
    private int bulletForce;
    private Player player;
    private Vector2 shootDir = new Vector2(0, 0);
    private GameObject ActiveBullet;
    public Animator gunAnimator;
    public SpriteRenderer gunSprite;
    private Transform aimTransform;
    public Transform aimGunEndPointTransform;
    public GameObject shootingParticles;
    public GameObject gunTrail;

    public Vector2 aim;
    /// <summary>
    /// Because the field is static, every instance shares the last non-zero gamepad aim, and that
    /// direction is kept after the stick returns to centre.
    /// </summary>
    public static Vector2 aimDirectionVector;
    
    public GameObject[] bulletTypes;
    private int bulletTypesIndex;
    
    private PlayerInputUpdater inputUpdater;
    
    /// <summary>
    /// The updater is looked up lazily because OnEnable runs before Start and already needs it. The
    /// search runs again whenever the cached reference is null.
    /// </summary>
    private PlayerInputUpdater InputUpdater {
        get {
            if (inputUpdater == null) {
                inputUpdater = FindObjectOfType<PlayerInputUpdater>();
            }
            return inputUpdater;
        }
    }
    
    private void Start() {
        bulletTypesIndex = 0;
        ActiveBullet = bulletTypes[bulletTypesIndex];
        playerAimGun = FindObjectOfType<PlayerAimGun>();
        player = FindObjectOfType<Player>();
        // The force is read once, from the first bullet prefab, since bulletTypesIndex stays 0 in
        // this class.
        bulletForce = ActiveBullet.GetComponent<IShootable>().ShootForce;
        aim = Vector2.right;
        // This sets isGamepad from the current scheme, because the change event only fires on
        // later switches.
        Handle_OnSchemeChanged(InputUpdater.CurrentScheme);
        
    }

    private void Handle_OnSchemeChanged(string _currentScheme) {
        isGamepad = _currentScheme.Equals("Gamepad");
    }

    private void Awake() {
        aimTransform = transform.Find("Aim");
    }


    void Update() {
        HandleAiming();
        // aim is copied after HandleAiming runs, so the rotation always uses the previous frame's
        // value.
        aim = playerAimGun.aim;
    }

    private void OnEnable()
    {
        PlayerAimGun.OnShoot += ShootAssistDuck;
        InputUpdater.onSchemeChange.AddListener(Handle_OnSchemeChanged);
    }

    private void OnDisable()
    {
        PlayerAimGun.OnShoot -= ShootAssistDuck;
        if (InputUpdater != null)
        {
            InputUpdater.onSchemeChange.RemoveListener(Handle_OnSchemeChanged);
        }
    }

    public void ShootAssistDuck() {
        Shoot();
    }
    
    
    private void HandleAiming() {
        if (isGamepad) {
            if(aim != Vector2.zero)
            {
                aimDirectionVector = aim;  
            }
            // The deadzone is tested per axis. With a deadzone of 0.1, a stick at (0.05, 0.08)
            // leaves the rotation unchanged, while (0.05, 0.2) turns it.
            if (Math.Abs(aim.x) > controllerDeadzone || Math.Abs(aim.y) > controllerDeadzone) {
                // The vector (-y, x) is the aim rotated 90 degrees counterclockwise. Used as the
                // up vector in LookRotation, it leaves the local right axis pointing along the
                // aim. RotateTowards then caps turning at gamepadRotateSmoothing degrees per
                // second.
                Vector2 vec3Direction = Vector3.up * aim.x + Vector3.left * aim.y;
                if (vec3Direction.sqrMagnitude > 0) {
                    Quaternion rotation = Quaternion.LookRotation(Vector3.forward, vec3Direction);
                    aimTransform.rotation =
                        Quaternion.RotateTowards(aimTransform.rotation, rotation, gamepadRotateSmoothing * Time.deltaTime);
                }
            }
        } else {
            Vector3 mouseWorldPosition = CodeMonkey.Utils.UtilsClass.GetMouseWorldPosition();
            Vector3 aimDir = (mouseWorldPosition - transform.position).normalized;
            
            // Mouse aim sets the angle directly, with no smoothing; a cursor straight above the
            // gun gives 90 degrees.
            float angle = Mathf.Atan2(aimDir.y, aimDir.x) * Mathf.Rad2Deg;
            aimTransform.eulerAngles = new Vector3(0,0,angle);
        }
    }
    
    public void Shoot() {
        if (isGamepad) {
            Vector2 endPoint = aimGunEndPointTransform.position;
            // The gamepad direction is not normalised, so a half-tilted stick fires with about
            // half the impulse of a full tilt. The mouse direction has unit length.
            shootDir = aimDirectionVector;
        }
        else {
            Vector3 mouseWorldPosition = CodeMonkey.Utils.UtilsClass.GetMouseWorldPosition();
            Vector3 aimGunEndPointPosition = aimGunEndPointTransform.position;
            shootDir = (mouseWorldPosition - aimGunEndPointPosition).normalized;
            
        }
        gunAnimator.SetTrigger("Shoot");
        Instantiate(shootingParticles, gunTrail.transform.position, gunTrail.transform.rotation);

        GameObject _bullet = Instantiate(ActiveBullet, aimGunEndPointTransform.position, aimGunEndPointTransform.rotation);
        
        BulletScript bulletScript = _bullet.GetComponent<BulletScript>();
        if(bulletScript != null){
            // The owner is the player's transform ID, so the bullet counts as the player's rather
            // than the duck's.
            bulletScript.InjectOwnerID(player.transform.GetInstanceID());
        }
        
        Rigidbody2D bulletRB =_bullet.GetComponent<Rigidbody2D>();
        bulletRB.AddForce(shootDir * bulletForce, ForceMode2D.Impulse);
    }

    public void SetSpriteColor(Color _gunColor)
    {
        gunSprite.color = _gunColor;
    }
}
