using System;
using CodeMonkey.Utils;
using FMODUnity;
using UnityEngine;

public class PlayerAimGun : MonoBehaviour
{
    public delegate void ShootAction();
    public static event ShootAction OnShoot;

    // the shooting rate of the gun
    public float initialShootingCooldown;

    public float shootingCooldown;

    // bullets faster than this are destroyed right away
    public float maxbulletspeed = 1000;

    private float lastShot; // last shot time, init as Time.time

    public bool isAssistDuck = false;

    // bullet parameters
    public float bulletPocketDuckinatorDefaultForce = 10f;
    public float bulletPocketDuckinatorDuckForce = 2f;
    private int bulletForce;
    public WeaponElementView playerWeaponView;

    // UI effects, hud hold energy numbers
    public EnergyNumbersEffect energyNumbersVFX;

    [SerializeField]
    private GameObject GamepadAimCursor;

    [HideInInspector]
    public Player player;

    [HideInInspector]
    public Vector2 shootDir; // the direction that bullets shoot

    [HideInInspector]
    public GameObject ActiveBullet; // current active bullet

    #region Animation Gun and other stuff
    public Animator gunAnimator;

    private Transform aimTransform;
    public Transform aimGunEndPointTransform;

    // Particles
    [HideInInspector]
    public GameObject shootingParticles;
    public GameObject shootingParticlesRed;

    // well for gun trail it's not particle, but whatever
    public GameObject gunTrail;
    #endregion

    #region All possible bullets

    [HideInInspector]
    public int bulletTypesIndex; // we need to know which index in the bulletType the player is using

    [SerializeField]
    string currentControlScheme;

    public GameObject[] bulletTypes;
    public float switchingCooldown = 0.1f;
    public GameObject bulletDiscoBall;
    public GameObject bulletPocketDuckinator;

    public bool discoBallIsRolling;
    public bool gigaLaserReady;
    public int gigaLaserCharges;
    public float gigaLaserCost;
    public bool explosiveBulletReady;
    public int explosiveBulletCharges;
    private float lastSwitched; // time time of switched last time

    public ParticleSystem gigaLaserParticleEffect;
    public ParticleSystem explosiveBulletParticleEffect;
    
    PocketDuckinatorBullet _lastPocketDuckinatorBullet;

    #endregion

    [SerializeField]
    private float controllerDeadzone = 0.1f;

    [SerializeField]
    private float gamepadRotateSmoothing = 1000f;

    public Vector2 aim;


    public Vector2 aimDirectionVector = new();
    //------ For gamepad, sometimes the player will let the joystick down and when this happens we should shoot
    // in the last direction the player was pointing.
    public Vector2 lastAimInput;
    public Vector2 aimDirectionOutput = new();

    [Header("SFX")]
    public PlayerGunSFXController gunSFXController;

    public GameObject rootDefaultWeapon;
    public GameObject rootMiniDiscoBall;
    public GameObject rootPocketDuckinatorBullet;

    public GameObject pocketDuckinatorEmpty;
    public GameObject pocketDuckinatorFull;
    public float pocketDuckinatorRechargeDelay = .5f;

    private bool m_DiscoBallEnabled;
    private bool m_PocketDuckinatorEnabled;

    private bool m_DiscoBallCharged;
    private bool m_PocketDuckinatorCharged;

    public bool IsMiniDiscoBallCharged => m_DiscoBallCharged;

    public Action OnUnlockMiniDiscoBall;
    public Action OnUnlockPocketDuckinator;

    public GameObject riftWeapon;

    private WeaponType currentWeapon;

    PrilavelParaducksIAObject drParadoxBot;
    private float pocketDuckinatorCooldown;

    void Awake()
    {
        aimTransform = transform.Find("Aim");
    }

    void Start()
    {
        player = GetComponent<Player>();
        drParadoxBot = FindObjectOfType<PrilavelParaducksIAObject>();
        currentWeapon = WeaponType.Normal;
        
        // get UI effects
        energyNumbersVFX = player.energyNumbersVFX;
        
        // init bullet stats
        bulletTypesIndex = 0;
        ActiveBullet = bulletTypes[bulletTypesIndex];
        bulletForce = ActiveBullet.GetComponent<IShootable>().ShootForce;

        aim = Vector2.right;

        InputDeviceManager.Instance.OnSchemeChanged += DeviceChanged;
        InputDeviceManager.Instance.OnFire += HandleShooting;
        ShowGamePadAimCursor(InputDeviceManager.Instance.gamepad);

        GameStateService.Instance.OnWorldItemChanged += Handle_OnWorldItemChanged;

        // Starting lastShot at the current time means the first shot must wait one cooldown.
        lastShot = Time.time;
    }

    public void Initialize(WeaponSwitchComponent _weaponSwitchComponent)
    {
        _weaponSwitchComponent.OnWeaponChanged += Handle_OnWeaponChanged;

        //for mini disco ball bullets
       m_DiscoBallEnabled = GameStateService.Instance.IsWorldItemCompleteForID(PlayerConstants.ID_WORLDITEM_MINIDISCOBALL);
        m_PocketDuckinatorEnabled = GameStateService.Instance.IsWorldItemCompleteForID(PlayerConstants.ID_WORLDITEM_POCKETDUCKINATOR);

        // An item unlocked in the save starts charged. Disco is preferred over Duckinator as the
        // starting weapon.
        m_DiscoBallCharged = m_DiscoBallEnabled;
        m_PocketDuckinatorCharged = m_PocketDuckinatorEnabled;
        
        if (m_DiscoBallEnabled)
            TryForceSwitchWeapon(WeaponType.Disco);
        else if (m_PocketDuckinatorEnabled)
            TryForceSwitchWeapon(WeaponType.Duckinator);
        else
            TryForceSwitchWeapon(WeaponType.Normal);
    }

    void Update()
    {
        if (pocketDuckinatorCooldown > 0)
        {
            pocketDuckinatorCooldown -= Time.deltaTime;
        }

        //Handle input when game is not paused
        if (!PauseMenu.GameIsPaused && Player.canControlPlayer)
        {
            HandleAiming();
            HandleInput();
        }

        //Priority given to explosive bullets, then giga laser while using slowmo
        if (explosiveBulletReady)
        {
            SwitchToExplosiveBullet();
            return;
        }

        // Strict greater-than here, but the laser exit check below uses less-than. At exactly
        // gigaLaserCost fuel the laser is not entered, but it is not left either.
        if ((player.fuelState.currentFuel > gigaLaserCost)
            && (bulletTypesIndex == 0)
            && player.IsUsingSlowMoPower
            && (GameStateService.Instance.GetUpgradeStack(Player.upgradeIdx_07_GigaDuck) > 0))
        {
            SwitchToGigaLaser();
            return;
        }

        #region Explosive Bullets
        if (bulletTypesIndex == 2)
        {
            //If explosive bullets are not ready and no charges left, switch to normal bullets
            if (!explosiveBulletReady && explosiveBulletCharges < 1) SwitchToNormalBullet();
        }
        #endregion

        #region Laser Gun
        if (bulletTypesIndex == 1)
        {
            //if player is not using slowmo power, or fuel is too low, switch to normal bullet
            if (!player.IsUsingSlowMoPower || player.fuelState.currentFuel<gigaLaserCost) SwitchToNormalBullet();
        } 
        #endregion
    }

    /// <summary>
    /// Each item is checked only until it becomes enabled, so the unlock, achievement and event run
    /// once per item. Slow motion is ended first.
    /// </summary>
    void Handle_OnWorldItemChanged() {
        if (!m_DiscoBallEnabled) {
            m_DiscoBallEnabled = GameStateService.Instance.IsWorldItemCompleteForID(PlayerConstants.ID_WORLDITEM_MINIDISCOBALL);
            if (m_DiscoBallEnabled) {
                if (player.IsUsingSlowMoPower) {
                    player.ExitTimeAction();
                }

                m_DiscoBallCharged = true;

                player.weaponSwitchComponent.UnlockWeapon(WeaponType.Disco);
                OnUnlockMiniDiscoBall?.Invoke();

                AchievementsService.Instance.UnlockAchievement(AchievementsConstants.MINI_DISCOBALL);
            }
        }

        if (!m_PocketDuckinatorEnabled) {
            m_PocketDuckinatorEnabled = GameStateService.Instance.IsWorldItemCompleteForID(PlayerConstants.ID_WORLDITEM_POCKETDUCKINATOR);
            if (m_PocketDuckinatorEnabled) {
                if (player.IsUsingSlowMoPower) {
                    player.ExitTimeAction();
                }

                m_PocketDuckinatorCharged = true;
                pocketDuckinatorEmpty.SetActive(!m_PocketDuckinatorCharged);
                pocketDuckinatorFull.SetActive(m_PocketDuckinatorCharged);

                player.weaponSwitchComponent.UnlockWeapon(WeaponType.Duckinator);
                OnUnlockPocketDuckinator?.Invoke();

                AchievementsService.Instance.UnlockAchievement(AchievementsConstants.POCKET_DUCKINATOR);
            }
        }
    }

    public void Handle_OnWeaponChanged(WeaponType _weapon) {
        currentWeapon = _weapon;

        rootPocketDuckinatorBullet.SetActive(_weapon == WeaponType.Duckinator);
        rootDefaultWeapon.SetActive(_weapon == WeaponType.Normal);
        riftWeapon.SetActive(_weapon == WeaponType.Rift);

        rootMiniDiscoBall.SetActive(_weapon == WeaponType.Disco);
    }

    public void TryForceSwitchWeapon(WeaponType _type) {
        player.weaponSwitchComponent.SwitchToWeaponType(_type);
    }

    public void ChargeDiscoBall() {
        if (!m_DiscoBallEnabled) {
            return;
        }

        m_DiscoBallCharged = true;

        // Only Default mode switches to the disco ball automatically when it is recharged.
        if (player.mode == Player.PlayerMode.Default) {
            TryForceSwitchWeapon(WeaponType.Disco);
        }
    }

    public void ClearMiniDiscoBall() {
        m_DiscoBallEnabled = false;
        m_DiscoBallCharged = false;
        rootMiniDiscoBall.SetActive(false);
    }

    public void ChargePocketDuckinator() {
        if (!m_PocketDuckinatorEnabled) {
            return;
        }

        pocketDuckinatorCooldown = pocketDuckinatorRechargeDelay;
        RefreshPocketDuckinator(true);
        TryForceSwitchWeapon(WeaponType.Duckinator);
    }

    void RefreshPocketDuckinator(bool _charged) {
        m_PocketDuckinatorCharged = _charged;
        pocketDuckinatorEmpty.SetActive(!m_PocketDuckinatorCharged);
        pocketDuckinatorFull.SetActive(m_PocketDuckinatorCharged);
    }

    public void ClearPocketDuckinator() {
        m_PocketDuckinatorEnabled = false;
        RefreshPocketDuckinator(false);
    }

    public void ValidateWeaponDisco() {
        if (m_DiscoBallEnabled && m_DiscoBallCharged) {
            player.weaponSwitchComponent.SwitchToWeaponType(WeaponType.Disco);
        }
    }

    public void SwitchToNormalBullet()
    {
         if (!PauseMenu.GameIsPaused)
        {
            // A return here leaves the current bullet in place. Update calls this every frame
            // while the exit condition holds, so it retries once the cooldown has passed.
            if (Time.time - lastSwitched < switchingCooldown) return;
            ChooseBullet(BulletType.normal);
            RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Characters/Normal/WeaponSwitch");
            bulletTypesIndex = 0;
            ActiveBullet = bulletTypes[bulletTypesIndex];
            bulletForce = ActiveBullet.GetComponent<IShootable>().ShootForce;
            gunSFXController.BulletCheck(bulletTypesIndex);
            lastSwitched = Time.time;
            // gun trail particles - deactivation
            gigaLaserParticleEffect.Stop();
            explosiveBulletParticleEffect.Stop();

        }
    }

    public void SwitchToGigaLaser()
    {
        if (!PauseMenu.GameIsPaused)
        {
            RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Characters/Normal/WeaponSwitch");
            bulletTypesIndex = 1;
            ActiveBullet = bulletTypes[bulletTypesIndex];
            ChooseBullet(BulletType.gigalaser);
            bulletForce = ActiveBullet.GetComponent<IShootable>().ShootForce;
            gunSFXController.BulletCheck(bulletTypesIndex);
            lastSwitched = Time.time;
            // gun trail particles - activation
            gigaLaserParticleEffect.Play();
            explosiveBulletParticleEffect.Stop();
        }

    }
    public void SwitchToExplosiveBullet()
    {
        if (!PauseMenu.GameIsPaused)
        {
            // The laser switch has no such check, so the laser can replace another bullet at once,
            // while normal and explosive switches wait switchingCooldown.
            if (Time.time - lastSwitched < switchingCooldown) return;


            // Clearing the ready flag first stops Update from re-entering this switch every frame.
            // Charges are refilled from the QuackBombs upgrade stack each time.
            explosiveBulletReady = false;
            explosiveBulletCharges = GameStateService.Instance.GetUpgradeStack(Player.upgradeIdx_11_QuackBombs);
            RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Characters/Normal/WeaponSwitch");
            bulletTypesIndex = 2;
            ActiveBullet = bulletTypes[bulletTypesIndex];
            ChooseBullet(BulletType.explosive);
            bulletForce = ActiveBullet.GetComponent<IShootable>().ShootForce;
            gunSFXController.BulletCheck(bulletTypesIndex);
            lastSwitched = Time.time;
            // gun trail particles - activation
            gigaLaserParticleEffect.Stop();
            explosiveBulletParticleEffect.Play();
        }
    }
    private void ChooseBullet(BulletType bullet)
    {
        player.weaponSwitchComponent.ShowBullet(bullet);
        playerWeaponView.ActiveBullet(bullet);
    }

    void HandleAiming()
    {
        if (InputDeviceManager.Instance.gamepad)
        {
            var changeX = aim.x;
            var changeY = aim.y;

            aimDirectionOutput = aim;

            //update aimDirectionVector appropriately
            if (aim != Vector2.zero)
            {
                aimDirectionVector = aim;
            }

            //if the aim is zero, set it to the last input 
            if (aim == Vector2.zero)
            {
                aim = lastAimInput;
            }

            // Uses the raw input taken before aim is replaced with lastAimInput, so the reticle
            // does not rotate while the stick sits inside the deadzone.
            if (Math.Abs(changeX) > controllerDeadzone || Math.Abs(changeY) > controllerDeadzone)
            {

                // determine the angle of the rotation - PLAYER IS CONTROLLED WITH JOYSTICK
                float angle = Mathf.Atan2(changeY, changeX) * Mathf.Rad2Deg;

                // rotate and animate the reticle around the player's head - PLAYER IS CONTROLLED WITH JOYSTICK
                aimTransform.rotation = Quaternion.RotateTowards(aimTransform.rotation, Quaternion.Euler(0, 0, angle), gamepadRotateSmoothing * Time.deltaTime);
            }
        }
        else
        {
            //rotate the aim based directly on the mouse cursor's position - PLAYER IS CONTROLLED WITH MOUSE
            Vector3 mousePos = UtilsClass.GetMouseWorldPosition() - transform.position;
            mousePos = mousePos.normalized;
            float angle = Mathf.Atan2(mousePos.y, mousePos.x) * Mathf.Rad2Deg;
            aimTransform.eulerAngles = new Vector3(0, 0, angle);

            aimDirectionOutput = (Vector2)mousePos;
            
        }
    }

    public void HandleInput()
    {
        //Get the aim output continuously
        aim = InputDeviceManager.Instance.AimOutputValue;

        if (InputDeviceManager.Instance.gamepad)
        {
            ShowGamePadAimCursor(aim != Vector2.zero);
        }

        //store the last aim value if aim is not zero
        if (aim != Vector2.zero)
        {
            lastAimInput = aim;
        }
        else
        {
            // Only before any stick input has been given does zero aim fall back to pointing
            // right. After that, HandleAiming reuses lastAimInput.
            if (lastAimInput == Vector2.zero)
            {
                aim = Vector2.right;
            }
        }
    }

    public void DeviceChanged(bool _isGamepad)
    {
        // Resets aim to the right on a device change, so an old stick or mouse direction does not
        // carry over.
        aim = Vector2.right;
        aimDirectionOutput = aim;
        Cursor.visible = !_isGamepad;
        ShowGamePadAimCursor(_isGamepad);
    }

    void ShowGamePadAimCursor(bool _show)
    {
        GamepadAimCursor.SetActive(_show);
    }

    public void Shoot()
    {
        // Firing a decoy needs a charge, no active Dr Paradox bot, and, in Duck mode, a duck that
        // is not stunned.
        bool canFirePocketDuckinator = m_PocketDuckinatorCharged;
        if (drParadoxBot != null && drParadoxBot.IsActive) {
            canFirePocketDuckinator = false;
        }

        if (player.mode == Player.PlayerMode.Duck) {
            if (player.pmDuck.isStunned) {
                canFirePocketDuckinator = false;
            }
        }

        // get the shoot direction
        if (InputDeviceManager.Instance.gamepad) //if player is using gamepad, get direction from joysticks
        {
            shootDir = aimDirectionVector;
        }
        else//if player is using keyboard and mouse, get calculate the aiming direction using the mouse position
        {
            // gun trail particles - start & end position logic
            Vector3 mousePos = UtilsClass.GetMouseWorldPosition();
            var gunTrailStartPos = aimGunEndPointTransform.position;
            var gunTrailEndPos = mousePos;
            var gunTrailDir = gunTrailEndPos - gunTrailStartPos;

            shootDir = gunTrailDir.normalized;
        }
        // shoot logic
        if (currentWeapon == WeaponType.Duckinator)
        {
            if (canFirePocketDuckinator)
            {
                // Returns without firing or clearing the charge, so the shot is simply lost until
                // the recharge delay set in ChargePocketDuckinator runs out.
                if (pocketDuckinatorCooldown > 0)
                    return;

                RefreshPocketDuckinator(false);
                var currentBulletForce = bulletPocketDuckinatorDefaultForce;
                if (player.mode == Player.PlayerMode.Duck)
                {
                    currentBulletForce = bulletPocketDuckinatorDuckForce;
                    // In Duck mode the decoy is always dropped straight down with the smaller
                    // force, whatever the aim direction.
                    shootDir = Vector2.down;
                }

                gunAnimator.SetTrigger("Shoot"); //play gun shooting animation

                // generate bullet particles
                Instantiate(shootingParticles, gunTrail.transform.position, gunTrail.transform.rotation);

                var newBullet = Instantiate(bulletPocketDuckinator, aimGunEndPointTransform.position, Quaternion.identity); //instantiate bullet prefab at the gun end point position.
                _lastPocketDuckinatorBullet = newBullet.GetComponent<PocketDuckinatorBullet>();
                var rigidbody = newBullet.GetComponent<Rigidbody2D>();

                //add a force to the new bullet in direction of the bullet
                rigidbody.AddForce(shootDir * currentBulletForce, ForceMode2D.Impulse);

                // Only the x component is compared, so a fast shot straight up or down, or to the
                // left, is never destroyed by this check.
                if (rigidbody.velocity.x > maxbulletspeed) //destroy immediately if velocity is above max bullet speed
                {
                    Destroy(newBullet);
                }
            }
            else //Pocket Duckinator section specifically for leaving a pocket duck
            {
                // With no charge, pressing fire triggers the last decoy that was fired instead.
                // This also applies while the bot is active or the duck is stunned.
                if (_lastPocketDuckinatorBullet != null)
                {
                    _lastPocketDuckinatorBullet.ManualActivation();
                }
            }
                
            
        }
        else if(player.mode == Player.PlayerMode.Default)
        {
            
            if (currentWeapon == WeaponType.Disco && m_DiscoBallCharged) {
                gunAnimator.SetTrigger("Shoot"); //play gun shooting animation

                // generate bullet particles
                Instantiate(shootingParticles, gunTrail.transform.position, gunTrail.transform.rotation);

                RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Characters/Normal/MiniDiscoGunShot");

                GameObject newBullet = Instantiate(bulletDiscoBall,
                    aimGunEndPointTransform.position, aimGunEndPointTransform.rotation);//instantiate bullet prefab at the gun end point position

                IShootable newBulletInterface = newBullet.GetComponent<IShootable>();
                Rigidbody2D rigidbody = newBullet.GetComponent<Rigidbody2D>();

                // Each QuackShot stack adds 30% to the shot impulse. Example: stack 2 gives 1.6
                // times ShootForce.
                rigidbody.AddForce(shootDir * (newBulletInterface.ShootForce * (1 + (
                GameStateService.Instance.GetUpgradeStack(Player.upgradeIdx_09_QuackShot) * 0.3f))), ForceMode2D.Impulse);//add a force to the new bullet in direction of the bullet


                if (rigidbody.velocity.x > maxbulletspeed) //destroy immediately if velocity is above max bullet speed
                {
                    Destroy(newBullet);
                }
                
                // The disco ball is one use: firing it spends the charge and drops back to the
                // normal weapon until ChargeDiscoBall is called again.
                m_DiscoBallCharged = false;
                player.weaponSwitchComponent.SwitchToWeaponType(WeaponType.Normal);
                rootMiniDiscoBall.SetActive(false);
            }
            else
            {
                gunAnimator.SetTrigger("Shoot"); //play gun shooting animation


                // generate bullet particles
                Instantiate(shootingParticles, gunTrail.transform.position, gunTrail.transform.rotation);

                //if not duck annon, then shoot one bullet in the shoot direction else do all this in a different way:
                if (GameStateService.Instance.GetUpgradeStack(Player.upgradeIdx_18_Duckannon) < 1)
                {
                    GameObject newBullet = Instantiate(ActiveBullet,
                        aimGunEndPointTransform.position, aimGunEndPointTransform.rotation);//instantiate bullet prefab at the gun end point position
                    
                    //Inject a reference to this Player, so that the bullet can firewall itself against the local player
                    newBullet.GetComponent<BulletScript>().InjectOwnerID(transform.GetInstanceID());

                    //big duck upgrade scales the bullet
                    float newScale = newBullet.transform.localScale.x * (1.0f + (GameStateService.Instance.GetUpgradeStack(Player.upgradeIdx_08_BigDuck) * 0.6f));
                    newBullet.transform.localScale = new Vector3(newScale, newScale, 0.0f);

                    Rigidbody2D rigidbody = newBullet.GetComponent<Rigidbody2D>();

                    rigidbody.AddForce(shootDir * (bulletForce * (1 + (
                    GameStateService.Instance.GetUpgradeStack(Player.upgradeIdx_09_QuackShot) * 0.3f))), ForceMode2D.Impulse);//add a force to the new bullet in direction of the bullet


                    if (rigidbody.velocity.x > maxbulletspeed) //destroy immediately if velocity is above max bullet speed
                    {
                        Destroy(newBullet);
                    }

                    GameStateService.Instance.BulletsShot(1); // track bullet shots!
                }
                else if (GameStateService.Instance.GetUpgradeStack(Player.upgradeIdx_18_Duckannon) > 0)
                {
                    // Spread step in degrees: 0.3 radians converted to degrees, split into
                    // stack+1 gaps. Example: stack 2 gives 17.19/3 ≈ 5.73 degrees per extra
                    // bullet.
                    var degreePerShot = Mathf.Rad2Deg * (0.3f / (GameStateService.Instance.GetUpgradeStack(Player.upgradeIdx_18_Duckannon) + 1));

                    //first instance of middle shot bullet 
                    GameObject newBullet = Instantiate(ActiveBullet,
                        aimGunEndPointTransform.position, aimGunEndPointTransform.rotation);//instantiate bullet prefab at the gun end point position
                    
                    //Inject a reference to this Player, so that the bullet can firewall itself against the local player
                    newBullet.GetComponent<BulletScript>().InjectOwnerID(transform.GetInstanceID());

                    //big duck upgrade scales the bullet
                    float newScale = newBullet.transform.localScale.x * (1.0f + (GameStateService.Instance.GetUpgradeStack(Player.upgradeIdx_08_BigDuck) * 0.6f));
                    newBullet.transform.localScale = new Vector3(newScale, newScale, 0.0f);
                    
                    Rigidbody2D rigidbody = newBullet.GetComponent<Rigidbody2D>();

                    rigidbody.AddForce(shootDir * (bulletForce * (1 + (
                    GameStateService.Instance.GetUpgradeStack(Player.upgradeIdx_09_QuackShot) * 0.3f))), ForceMode2D.Impulse);//add a force to the new bullet in direction of the bullet


                    if (rigidbody.velocity.x > maxbulletspeed) //destroy immediately if velocity is above max bullet speed
                    {
                        Destroy(newBullet);
                    }
                    GameStateService.Instance.BulletsShot(1); // track shots!

                    
                    for (int i = 0; i < GameStateService.Instance.GetUpgradeStack(Player.upgradeIdx_18_Duckannon); i++)
                    {
                        // Extra bullets start at -15 degrees and step by degreePerShot, so with
                        // stack 2 they go out at about -9.27 and -3.54 degrees. The centre bullet
                        // is fired separately along shootDir.
                        var angle = -15 + ((i + 1) * degreePerShot);
                        Vector2 shootDirNew = Quaternion.Euler(0, 0, angle) * shootDir;
                        shootDirNew.Normalize();
                        GameObject newBullet1 = Instantiate(ActiveBullet,
                            aimGunEndPointTransform.position, aimGunEndPointTransform.rotation);//instantiate bullet prefab at the gun end point position
                        
                        //Inject a reference to this Player, so that the bullet can firewall itself against the local player
                        newBullet1.GetComponent<BulletScript>().InjectOwnerID(transform.GetInstanceID());

                        //big duck upgrade scales the bullet
                        float newScale1 = newBullet1.transform.localScale.x * (1.0f + (GameStateService.Instance.GetUpgradeStack(Player.upgradeIdx_08_BigDuck) * 0.6f));
                        newBullet1.transform.localScale = new Vector3(newScale1, newScale1, 0.0f);

                        Rigidbody2D rigidbody1 = newBullet1.GetComponent<Rigidbody2D>();

                        rigidbody1.AddForce(shootDirNew * (bulletForce * (1 + (
                        GameStateService.Instance.GetUpgradeStack(Player.upgradeIdx_09_QuackShot) * 0.3f))), ForceMode2D.Impulse);//add a force to the new bullet in direction of the bullet


                        if (rigidbody1.velocity.x > maxbulletspeed) //destroy immediately if velocity is above max bullet speed
                        {
                            Destroy(newBullet1);
                        }
                        GameStateService.Instance.BulletsShot(1); // track shots!
                    }
                }

            }

            //if shooting using the laser, decrease the fuel so that player can't use laser cannon forever
            if (bulletTypesIndex == 1)
            {
                player.fuelState.currentFuel -= gigaLaserCost;
                energyNumbersVFX.TickEnergyConsumed(Mathf.FloorToInt(gigaLaserCost));
            }
            // if using explosive bullet, use one of the limited charges
            if (bulletTypesIndex == 2)
            {
                explosiveBulletCharges--;
            }

            // gigaLaserCharges is never decreased here, so this switch depends only on the value
            // set elsewhere.
            if (bulletTypesIndex == 1 && gigaLaserCharges < 1) //zero charges, switch to normal bullets
            {
                SwitchToNormalBullet();
            }
            if (bulletTypesIndex == 2 && explosiveBulletCharges < 1) //zero charges, switch to normal bullets
            {
                SwitchToNormalBullet();
            }
        }
    }

    /// <summary>
    /// applies the direction of the joystick to slash mechanic. 
    /// <remarks> last parameter must be an assigned/defined variable. Do not pass as null.</remarks>
    /// </summary>
    /// <param name="_direction">last direction value assigned to slash.</param>
    public void ValdiateSlashDirection(ref Vector2 _direction){
        if(currentWeapon == WeaponType.Rift)
        {
            // Below 0.1 magnitude the stick counts as released, and the slash uses the last
            // non-zero aim instead. Other weapons leave _direction unchanged.
            if(aimDirectionOutput.magnitude > 0.1f){ //only converts to directional output if the joystick is in use (nonzero magnitude)
                _direction.x = aimDirectionOutput.x;
                _direction.y = aimDirectionOutput.y;
            }
            else{
                _direction.x = lastAimInput.x;
                _direction.y = lastAimInput.y;
            }
        }
        
    }

    public void HandleShooting(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        // Time.timeScale of 0 is taken as paused, and Rift firing is skipped too.
        if (Time.timeScale == 0) //if game is paused, exit
        {
            return;
        }
        
        // With the Rift weapon, fire acts as a dash and does not go through the shot cooldown or
        // the control checks below.
        if (currentWeapon == WeaponType.Rift)
        {
            player.DashInput(true, true);
            return;
        }

        if (context.performed == true
            && !PauseMenu.GameIsPaused
            && !Player.dead
            && Player.canControlPlayer)
        {
            // Each QuackAttack stack takes 20% off the base cooldown. At 5 stacks this reaches
            // zero, and past that it goes negative, so any cooldown check passes.
            shootingCooldown = initialShootingCooldown * (1 - (1 * GameStateService.Instance.GetUpgradeStack(Player.upgradeIdx_06_QuackAttack)) * 0.2f);

            // QuickQuack divides the cooldown by twice its stack. Example: base 0.5 with
            // QuackAttack 1 gives 0.4, and QuickQuack 2 then gives 0.1. A stack of 0 is skipped,
            // so there is no divide by zero.
            if (GameStateService.Instance.GetUpgradeStack(Player.upgradeIdx_15_QuickQuack) > 0) shootingCooldown /= (GameStateService.Instance.GetUpgradeStack(Player.upgradeIdx_15_QuickQuack) * 2);
            {
                // lastShot is only updated on frames that actually fire, so holding fire is
                // limited to one shot per cooldown.
                if (Time.time - lastShot < shootingCooldown) //prevent an player from shooting too much. Triggers on shoot every frame, but lastShot only runs on the shooting frames.
                {
                    return;
                }
            }
            if (OnShoot != null)
            {
                OnShoot();
            }
            Shoot(); //player is shooting
            lastShot = Time.time;
        }
    }

    /// <summary>
    /// Unsubscribes only from services that still exist, so that destroying this during scene
    /// teardown does not recreate or touch destroyed singletons.
    /// </summary>
    void OnDestroy() {
        if (SingletonAsComponent<InputDeviceManager>.IsAlive) {
            InputDeviceManager.Instance.OnSchemeChanged -= DeviceChanged;
            InputDeviceManager.Instance.OnFire -= HandleShooting;
        }

        if (SingletonAsComponent<GameStateService>.IsAlive) {
            GameStateService.Instance.OnWorldItemChanged -= Handle_OnWorldItemChanged;
        }

        if (player != null && player.weaponSwitchComponent != null) {
            player.weaponSwitchComponent.OnWeaponChanged -= Handle_OnWeaponChanged;
        }
    }
}
