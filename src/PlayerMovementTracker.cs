/*
 * Samples the player's position on every Update and exposes the movement state that camera
 * modifiers read. Direction, normalized direction and magnitude change only on frames with
 * movement, so while the player stands still they keep the last movement's values. Crouch state
 * comes from input callbacks, and the aim direction is copied from PlayerAimGun on every frame.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerMovementTracker : MonoBehaviour
{
    private Player player;
    private PlayerAimGun aimGun;
    private Transform playerT;

    private bool isMoving = false;
    private bool isCrouching = false;
    private Vector3 previousPos;
    private Vector3 curPosition;
    private Vector3 curDirection;
    private Vector3 curNormalizedDirection;
    private float deltaMagnitude;
    private Vector2 aimDirection;

    public Vector3 CurDirection => curDirection;
    public Vector3 CurNormalizedDirection => curNormalizedDirection;
    public Vector3 CurPosition => curPosition;
    public bool IsStatic => !isMoving;
    /// <summary>
    /// Crouch counts only when the player is grounded, so crouching in mid-air has no effect until
    /// landing.
    /// </summary>
    public bool IsCrouching => isCrouching && player.IsGrounded;
    public float MovementMagnitude => deltaMagnitude;
    public Vector2 AimDirection => aimDirection;

    public void Start()
    {
        player = FindObjectOfType<Player>();
        playerT = player.transform;
        aimGun = player.GetComponent<PlayerAimGun>();

        previousPos = playerT.position;
        curPosition = playerT.position;
        // Until the first movement frame, curDirection holds the player's position rather than a
        // direction.
        curDirection = playerT.position;

        InputDeviceManager.Instance.OnCrouch += Handle_OnCrouch;
        InputDeviceManager.Instance.OnAim += Handle_OnAim;
    }

    public void OnDestroy()
    {
        // Skips unsubscribing once the InputDeviceManager singleton is no longer alive.
        if (SingletonAsComponent<InputDeviceManager>.IsAlive)
        {
            InputDeviceManager.Instance.OnCrouch -= Handle_OnCrouch;
            InputDeviceManager.Instance.OnAim -= Handle_OnAim;
        }
    }

    private void Update()
    {
        // Get player's position and verify if is moving
        Vector3 pos = playerT.position;
        // Unity's Vector3 inequality treats differences smaller than about 1e-5 as equal, so tiny
        // drifts count as static.
        isMoving = pos != curPosition;

        // Update auxiliar values
        aimDirection = aimGun.aimDirectionOutput;

        // Verify if the player is moving
        if (isMoving)
        {
            // A move from (0,0,0) to (0.3,0.4,0) gives curDirection (0.3,0.4,0), magnitude 0.5 and
            // normalized (0.6,0.8,0).
            previousPos = curPosition;
            curPosition = pos;

            // Current direction is calculated using the previous and curr pos
            curDirection = curPosition - previousPos;
            deltaMagnitude = curDirection.magnitude;

            curNormalizedDirection = curDirection.normalized;
        }
    }

    public void Handle_OnAim(InputAction.CallbackContext _context)
    {
    }

    public void Handle_OnCrouch(InputAction.CallbackContext _context)
    {
        // The performed phase changes nothing, so crouch stays true while the input is held, until
        // it is canceled.
        if (_context.started)
        {
            isCrouching = true;
        }
        else if (_context.canceled)
        {
            isCrouching = false;
        }
    }
}
