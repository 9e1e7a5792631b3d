using UnityEngine;

/// <summary>
/// A source of camera offset that follows the tracked player movement.
/// </summary>
public interface ICameraModifier
{
    bool IsActive { get; }

    float Intensity { get; }

    Vector3 GetOffset(float _deltaTime);

    void InjectTracker(PlayerMovementTracker _tracker);

    void ShowVisualComponent(bool _visible);
}
