/*
 * Base for camera offset modifiers whose GetOffset reads a shared PlayerMovementTracker, which
 * comes from the serialized field or InjectTracker and must be set before GetOffset runs.
 */
using UnityEngine;

public abstract class CamModifier : MonoBehaviour, ICameraModifier
{
    [SerializeField] protected bool m_IsActive;
    [SerializeField] protected float m_Intensity;
    [SerializeField] protected PlayerMovementTracker tracker;

    public bool IsActive => m_IsActive;
    public float Intensity => m_Intensity;

    public Transform m_AuxVisual;

    public abstract Vector3 GetOffset(float _deltaTime);

    public virtual void InjectTracker(PlayerMovementTracker _tracker)
    {
        tracker = _tracker;
    }

    public virtual void ShowVisualComponent(bool _visible)
    {
        m_AuxVisual.GetComponent<SpriteRenderer>().enabled = _visible;
    }
}
