using UnityEngine;

/// <summary>
/// Pulls the camera toward m_AuxVisual, which marks the attractor position here.
/// </summary>
public class CamMod_AttractorOffset : CamModifier
{
    [InspectorName("Radius")]
    [SerializeField] private float m_OffsetMagnitude; // Radius in which the attractor pulls the camera

    public override Vector3 GetOffset(float _deltaTime)
    {
        // Verify distance
        if (Vector2.Distance(tracker.CurPosition, m_AuxVisual.position) > m_OffsetMagnitude)
        {
            return GetDefault();
        }

        // Produce offset toward the attractor
        return m_AuxVisual.position - tracker.CurPosition;
    }

    private Vector3 GetDefault()
    {
        return Vector3.zero;
    }
}
