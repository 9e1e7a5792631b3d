using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Platform form of the player: runs and jumps with the move input, dashes on charges that refill
/// over time, slows time with the fuel-costing slow-mo skill and, with the InvertGravity upgrade,
/// flips gravity by jumping in mid-air.
/// </summary>
public class PlayerModeDefault : MonoBehaviour, IPlayerMode
{
    #region Variables

    /// <summary>
    /// Static so hit-stops and pickups can ask without a reference; reset by every dash end.
    /// </summary>
    public static bool isDashing;

    public bool usingSlowMoPower;
    public bool isGrounded;
    public bool readyToUpdate;
    public float regularGravityScale = 3f;
    public float regularDragValue = 0f;

    public Animator animator;
    public GameObject visuals;
    public SpriteRenderer m_spriteRenderer;
    public GameObject playerAimGunGameObject;
    public groundedScript groundedComp;

    [Header("Movement")]
    public float maxSpeed = 330;
    public float speedStacksPower = 0.4f;
    public float jumpForce = 13f;
    public float higherJumpPerStack = 0.15f;
    [Range(0f,1f)]
    public float jumpCutFactor = 0.5f;
    public float fallMultiplier = 2f;
    [Range(0f,1f)]
    public float moveDeadZone = 0.2f;

    [Header("Dash")]
    public int baseDashCharges = 1;
    public float dashSpeed = 25f;
    public float dashDuration = 0.15f;
    public float dashRechargeTime = 1f;

    [Header("Slow motion")]
    [Range(0.05f,1f)]
    public float slowMoTimeScale = 0.5f;
    [Range(0.1f,1f)]
    public float slowDuckFactorPerStack = 0.8f;
    public int slowMoPenaltyCost = 5;
    public int slowMoOngoingCost = 2;
    public int invertedGravityOngoingCost = 2;

    public bool IsImmune => m_duckinatorImmunity || (isDashing && m_riftSlashing);

    private const float defaultFixedDeltaTime = 0.02f;
    private const float gravityValue = 9.81f;
    private const string strWalking = "walking";
    private const string strGrounded = "grounded";
    private const string strYVelocity = "yVelocity";
    private const string strIsDashing = "isDashing";

    private Player core;
    private bool m_duckinatorImmunity;
    private bool m_riftSlashEnabled;
    private bool m_riftSlashing;
    private bool m_canInvertGravity;
    private bool m_crouching;
    private int m_maxDashCharges = 1;
    private int m_dashCharges = 1;
    private float m_dashRechargeETA;
    private Coroutine m_dashRoutine;
    private float m_gravityScaleBeforeDash;

    #endregion

    #region Setup

    /// <summary>
    /// Must run before Activate or any update. Reads whether the rift slasher is already unlocked
    /// and listens for it being completed during the level.
    /// </summary>
    public void Initialize(Player _core)
    {
        core = _core;
        m_riftSlashEnabled = GameStateService.Instance.IsWorldItemCompleteForID(PlayerConstants.ID_WORLDITEM_RIFTSLASHER);
        GameStateService.Instance.OnWorldItemChanged += Handle_OnWorldItemChanged;
        InputDeviceManager.Instance.OnCrouch += Handle_OnCrouch;
        isDashing = false;
    }

    private void OnDestroy()
    {
        if (SingletonAsComponent<GameStateService>.IsAlive)
        {
            GameStateService.Instance.OnWorldItemChanged -= Handle_OnWorldItemChanged;
        }
        if (SingletonAsComponent<InputDeviceManager>.IsAlive)
        {
            InputDeviceManager.Instance.OnCrouch -= Handle_OnCrouch;
        }
    }

    public void Activate()
    {
        core.RigBody.gravityScale = regularGravityScale;
        core.RigBody.drag = regularDragValue;
        visuals.SetActive(true);
        playerAimGunGameObject.SetActive(true);
    }

    public void Deactivate()
    {
        ExitSpecialSkill();
        EndDash();
        core.horizontalMovement = 0;
        OneWayPlatform.pressingDown = false;
        visuals.SetActive(false);
        playerAimGunGameObject.SetActive(false);
    }

    #endregion

    #region Update

    public void OnUpdate(float _dt, float _udt)
    {
        if (!readyToUpdate)
        {
            return;
        }

        isGrounded = groundedComp.isGrounded;
        bool hasControl = !Player.dead && Player.canControlPlayer && !core.CinematicInputBlocked;

        Vector2 move = hasControl ? InputDeviceManager.Instance.MoveDuckOutputValue : Vector2.zero;
        core.horizontalMovement = Mathf.Abs(move.x) < moveDeadZone ? 0f : Mathf.Sign(move.x);
        core.verticalMovement = move.y;
        OneWayPlatform.pressingDown = hasControl && (m_crouching || move.y < -0.5f);

        // Charges come back one at a time while below the maximum.
        if (m_dashCharges < m_maxDashCharges)
        {
            m_dashRechargeETA += _dt;
            if (m_dashRechargeETA >= dashRechargeTime)
            {
                m_dashRechargeETA = 0;
                m_dashCharges++;
            }
        }

        animator.SetBool(strWalking, core.horizontalMovement != 0 && isGrounded);
        animator.SetBool(strGrounded, isGrounded);
        animator.SetFloat(strYVelocity, core.RigBody.velocity.y * GravitySign);
    }

    public void OnFixedUpdate(float _dt)
    {
        if (isDashing)
        {
            return;
        }

        // Same curve as the duck form: 1 + stacks raised to speedStacksPower.
        float upgradeFactor = Mathf.Pow(1f + GameStateService.Instance.GetUpgradeStack(Player.upgradeIdx_00_PatoGonzalez), speedStacksPower);
        Vector2 velocity = core.RigBody.velocity;
        velocity.x = core.horizontalMovement * maxSpeed * upgradeFactor * _dt;

        // Extra gravity while falling gives a snappier arc than the rise.
        if (velocity.y * GravitySign < 0)
        {
            velocity += Physics2D.gravity * (fallMultiplier - 1) * _dt;
        }
        core.RigBody.velocity = velocity;

        if (core.horizontalMovement > 0)
        {
            SetVisualDirection(true);
        }
        else if (core.horizontalMovement < 0)
        {
            SetVisualDirection(false);
        }
    }

    private float GravitySign => core.gravityInverted ? -1f : 1f;

    private void SetVisualDirection(bool _right)
    {
        core.playerIsFacingRight = _right;
        Vector3 scale = visuals.transform.localScale;
        scale.x = Mathf.Abs(scale.x) * (_right ? 1f : -1f);
        visuals.transform.localScale = scale;
    }

    #endregion

    #region Jump & Gravity

    /// <summary>
    /// Performed jumps from the ground, or flips gravity in mid-air with the upgrade. Canceled cuts
    /// the rise, so a short press gives a short jump.
    /// </summary>
    public void ExecuteInputJump(bool _canceled)
    {
        OneWayPlatform.pressingJump = !_canceled;
        Vector2 velocity = core.RigBody.velocity;

        if (_canceled)
        {
            if (velocity.y * GravitySign > 0)
            {
                velocity.y *= jumpCutFactor;
                core.RigBody.velocity = velocity;
            }
            return;
        }

        if (isGrounded)
        {
            float stacks = GameStateService.Instance.GetUpgradeStack(Player.upgradeIdx_12_HigherDuck);
            velocity.y = jumpForce * (1f + stacks * higherJumpPerStack) * GravitySign;
            core.RigBody.velocity = velocity;
            isGrounded = false;
        }
        else if (m_canInvertGravity && !isDashing)
        {
            // Flipping back is always allowed; flipping needs fuel for at least one tick.
            if (core.gravityInverted || core.fuelState.currentFuel >= invertedGravityOngoingCost)
            {
                SetGravityInverted(!core.gravityInverted);
            }
        }
    }

    /// <summary>
    /// Reads the InvertGravity stack; losing the upgrade restores normal gravity.
    /// </summary>
    public void UpgradeInvertGravity()
    {
        m_canInvertGravity = GameStateService.Instance.GetUpgradeStack(Player.upgradeIdx_17_InvertGravity) > 0;
        if (!m_canInvertGravity && core.gravityInverted)
        {
            SetGravityInverted(false);
        }
    }

    /// <summary>
    /// Gravity is global, so it is flipped in Physics2D; the player is mirrored vertically so its
    /// ground check faces the new floor.
    /// </summary>
    private void SetGravityInverted(bool _inverted)
    {
        core.gravityInverted = _inverted;
        Physics2D.gravity = new Vector2(0, _inverted ? gravityValue : -gravityValue);
        Vector3 scale = core.transform.localScale;
        scale.y = Mathf.Abs(scale.y) * (_inverted ? -1f : 1f);
        core.transform.localScale = scale;
        core.OnGravityChanged?.Invoke(_inverted);
    }

    private void Handle_OnCrouch(InputAction.CallbackContext _context)
    {
        if (_context.started)
        {
            m_crouching = true;
        }
        else if (_context.canceled)
        {
            m_crouching = false;
        }
    }

    #endregion

    #region Dash

    /// <summary>
    /// Base charges plus one per DashCharges stack, all refilled.
    /// </summary>
    public void DashCharges()
    {
        m_maxDashCharges = baseDashCharges + GameStateService.Instance.GetUpgradeStack(Player.upgradeIdx_20_DashCharges);
        m_dashCharges = m_maxDashCharges;
        m_dashRechargeETA = 0;
    }

    /// <summary>
    /// A regular dash goes along the move input or the facing side. A free-move dash is the rift
    /// slash: it follows the aim, shows the slasher and makes the player immune while it lasts.
    /// </summary>
    public void ExecuteInputDashSkill(bool _freeMove)
    {
        if (isDashing || m_dashCharges < 1 || m_duckinatorImmunity)
        {
            return;
        }
        if (_freeMove && !m_riftSlashEnabled)
        {
            return;
        }

        Vector2 direction;
        if (_freeMove)
        {
            direction = core.playerIsFacingRight ? Vector2.right : Vector2.left;
            core.playerAimGun.ValdiateSlashDirection(ref direction);
        }
        else
        {
            direction = core.horizontalMovement != 0
                ? new Vector2(core.horizontalMovement, 0)
                : (core.playerIsFacingRight ? Vector2.right : Vector2.left);
        }

        if (direction == Vector2.zero)
        {
            return;
        }

        m_dashCharges--;
        m_dashRoutine = StartCoroutine(DashRoutine(direction.normalized, _freeMove));
    }

    private IEnumerator DashRoutine(Vector2 _direction, bool _riftSlash)
    {
        isDashing = true;
        m_riftSlashing = _riftSlash;
        animator.SetBool(strIsDashing, true);
        if (_riftSlash && core.lightsaber != null)
        {
            core.lightsaber.SetActive(true);
        }

        // Gravity is off for the dash so it keeps a straight line; EndDash gives it back.
        m_gravityScaleBeforeDash = core.RigBody.gravityScale;
        core.RigBody.gravityScale = 0;
        core.RigBody.velocity = _direction * dashSpeed;

        yield return new WaitForSeconds(dashDuration);

        // A quarter of the dash speed is kept so the dash eases into normal movement.
        core.RigBody.velocity = _direction * (dashSpeed * 0.25f);
        m_dashRoutine = null;
        EndDash();
    }

    private void EndDash()
    {
        if (!isDashing)
        {
            return;
        }
        if (m_dashRoutine != null)
        {
            StopCoroutine(m_dashRoutine);
            m_dashRoutine = null;
        }
        isDashing = false;
        m_riftSlashing = false;
        animator.SetBool(strIsDashing, false);
        if (core.lightsaber != null)
        {
            core.lightsaber.SetActive(false);
        }
        core.RigBody.gravityScale = m_gravityScaleBeforeDash;
    }

    /// <summary>
    /// Enables or disables the rift slasher (world 1 item); the QA tool turns it off when it
    /// resets that item.
    /// </summary>
    public void SetRiftSlashState(bool _active)
    {
        m_riftSlashEnabled = _active;
        if (!_active && m_riftSlashing)
        {
            EndDash();
        }
    }

    /// <summary>
    /// Same flow as the gun's world items: once the rift slasher completes, slow motion ends, the
    /// weapon is unlocked and the unlock popup and achievement fire once.
    /// </summary>
    private void Handle_OnWorldItemChanged()
    {
        if (m_riftSlashEnabled || !GameStateService.Instance.IsWorldItemCompleteForID(PlayerConstants.ID_WORLDITEM_RIFTSLASHER))
        {
            return;
        }

        if (core.IsUsingSlowMoPower)
        {
            core.ExitTimeAction();
        }
        SetRiftSlashState(true);
        core.weaponSwitchComponent.UnlockWeapon(WeaponType.Rift);
        core.OnUnlockRiftSlasher?.Invoke();
        AchievementsService.Instance.UnlockAchievement(AchievementsConstants.RIFT_SLASHER);
    }

    #endregion

    #region Slow motion

    /// <summary>
    /// Drains the ongoing costs of slow motion and inverted gravity; an empty tank ends both.
    /// </summary>
    public void ExecuteFuelConsumption()
    {
        int consumedFuel = 0;
        if (usingSlowMoPower)
        {
            consumedFuel += slowMoOngoingCost;
        }
        if (core.gravityInverted)
        {
            consumedFuel += invertedGravityOngoingCost;
        }
        core.ConsumeFuel(consumedFuel);

        if (core.fuelState.currentFuel <= 0)
        {
            ExitSpecialSkill();
            if (core.gravityInverted)
            {
                SetGravityInverted(false);
            }
        }
    }

    public void ExecuteInputSpecialSkill(bool _canceled)
    {
        if (m_duckinatorImmunity)
        {
            return;
        }

        if (!_canceled)
        {
            if (usingSlowMoPower)
            {
                return;
            }

            // As in the duck form, the penalty is charged only when covered, and the skill starts
            // if one ongoing tick is still affordable.
            if (core.fuelState.currentFuel - slowMoPenaltyCost >= 0)
            {
                core.ConsumeFuel(slowMoPenaltyCost);
            }

            if (core.fuelState.currentFuel - slowMoOngoingCost >= 0 && !PauseMenu.GameIsPaused)
            {
                StartSpecialSkill();
            }
        }
        else if (!PauseMenu.GameIsPaused)
        {
            ExitSpecialSkill();
        }
    }

    private void StartSpecialSkill()
    {
        usingSlowMoPower = true;
        // Each SlowDuck stack slows time further, never below a tenth of normal speed.
        float stacks = GameStateService.Instance.GetUpgradeStack(Player.upgradeIdx_24_SlowDuck);
        Time.timeScale = Mathf.Max(0.1f, slowMoTimeScale * Mathf.Pow(slowDuckFactorPerStack, stacks));
        Time.fixedDeltaTime = defaultFixedDeltaTime * Time.timeScale;
        core.OnSlowmoChanged?.Invoke(true);
    }

    /// <summary>
    /// Idempotent, so death, teleport, pause and the fuel drain can all call it. Normal speed is
    /// restored unless the game is paused, whose own timeScale wins.
    /// </summary>
    public void ExitSpecialSkill()
    {
        if (!usingSlowMoPower)
        {
            return;
        }

        usingSlowMoPower = false;
        if (!PauseMenu.GameIsPaused)
        {
            Time.timeScale = 1f;
        }
        Time.fixedDeltaTime = defaultFixedDeltaTime;
        core.OnSlowmoChanged?.Invoke(false);
    }

    #endregion

    #region Triggers

    public void OnTriggerDetected(Collider2D other)
    {
        var bullet = other.gameObject.GetComponent<BulletScript>();

        if (bullet != null)
        {
            // The player's own bullets are ignored through the owner id.
            if (bullet.canKillPlayer && bullet.OwnerID != core.transform.GetInstanceID())
            {
                core.TakeDamage(1);
                bullet.KillBulletCoroutine();
            }
        }
        else if (other.gameObject.CompareTag(TagsConstants.DUCKINATOR_TAG))
        {
            var duckinator = other.gameObject.GetComponent<Duckinator>();

            if (duckinator != null && duckinator.IsWaitingForDefaultPlayer)
            {
                // Immune and without control until the Duckinator hands back a duck.
                m_duckinatorImmunity = true;
                core.DisableControl();
                ExitSpecialSkill();
                EndDash();
                duckinator.ConvertIntoDuck(core.transform, () =>
                {
                    core.EnableControl();
                    m_duckinatorImmunity = false;
                    core.TransformIntoMode(Player.PlayerMode.Duck);
                });
            }
        }
        else if (other.gameObject.CompareTag(TagsConstants.DISCOBALL_TRIGGER_TAG))
        {
            var miniDiscoBall = other.gameObject.GetComponentInParent<DiscoBall>();

            if (miniDiscoBall != null && miniDiscoBall.IsABullet && !miniDiscoBall.IsSpawnSafeTime)
            {
                core.RetrieveMiniDiscoBall(miniDiscoBall.gameObject);
            }
        }
    }

    #endregion
}
