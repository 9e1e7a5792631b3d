using UnityEngine;
using UnityEngine.UI;

public class EnemyHealthUIManager : MonoBehaviour
{
    public Slider healthSlider;       
    public Enemy enemy;

    public GameObject canvas; // Needed for the health bar to be fliped with the enemy
    void Update()
    {
        if (enemy != null)
        {
            // Mirrors the canvas with the enemy's facing so that the bar flips with it.
            canvas.transform.localScale = new Vector3((enemy.enemyIsFacingRight ? 1 : -1), 1, 1);
            // Reassigned every frame, so changes to maxHealth show up.
            healthSlider.maxValue = enemy.maxHealth;
            healthSlider.value = enemy.health;
        }
    }
}
