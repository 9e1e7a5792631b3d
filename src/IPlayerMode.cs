using UnityEngine;

/// <summary>
/// One way of controlling the player (platforming, duck): Player forwards its updates, input and
/// triggers to the active mode.
/// </summary>
public interface IPlayerMode
{
    bool IsImmune { get; }

    void Initialize(Player _core);

    void OnUpdate(float _dt, float _udt);

    void OnFixedUpdate(float _dt);

    void Activate();

    void Deactivate();

    void ExecuteFuelConsumption();

    void ExecuteInputSpecialSkill(bool _canceled);

    void ExitSpecialSkill();

    void OnTriggerDetected(Collider2D _other);
}
