using UnityEngine;

public class CamMod_HMovementOffset : CamModifier
{
    [SerializeField] private float m_OffsetMagnitude; // Distance factor of camera offset respect toward the player
    [SerializeField] private float m_SmoothFactor; // Produces a smooth transition when offset position changes

    private Vector3 previousOffset;

    /// <summary>
    /// Shifts the view ahead along the player's horizontal travel.
    /// </summary>
    public override Vector3 GetOffset(float _deltaTime)
    {
        // Static resets instantly, so stopping snaps the camera back without easing.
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
        playerMovementSerie.x *= m_OffsetMagnitude;
        // Vertical travel is left to the vertical modifier.
        playerMovementSerie.y = 0.0f;
        playerMovementSerie.z = 0.0f;

        // Interpolate to get smoother position of the camera
        playerMovementSerie = Vector3.Lerp(previousOffset, playerMovementSerie, m_SmoothFactor);
        previousOffset = playerMovementSerie;

        // Update position of auxiliary visual
        m_AuxVisual.position = tracker.CurPosition + playerMovementSerie;

        // Direction to calculate offset is based on player's movement direction
        return playerMovementSerie;
    }
}
