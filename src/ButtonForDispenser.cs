/*
 * Turns a collision with a bullet, the player or a disco ball into a dispense request on the
 * linked dispenser.
 */
using UnityEngine;

public class ButtonForDispenser : MonoBehaviour
{
    public Dispenser dispenser;


    void Start()
    {

    }


    void Update()
    {

    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Bullet") || collision.gameObject.CompareTag("Player") || collision.gameObject.CompareTag("DiscoBall"))
        {
            dispenser.DispenseItem();
        }
    }




}
