using UnityEngine;

public class CamMod_AimOffset : CamModifier
{
    [SerializeField] private float m_OffsetMagnitude; // Distance factor of camera offset respect toward the player
    [SerializeField] private float m_SmoothFactor; // Produces a smooth transition when offset position changes

    private Vector3 previousOffset;

    /// <summary>
    /// Smoothing runs once per call, so with m_SmoothFactor 0.2 the offset covers a fifth of the
    /// remaining gap each frame; 1 snaps, 0 never moves.
    /// </summary>
    public override Vector3 GetOffset(float _deltaTime)
    {
        // Get the current aim direction
        var aimDirection = (Vector3)tracker.AimDirection;

        // Multiply by the magnitude factor
        aimDirection.x *= m_OffsetMagnitude;
        aimDirection.y *= m_OffsetMagnitude;

        // Interpolate to get smoother position of the camera
        aimDirection = Vector3.Lerp(previousOffset, aimDirection, m_SmoothFactor);
        // Kept so the next call blends from where this one ended.
        previousOffset = aimDirection;

        // Update position of auxiliary visual
        m_AuxVisual.position = tracker.CurPosition + aimDirection;

        // Offset is based on the player's aim direction
        return aimDirection;
    }
}
