using UnityEngine;

public class CamMod_VMovementOffset : CamModifier
{
    [SerializeField] private float m_OffsetMagnitudeUp; // Upwards distance factor of camera offset respect toward the player
    [SerializeField] private float m_OffsetMagnitudeDown; // Downwards distance factor of camera offset respect toward the player
    [SerializeField] private float m_SmoothFactor; // Produces a smooth transition when offset position changes

    private Vector3 previousOffset;

    /// <summary>
    /// Shifts the view along the player's vertical travel, with separate strengths for rising and
    /// falling.
    /// </summary>
    public override Vector3 GetOffset(float _deltaTime)
    {
        if (tracker.IsStatic)
        {
            // If static reset offset
            Vector3 dump = Vector3.zero;

            // Update position of auxiliary visual
            m_AuxVisual.position = tracker.CurPosition;

            previousOffset = dump;
            return dump;
        }

        // Get the current player's movement series
        var playerMovementSerie = tracker.CurNormalizedDirection;

        // Multiply by the magnitude factor and verify input
        playerMovementSerie.x = 0.0f;
        playerMovementSerie.z = 0.0f;
        // Zero y counts as up, so purely horizontal motion still uses the up factor, yielding zero
        // either way.
        if (playerMovementSerie.y >= 0) // UP
        {
            playerMovementSerie.y *= m_OffsetMagnitudeUp;
        }
        else // DOWN
        {
            playerMovementSerie.y *= m_OffsetMagnitudeDown;
        }


        // Interpolate to get smoother position of the camera
        playerMovementSerie = Vector3.Lerp(previousOffset, playerMovementSerie, m_SmoothFactor);
        previousOffset = playerMovementSerie;

        // Update position of auxiliary visual
        m_AuxVisual.position = tracker.CurPosition + playerMovementSerie;

        // Direction to calculate offset is based on player's movement direction
        return playerMovementSerie;
    }
}
