/*
 * A hydra enemy that registers itself with HydraInstanceController when it wakes and unregisters
 * on its first death. That unregistering is what damages the boss. OnSpeedIncrease and
 * OnSpeedDecrease switch its pathfinding speed between scaled and initial values.
 */
using UnityEngine;

public class HydraEnemy : Enemy {

    [Header("HYDRA ONLY")]
    public float speedMultiplier = 2.0f;
    public float accelerationMultiplier = 2.0f;

    /// <summary>
    /// Set only when the controller existed at wake time, so the count is decremented only for
    /// hydras that were added to it.
    /// </summary>
    private bool counted = false;

    public override void CustomAwake() {
        if(SingletonAsComponent<HydraInstanceController>.IsAlive){
            HydraInstanceController.Instance.IncreaseHydraCount();
            counted = true;
        }
    }

    /// <summary>
    /// Chain explosions go through the same guarded Die, so they are counted once like any other
    /// kill.
    /// </summary>
    public override void chainExplode() {
        Die();
    }

    public override void Die() {
        // The dead guard keeps the count decrement and the boss damage from happening twice for
        // one hydra.
        if (!dead) {
            dead = true;
            if(counted){
                HydraInstanceController.Instance.DecreaseHydraCount();
            }

            GameStateService.Instance.EnemiesKilled();

            cameraShaker.explosionShake();
            Instantiate(deathEffect, transform.position, Quaternion.identity);
            bulletCounter.addBullets(-3);
            enemyCounter.CountEnemies(-1);
            if (kronosObject != null) {
                Instantiate(kronosObject, transform.position, Quaternion.identity);
            }
            UpdateCombo(1);
            Destroy(this.gameObject);
            if(enemiesContainer != null){
                enemiesContainer.ValidateChild();
            }
        }
    }

    void UpdateCombo(int _addition = 1) {
    }

    public void OnSpeedIncrease(){
        // Both values are computed from the initial values rather than the current ones, so
        // repeated calls do not compound; with the default multiplier of 2 the speed is always
        // exactly double.
        GetComponent<Pathfinding.AIPath>().maxSpeed = initialMaxSpeed * speedMultiplier;
        GetComponent<Pathfinding.AIPath>().maxAcceleration = initialMaxAcceleration * accelerationMultiplier;
    }

    public void OnSpeedDecrease(){
        // Resets to the initial values directly instead of dividing, so it restores them
        // regardless of how many increases came before.
        GetComponent<Pathfinding.AIPath>().maxSpeed = initialMaxSpeed;
        GetComponent<Pathfinding.AIPath>().maxAcceleration = initialMaxAcceleration;
    }
}
