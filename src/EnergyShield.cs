/*
 * Destroys any object tagged Bullet that enters its trigger collider; solid collisions do nothing.
 */
using UnityEngine;

public class EnergyShield : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Bullet"))
        {
            Destroy(collision.gameObject);
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
    }
}
