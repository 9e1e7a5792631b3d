using UnityEngine;

public class CamMod_CrouchOffset : CamModifier
{
    [SerializeField] private float m_OffsetMagnitude; // Distance factor of camera offset respect toward the player
    [SerializeField] private float m_SmoothFactor; // Produces a smooth transition when offset position changes
    [SerializeField] private float m_CrouchDelay = 0.0f; // Delay before producing the offset when the crouch action has been detected
    [SerializeField] private bool m_StaticModeOnly; // Only enable offset when player is not moving

    private Vector3 previousOffset;
    private float eta = 0.0f;

    public override Vector3 GetOffset(float _deltaTime)
    {
        // Accumulates time spent crouched; every non-crouch path except the delay wait resets it
        // so the delay restarts on each new crouch.
        eta += _deltaTime;

        if (m_StaticModeOnly && !tracker.IsStatic)
        {
            eta = 0.0f;

            return GetDefault();
        }

        if (!tracker.IsCrouching)
        {
            eta = 0.0f;

            return GetDefault();
        }

        // Still waiting out the delay: returns zero and also clears previousOffset, so the drop
        // begins smoothing from zero once the delay ends.
        if (eta < m_CrouchDelay)
        {
            return GetDefault();
        }

        // Multiply by the magnitude factor and verify input
        Vector3 offset = Vector3.zero;
        // Negative y lowers the view below the player.
        offset.y = -m_OffsetMagnitude;

        // Interpolate to get smoother position of the camera
        offset = Vector3.Lerp(previousOffset, offset, m_SmoothFactor);
        previousOffset = offset;

        // Update position of auxiliary visual
        m_AuxVisual.position = tracker.CurPosition + offset;

        return offset;
    }

    /// <summary>
    /// Resets the smoothing state, so leaving the crouch snaps back rather than easing out.
    /// </summary>
    private Vector3 GetDefault()
    {
        Vector3 dump = Vector3.zero;

        // Update position of auxiliary visual
        m_AuxVisual.position = tracker.CurPosition;

        previousOffset = dump;
        return dump;
    }
}
