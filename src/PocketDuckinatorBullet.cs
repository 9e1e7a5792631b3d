/*
 * Projectile that swaps the player between default and duck form at the spot where it lands, then
 * destroys itself. Start picks the launch animation and sound from the player's current mode.
 * Update arms the projectile after preparationTime and forces the swap at forcedActivationTime.
 * The collision callbacks trigger the swap earlier when a short raycast toward the player's floor
 * hits. The teleporting flag is shared by every entry point, so only the first trigger runs
 * DoTeleportation.
 */
using FMODUnity;
using UnityEngine;

public class PocketDuckinatorBullet : MonoBehaviour
{
    public float preparationTime = 1f;
    public float forcedActivationTime = 2f;
    public GameObject breakEffect;

    public RendererSpriteAnimation duckToPlayerAnim;
    public RendererSpriteAnimation playerToDuckAnim;

    public float floorRayDistance = 0.65f;

    [SerializeField]
    public LayerMask raycastLayerMask;

    private bool readyToCollide;
    private float preparationETA;
    private bool teleporting;
    private Player player;
    /// <summary>
    /// Number of stay callbacks between raycasts: at 1 every OnCollisionStay2D call casts, at 3
    /// only every third one does.
    /// </summary>
    private int collisionStayCheckFrequency = 1;
    private int collisionStayCount;
    /// <summary>
    /// Points toward the player's floor, so the landing check follows inverted gravity.
    /// </summary>
    private Vector3 RaycastDirection
    {
        get
        {
            if (player.gravityInverted)
                return Vector3.up;
            return Vector3.down;
        }
    }
    private void Start()
    {
        player = GameObject.FindObjectOfType<Player>();


        if (player.mode == Player.PlayerMode.Default)
        {
            playerToDuckAnim.PlayAnimation(null);

            RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Characters/Normal/PocketDuckinator_GunShot", Vector3.zero);
        }
        else
        {
            duckToPlayerAnim.PlayAnimation(null);

            RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Characters/Normal/PocketDuckinator_EggLay", Vector3.zero);
        }


        // Keeps the forced deadline after the arming time; for example, preparation 1 and forced
        // 0.5 becomes forced 1.1.
        if (forcedActivationTime < preparationTime)
            forcedActivationTime = preparationTime + 0.1f;
    }

    private void Update()
    {
        // Destroy only takes effect at the end of the frame, so this guard stops a second swap in
        // the meantime.
        if (teleporting)
            return;

        float dt = Time.deltaTime;



        preparationETA += dt;

        // Because of the else-if, the forced check is skipped on the arming frame. With
        // preparation 1 and forced 2, arming happens at 1s and the swap at 2s if no floor hit came
        // first.
        if (!readyToCollide && preparationETA >= preparationTime)
            readyToCollide = true;

        else if (preparationETA >= forcedActivationTime) {
            DoTeleportation();
        }
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        if (teleporting)
            return;

        // Only counts as landing when a layer-mask collider lies within floorRayDistance (0.65 by
        // default) toward the floor; side and ceiling contacts alone do not trigger.
        if (Physics2D.Raycast(transform.position, RaycastDirection, floorRayDistance, raycastLayerMask).collider != null)
        {
            DoTeleportation();
        }
    }

    private void OnCollisionStay2D(Collision2D collision)
    {
        if (teleporting)
            return;

        collisionStayCount++;
        if(collisionStayCount >= collisionStayCheckFrequency)
        {
            collisionStayCount = 0;
            if (Physics2D.Raycast(transform.position, RaycastDirection, floorRayDistance, raycastLayerMask).collider != null)
            {
                DoTeleportation();
            }

        }


    }

    public void ManualActivation() {
        if (teleporting)
            return;

        DoTeleportation();
    }

    [EditorUtils.Button]
    public void DoTeleportation()
    {
        // Set first so that any callback arriving before the destroy returns early.
        teleporting = true;

        // With the player dead there is no swap, break effect or recharge, but the projectile is
        // still destroyed.
        if(!Player.dead)
        {
            player.ForceCooldownImmunity();
            switch (player.mode)
            {
                case Player.PlayerMode.Default:
                    // The intro effect marks the old position before the player moves; the outro
                    // effect marks the arrival point.
                    DisplayVFX(player.introTeleportVFX, player.transform.position);

                    player.transform.position = transform.position;

                    DisplayVFX(player.outroTeleportVFX, transform.position);
                    player.TransformIntoMode(Player.PlayerMode.Duck);
                    player.weaponSwitchComponent.ChangeWeaponState(WeaponType.Duckinator, EWeaponState.stateOne);
                    RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Characters/Normal/PocketDuckinator_SpawnAsDuck", Vector3.zero);
                    break;

                case Player.PlayerMode.Duck:

                    // A stunned duck is not swapped back, yet the break effect and recharge below
                    // still run.
                    if(!player.pmDuck.isStunned)
                    {
                        DisplayVFX(player.introTeleportVFX, player.transform.position);
                        player.transform.position = transform.position;
                        DisplayVFX(player.outroTeleportVFX, transform.position);
                        player.TransformIntoMode(Player.PlayerMode.Default);
                        player.weaponSwitchComponent.ChangeWeaponState(WeaponType.Duckinator, EWeaponState.normal);
                        RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Characters/Normal/PocketDuckinator_SpawnAsHuman", Vector3.zero);
                    }

                    break;
            }

            GameObject breakParticles = Instantiate(breakEffect, transform.position, transform.rotation);
            breakParticles.transform.parent = null;

            // Recharge runs after either mode branch, including when a stunned duck stays a duck.
            player.playerAimGun.ChargePocketDuckinator();
        }

        Destroy(gameObject);

    }

    private void DisplayVFX(GameObject _vfx, Vector3 _position)
    {
        // Turning it off and then on restarts the effect even if it is still active from an
        // earlier teleport.
        _vfx.SetActive(false);
        _vfx.transform.position = _position;
        _vfx.SetActive(true);
    }

}
