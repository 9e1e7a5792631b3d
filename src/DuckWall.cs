/*
 * Acts as a destructible wall enemy. It starts at initialHealth, shows its health in a TextMeshPro
 * label, and loses one point when hit by tagged bullets, giga lasers, lava, disco ball triggers or
 * non-chaining explosions. TakeDamage ignores hits that land inside a cooldown window, shakes the
 * main camera and refreshes the label. When health reaches zero it calls Die, which reports one
 * kill to GameStateService and destroys the wall.
 */
using TMPro;
using UnityEngine;

public class DuckWall : MonoBehaviour
{
    [Header("*Variables to adjust*")]
    public int initialHealth;
    public float damageCooldown;
    
    [Header("*Information*")]
    public int health;
    public TextMeshProUGUI healthUI;
    public float lastDamage;
    
    private cameraShake cameraShaker;

    void Start()
    {
        health = initialHealth;
        // The object tagged MainCamera must carry a cameraShake component, because TakeDamage
        // calls it on every hit it accepts.
        cameraShaker = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<cameraShake>();
        UpdateHealthUI();
    }
    
    void Update()
    {
        
    }
    
    public void UpdateHealthUI()
    {
        healthUI.text = health.ToString();
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.CompareTag("Bullet")) //Bullet
        {
            // Only plain bullets are consumed on impact; giga lasers and lava stay in the scene.
            Destroy(other.gameObject);
            TakeDamage(1);
        }
        else if (other.gameObject.CompareTag("BulletGigaLaser")) //Giga laser
        {
            TakeDamage(1);
        }
        else if (other.gameObject.CompareTag("Lava")) //Lava
        {
            TakeDamage(1);
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("DiscoBallTrigger")) //Discoball
        {
            TakeDamage(1);
        }
        else if (other.gameObject.CompareTag("ExplosionNoChain")) //explosions
        {
            TakeDamage(1);
        }
    }

    public void TakeDamage(int damage)
    {
        // A hit inside the window is dropped whole, with no shake and no label update. For
        // example, with damageCooldown 0.5 and the last hit at 10.0 s, a hit at 10.3 s is ignored
        // and one at 10.5 s lands.
        if (Time.time - lastDamage < damageCooldown)
        {
            return;
        }
        
        cameraShaker.shootShake();
        
        health -= damage;
        
        lastDamage = Time.time;
        
        UpdateHealthUI();
        
        // The check is `<= 0` rather than `== 0`, so a hit larger than the remaining health still
        // triggers Die.
        if (health <= 0)
        {
            Die();
        }
    }
    
    public void Die()
    {
        GameStateService.Instance.EnemiesKilled(1);
        Destroy(this.gameObject);
    }
}
