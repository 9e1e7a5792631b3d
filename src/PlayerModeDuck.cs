/*
 * Runs a player mode in which the character flies freely by aim input. In this mode bullets can
 * stun it, and while stunned an AI chaser can drag it or a time machine can pull it in and kill
 * it. It also has a fuel-costing glitch state that turns off collisions with several layers.
 * Initialize must run first to cache the collider defaults, scene objects and sprite material, and
 * then the owning Player drives OnUpdate and OnFixedUpdate. OnUpdate turns aim or stun state into
 * aimDirectionOutput and copies it into the core's movement fields, and OnFixedUpdate turns those
 * fields into a rigidbody velocity. Activate and Deactivate swap the collider shape and visuals,
 * and Deactivate also ends the glitch state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeMonkey.Utils;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using UnityEngine.Events;

public class PlayerModeDuck : MonoBehaviour, IPlayerMode
{
    /// <summary>
    /// Refreshed from groundedComp on each OnUpdate while the player has control.
    /// </summary>
    public bool isGrounded;
    public bool isStunned;
    public bool useSmoothChange;
    /// <summary>
    /// True between StartSpecialSkill and ExitSpecialSkill; ExitSpecialSkill returns early when it
    /// is false, so a second exit has no effect.
    /// </summary>
    public bool usingKronoGlitch;
    public float regularDravityScale;
    
    public GameObject kronoGlitchFilter;
    public Animator animator;
    public GameObject visuals;
    public SpriteRenderer m_spriteRenderer;
    public groundedScript groundedComp;

    /// <summary>
    /// Charged once when the skill is pressed, and only if the fuel can cover it.
    /// </summary>
    public int kronoGlitchPenaltyCost = 5;
    /// <summary>
    /// Charged on each ExecuteFuelConsumption call while the glitch state is on, and also the
    /// minimum fuel that must remain for the skill to start.
    /// </summary>
    public int kronoGlitchOngoingCost = 1;
    
    public float regularDragValue = 5f;
    /// <summary>
    /// Scaled by upgradeFactor and the step time to give the velocity per unit of input.
    /// </summary>
    public float maxSpeed = 330;
    /// <summary>
    /// Top speed while being dragged toward the AI; AttractorValidate ramps currentDragSpeed up to
    /// it.
    /// </summary>
    public float dragSpeed = 330;
    public float cirColliderRadius = 0.3f;
    /// <summary>
    /// Exponent on the stack count: upgradeFactor = (1 + stacks)^power, so 3 stacks at 0.4 give
    /// 4^0.4 ≈ 1.74.
    /// </summary>
    public float speedStacksPower = 0.4f;
    /// <summary>
    /// Seconds of stun, counted with the _dt passed to HandleStun.
    /// </summary>
    public float stunDuration = 3f;
    public float stunDistanceToStop = 1f;

    /// <summary>
    /// Weight of the new input velocity against the current velocity when useSmoothChange is on.
    /// </summary>
    [Range(0f,1f)]
    public float smoothFactor = 0.95f;
    
    public Vector2 cirColliderOffset = new Vector2(0f,-0.12f);
    
    /// <summary>
    /// Written to the material while the glitch state is on; the material gets 0 otherwise.
    /// </summary>
    private float materialFrequencyValue = 1f;
    
    [SerializeField]
    [Range(0f,1f)]
    private float horzVelFactor = 1f;
    
    [SerializeField]
    [Range(0f,1f)]
    private float vertVelFactor = 1f;
    
    /// <summary>
    /// Gamepad stick vectors shorter than this count as no input.
    /// </summary>
    [SerializeField]
    [Range(0f,1f)]
    private float gamepadAimThresholdValue = 0.25f;
            
    /// <summary>
    /// World distance from the duck to the mouse below which mouse aim gives no input.
    /// </summary>
    [SerializeField]
    [Range(0f,10f)]
    private float mouseAimThresholdMin = 1f;
            
    /// <summary>
    /// Also used by AttractorValidate as the distance at which the drag reaches full dragSpeed.
    /// </summary>
    [SerializeField]
    [Range(0f,10f)]
    private float mouseAimThresholdMax = 5f;
            
    /// <summary>
    /// Downward input while stunned and not attracted; HandleMovement multiplies it by
    /// upgradedMaxSpeed like any other input.
    /// </summary>
    [SerializeField]
    [Range(0f,10f)]
    private float stunFallingSpeed = 2f;
            
    /// <summary>
    /// The stunned state swaps this rotation and leftVisualRotation, so a stunned duck faces the
    /// other way.
    /// </summary>
    [SerializeField]
    private Vector3 rightVisualRotation = new Vector3(0f, -180f,0);
    
    [SerializeField]
    private Vector3 leftVisualRotation = Vector3.zero;
    
    /// <summary>
    /// The time machine kill only starts inside this distance, and only while the duck is stunned
    /// and the bot is active.
    /// </summary>
    public float timeMachineKillDistance = 2f;
    public float timeMachineDragTime = 0.5f;
    public float timeMachineKillTime = 2f;

    /// <summary>
    /// True during the duckinator merge and the time machine death, and it blocks special skill
    /// input.
    /// </summary>
    public bool IsImmune => duckinatorImmunity;
    public bool IsWaitingToDie => waitingToDie;

    private Player core;
    private CircleCollider2D cirCollider;
    private DrParaducksIAControllerManual aiController;
    private TimeMachine timeMachine;

    private Vector2 defaultCirColliderOffset;
    private bool duckinatorImmunity,beingAttracted;
    private float defaultCirColliderRadius;
    private float initialAnimatorSpeed;
    private float speedStacks;
    private float oneMinusSmoothFactor;
    private float upgradedMaxSpeed;
    private float upgradeFactor;
    /// <summary>
    /// Seconds since the last ApplyStun call; both stunning and unstunning reset it.
    /// </summary>
    private float stunETA;

    private const string strIsStunned = "isStunned";
    private const string strIsCaptured = "isCaptured";
    private const string strIsGlitch = "isGlitch";
    private const string strIsDying = "isDying";
    private Material glitchedMaterial;
    private const string materialKeyFrequency = "_noiseFrequency";

    /// <summary>
    /// The per-frame input vector, set by aiming, by the stun fall or by the pull toward the AI;
    /// HandleInput copies it into the core.
    /// </summary>
    public Vector2 aimDirectionOutput;

    public UnityEvent OnGlitchModeStart;
    public UnityEvent OnGlitchModeFinish;

    private bool waitingToDie;
    /// <summary>
    /// Evaluated at elapsed time divided by timeMachineDragTime to give the lerp weight.
    /// </summary>
    public AnimationCurve timeMachineDragCurve;
    /// <summary>
    /// Set once the drag ends; OnUpdate then pins the player to the time machine before it checks
    /// waitingToDie, so the pin still holds during the death wait.
    /// </summary>
    private bool fixToTimeMachinePos;
    /// <summary>
    /// Set by AttractorValidate and read by HandleMovement only while beingAttracted.
    /// </summary>
    private float currentDragSpeed;

    private PrilavelParaducksIAObject drParadoxBot;
    
    /// <summary>
    /// Must run before the other methods, since they use the cached collider, scene objects and
    /// material. Renderer.material gives this renderer its own material instance, so the frequency
    /// changes here do not touch other sprites. Setting the frequency to 0 starts the glitch effect
    /// off.
    /// </summary>
    public void Initialize (Player _core) {
        core = _core;
        cirCollider = _core.GetComponent<CircleCollider2D>();
        this.aiController = FindObjectOfType<DrParaducksIAControllerManual>();
        timeMachine = FindObjectOfType<TimeMachine>();
        drParadoxBot = FindObjectOfType<PrilavelParaducksIAObject>();
        
        defaultCirColliderRadius = cirCollider.radius;
        defaultCirColliderOffset = cirCollider.offset;
        initialAnimatorSpeed = animator.speed;
        
        glitchedMaterial = m_spriteRenderer.material;
        glitchedMaterial.SetFloat(materialKeyFrequency, 0f);
    }
    
    /// <summary>
    /// The position pin runs first because a waiting duck returns right after it. The stun, aiming
    /// and input steps run only while the player is alive and controllable.
    /// </summary>
    public void OnUpdate(float _dt, float _udt) {
        if (fixToTimeMachinePos) {
            core.transform.position = timeMachine.transform.position;
        }

        if (waitingToDie) {
            return;
        }
        
        if (!Player.dead && Player.canControlPlayer) {
            isGrounded = groundedComp.isGrounded;
            
            // A free duck takes its input from aiming, and a stunned duck takes it from
            // HandleStun; in either case HandleInput then passes the result on.
            if (!isStunned) {
                beingAttracted = false;
                HandleAiming();
            } else {
                HandleStun(_dt);
            }
            
            HandleInput();
            
            // The kill check runs only while a time machine exists and is not yet charged.
            if (timeMachine != null && !timeMachine.isCharged) {
                HandleDeadProximity();
            }
        }
        
        // While stunned, player-versus-default collisions are turned off; they come back when the
        // stun ends.
        Physics2D.IgnoreLayerCollision(Player.layerPlayer,Player.layerDefault, isStunned);
    }

    /// <summary>
    /// Horizontal movement of 0 leaves the facing unchanged, so the duck keeps its last direction.
    /// </summary>
    public void OnFixedUpdate(float _dt) {
        if (waitingToDie) {
            return;
        }
        HandleMovement(_dt);

        if (core.horizontalMovement > 0) {
            SetVisualDirection(true);
            return;
        }
        if (core.horizontalMovement < 0) {
            SetVisualDirection(false);
        }
    }

    /// <summary>
    /// Applies this mode's physics and collider shape; Deactivate restores the collider values
    /// cached in Initialize.
    /// </summary>
    public void Activate() {
        core.RigBody.gravityScale = regularDravityScale;
        core.RigBody.drag = regularDragValue;
        cirCollider.radius = cirColliderRadius;
        cirCollider.offset = cirColliderOffset;
        visuals.SetActive(true);
    }
    
    public void Deactivate() {
        visuals.SetActive(false);
        cirCollider.radius = defaultCirColliderRadius;
        cirCollider.offset = defaultCirColliderOffset;
        if (usingKronoGlitch) {
            ExitSpecialSkill();
        }
    }
    
    
    /// <summary>
    /// Because the timer resets on every call, a second stun while already stunned restarts the
    /// full stunDuration.
    /// </summary>
    public void ApplyStun(bool _stunned) {
        stunETA = 0;
        isStunned = _stunned;
        animator.SetBool(strIsStunned, _stunned);
        if (_stunned) {
            RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Characters/Normal/PlayableDuckStunned");
        }
    }

    /// <summary>
    /// Charges the ongoing cost on each call while the glitch state is on, and ends the state once
    /// fuel is at or below zero.
    /// </summary>
    public void ExecuteFuelConsumption() {
        if (usingKronoGlitch) {
            var consumedFuel = 0;
            if (usingKronoGlitch) {
                consumedFuel += kronoGlitchOngoingCost;
            }
            core.ConsumeFuel(consumedFuel);
            if (core.fuelState.currentFuel <= 0 && usingKronoGlitch) {
                ExitSpecialSkill();
            }
        }
    }

    public void HandleInput() {
        core.horizontalMovement = aimDirectionOutput.x;
        core.verticalMovement = aimDirectionOutput.y;
    }

    /// <summary>
    /// A gamepad uses the stick with a dead zone. Mouse aim uses the vector from the duck to the
    /// mouse in world space, which is zeroed below mouseAimThresholdMin and normalized beyond
    /// length 1. With a minimum of 1, a distance of 0.5 gives zero and a distance of 3 gives a unit
    /// vector. With a minimum of 0.5, a distance of 0.8 keeps its length of 0.8, so the duck moves
    /// slower.
    /// </summary>
    private void HandleAiming() {
        if (InputDeviceManager.Instance.gamepad) {
            var dirVector = InputDeviceManager.Instance.MoveDuckOutputValue;

            if (dirVector.magnitude < this.gamepadAimThresholdValue) {
                dirVector = Vector2.zero;
            }
            
            aimDirectionOutput = dirVector;

            return;
        }

        var mouseObjectVector = UtilsClass.GetMouseWorldPosition() - transform.position;
        var mouseObjectVectorMagnitude = mouseObjectVector.magnitude;

        mouseObjectVector =
            mouseObjectVectorMagnitude < this.mouseAimThresholdMin
                ? Vector3.zero
                : mouseObjectVector;
        mouseObjectVector = mouseObjectVectorMagnitude > 1f ? mouseObjectVector.normalized : mouseObjectVector;
        
        aimDirectionOutput = mouseObjectVector;
    }

    /// <summary>
    /// While no attractor is chasing, the duck drifts downward. While one is chasing, it is steered
    /// toward the AI. In both cases the stun ends once stunETA reaches stunDuration.
    /// </summary>
    private void HandleStun(float _dt) {
        if (isStunned) {
            beingAttracted = TryFindAttractor();
            animator.SetBool(strIsCaptured, beingAttracted);
            if (!beingAttracted) {
                aimDirectionOutput.x = 0f;
                aimDirectionOutput.y = - stunFallingSpeed;
            } else {
                AttractorValidate();
            }

            this.stunETA += _dt;
            if (this.stunETA >= this.stunDuration) {
                ApplyStun(false);
            }
        } else {
            beingAttracted = false;
        }
    }

    /// <summary>
    /// Points the input at the AI position and scales the drag speed linearly with distance. With
    /// dragSpeed 330 and mouseAimThresholdMax 5, a distance of 2 gives 132, and any distance of 5
    /// or more gives 330.
    /// </summary>
    private void AttractorValidate() {
        
        var delta = (Vector2)(aiController.GetAIPosition() - transform.position);
        var distance = delta.magnitude;

        aimDirectionOutput = delta.normalized;
        
        currentDragSpeed = Mathf.Min(distance * dragSpeed / mouseAimThresholdMax, dragSpeed);
    }

    /// <summary>
    /// The duck counts as attracted only when an AI controller exists and is chasing.
    /// </summary>
    private bool TryFindAttractor() {
        if (this.aiController == null) {
            return false;
        }
        return this.aiController.chaising;
    }

    /// <summary>
    /// Sets the velocity straight from input instead of adding force. With maxSpeed 330, a step of
    /// 0.02 and a factor of 1, full input gives 6.6 units per second. With smoothing, the result is
    /// 0.95 × new plus 0.05 × current velocity at the default factor.
    /// </summary>
    private void HandleMovement(float _dt) {
        var force = core.RigBody.velocity; 

        oneMinusSmoothFactor = 1f - smoothFactor;

        // Rebuilt from 1 on each step, so stacks never build up across frames.
        this.speedStacks = 1f;
        this.speedStacks += GameStateService.Instance.GetUpgradeStack(Player.upgradeIdx_00_PatoGonzalez);
        this.upgradeFactor = Mathf.Pow(this.speedStacks,this.speedStacksPower);

        // While dragged, the animation plays at its base speed and the drag speed stands in for
        // maxSpeed; otherwise upgrades also speed up the animation.
        if (this.beingAttracted) {
            this.animator.speed = this.initialAnimatorSpeed;
            this.upgradedMaxSpeed = this.currentDragSpeed  * this.upgradeFactor * _dt;
        } else {
            this.animator.speed = this.initialAnimatorSpeed * this.upgradeFactor;
            this.upgradedMaxSpeed = this.maxSpeed * this.upgradeFactor * _dt;
        }

        var finalHorizontalSpeed = upgradedMaxSpeed * core.horizontalMovement;
        var finalVerticalSpeed = upgradedMaxSpeed * core.verticalMovement;
        
        var finalInputVel = new Vector2(finalHorizontalSpeed, finalVerticalSpeed);
        
        if(useSmoothChange)
            finalInputVel = finalInputVel * smoothFactor + force * oneMinusSmoothFactor;
        
        core.RigBody.velocity = finalInputVel;
    }

    /// <summary>
    /// Records the facing on the core. While stunned, the rotation pair is swapped.
    /// </summary>
    private void SetVisualDirection(bool _right) {
        core.playerIsFacingRight = _right;

        if (_right) {
            visuals.transform.localEulerAngles = isStunned ? 
                leftVisualRotation
                : rightVisualRotation;
            return;
        }
        
        visuals.transform.localEulerAngles = isStunned
            ? rightVisualRotation
            : leftVisualRotation;
    }
    
    /// <summary>
    /// Handles the trigger by what it hit: a lethal bullet stuns the duck, a waiting duckinator
    /// merges with it, and a mini disco ball that can be collected is retrieved.
    /// </summary>
    public void OnTriggerDetected(Collider2D other) {
        var bullet = other.gameObject.GetComponent<BulletScript>();

        if (bullet != null) {
            if (bullet.canKillPlayer) {
                // The shield state is read before TakeDamage, so the state from before the hit
                // decides whether the stun applies.
                var shield = core.shieldIsActive;
                
                core.TakeDamage(0);

                if (!core.godMode && !shield) {
                    ApplyStun(true);
                }
                
                // The bullet is removed whether or not the stun applied.
                bullet.KillBulletCoroutine();
            }
        }else if(other.gameObject.CompareTag(TagsConstants.DUCKINATOR_TAG)) {
            
            var duckinator =  other.gameObject.GetComponent<Duckinator>();
            
            if (duckinator != null && duckinator.IsWaitingForDuckPlayer) {
          
                // Immunity and the loss of control last until the merge callback. The callback
                // gives control back, switches the player to Default mode and selects the normal
                // weapon.
                duckinatorImmunity = true;
                core.DisableControl();
                ExitSpecialSkill();
                duckinator.MergeDuckWithAI(core.transform,() => {
                    core.EnableControl();
                    duckinatorImmunity = false;
                    core.TransformIntoMode(Player.PlayerMode.Default);
                    core.weaponSwitchComponent.SwitchToWeaponType(WeaponType.Normal);
                });
            }
        } else if (other.gameObject.CompareTag(TagsConstants.DISCOBALL_TRIGGER_TAG)) {
            var miniDiscoBall = other.gameObject.GetComponentInParent<DiscoBall>();
            
            // Recolección de discoballs como jugador
            if (miniDiscoBall != null && miniDiscoBall.IsABullet && !miniDiscoBall.IsSpawnSafeTime) {
                core.RetrieveMiniDiscoBall(miniDiscoBall.gameObject);
            }
        }

        
    }
    
    /// <summary>
    /// All conditions must hold: the machine is uncharged, the bot is active, no death is already
    /// pending, the duck is stunned and it is close enough.
    /// </summary>
    private void HandleDeadProximity() {
        if (timeMachine.isCharged) {
            return;
        }

        if (drParadoxBot == null || !drParadoxBot.IsActive) {
            return;
        }
        
        if (this.waitingToDie) {
            return;
        }

        if (!this.isStunned) {
            return;
        }

        var dist = Vector3.Distance(core.transform.position, timeMachine.transform.position);

        if (dist < this.timeMachineKillDistance) {
            // Set before the coroutine starts, so it starts only once; it also stops all further
            // update and movement handling in this mode.
            this.waitingToDie = true;
            StartCoroutine(StartTimeMachineDeath());
        }
    }

    /// <summary>
    /// Lerps the player from its start to the machine position captured at the start, over
    /// timeMachineDragTime using Time.deltaTime. It then pins the player, starts the machine's
    /// charging animation, waits timeMachineKillTime, spawns an egg and kills the player.
    /// </summary>
    private IEnumerator StartTimeMachineDeath() {
        var eta = 0f;
        var from = core.transform.position;
        var to = timeMachine.transform.position;
        duckinatorImmunity = true;
        
        animator.SetBool(strIsDying, true);
        
        do {
            eta += Time.deltaTime;
            float eval = timeMachineDragCurve.Evaluate(eta / timeMachineDragTime);
            core.transform.position = Vector3.Lerp(from, to, eval);
            yield return 0;
        } while (eta < this.timeMachineDragTime);
        
        fixToTimeMachinePos = true;
        timeMachine.animator.SetBool("charging",true);
        
        yield return new WaitForSeconds(this.timeMachineKillTime);

        timeMachine.SpawnRandomEgg();
        
        core.die();
    }
    
    /// <summary>
    /// A press charges the penalty only if fuel covers it, then starts the skill if the remaining
    /// fuel covers the ongoing cost and the game is not paused. With fuel 7, penalty 5 and ongoing
    /// cost 1, fuel drops to 2 and the skill starts. With fuel 3, no penalty is taken and the skill
    /// still starts. A release ends the skill unless the game is paused.
    /// </summary>
    public void ExecuteInputSpecialSkill(bool _canceled) {
        if (duckinatorImmunity) {
            return;
        }

        if (!_canceled) {
            if (isStunned) {
                return;
            }
            
            if (core.fuelState.currentFuel - kronoGlitchPenaltyCost >= 0) {
                core.ConsumeFuel(kronoGlitchPenaltyCost);    
            }

            if (core.fuelState.currentFuel - kronoGlitchOngoingCost >= 0 && !PauseMenu.GameIsPaused) {
                StartSpecialSkill();
            }
        } else {
            if (!PauseMenu.GameIsPaused) {
                ExitSpecialSkill();
            }
        }
    }
    
    /// <summary>
    /// Plays the activation sound, sets the global audio parameter to 0, turns on the shader noise
    /// and filter, and stops the player colliding with the listed layers. It also stops player
    /// triggers from meeting bullets, then notifies the core and listeners. ExitSpecialSkill undoes
    /// each of these steps.
    /// </summary>
    private void StartSpecialSkill() {
        FMODUnity.RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Characters/Normal/KronoGlitchActivate");
        FMODUnity.RuntimeManager.StudioSystem.setParameterByName("KronoGlitchActivate", 0f);
        usingKronoGlitch = true;
        glitchedMaterial.SetFloat(materialKeyFrequency, materialFrequencyValue);
        this.kronoGlitchFilter.SetActive(true);
        Physics2D.IgnoreLayerCollision(Player.layerPlayer,Player.layerIgnoreWithSlash, true);
        Physics2D.IgnoreLayerCollision(Player.layerPlayer,Player.layerLava, true);
        Physics2D.IgnoreLayerCollision(Player.layerPlayer,Player.layerGate, true);
        Physics2D.IgnoreLayerCollision(Player.layerPlayer,Player.layerEnemy, true);
        Physics2D.IgnoreLayerCollision(Player.layerPlayerTriggerCollider,Player.layerBullet, true);
        this.animator.SetBool(strIsGlitch, true);
        core.OnKronoGlitchChange?.Invoke(true);
        OnGlitchModeStart?.Invoke();
    }
    
    public void ExitSpecialSkill() {
        if (!usingKronoGlitch) {
            return;
        }

        FMODUnity.RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Characters/Normal/KronoGlitchDeactivate");
        FMODUnity.RuntimeManager.StudioSystem.setParameterByName("KronoGlitchActivate", 1f);
        usingKronoGlitch = false;
        glitchedMaterial.SetFloat(materialKeyFrequency, 0f);
        this.kronoGlitchFilter.SetActive(false);
        Physics2D.IgnoreLayerCollision(Player.layerPlayer,Player.layerIgnoreWithSlash, false);
        Physics2D.IgnoreLayerCollision(Player.layerPlayer,Player.layerLava, false);
        Physics2D.IgnoreLayerCollision(Player.layerPlayer,Player.layerGate, false);
        Physics2D.IgnoreLayerCollision(Player.layerPlayer,Player.layerEnemy, false);
        Physics2D.IgnoreLayerCollision(Player.layerPlayerTriggerCollider,Player.layerBullet, false);
        this.animator.SetBool(strIsGlitch, false);
        core.OnKronoGlitchChange?.Invoke(false);
        OnGlitchModeFinish?.Invoke();
    }
}
