/*
 * Destroys bullets that hit one face of the wall: the first contact normal must point partly along
 * -transform.up, giving a positive dot product.
 */
using UnityEngine;

public class EnergyWall : MonoBehaviour
{
    private void OnCollisionEnter2D(Collision2D collision)
    {
        
        if (collision.gameObject.CompareTag("Bullet"))
        {
            Vector2 collisionNormal = collision.contacts[0].normal;
            Vector2 myNormal = -transform.up;

 
            float angleDifference = Vector2.Dot(collisionNormal, myNormal);


            if (angleDifference > 0f) 
            {
                Destroy(collision.gameObject);
            }

        }
    }
}
