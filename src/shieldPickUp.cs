/*
 * Pickup that hides itself and disables its collider when the Player touches it, then comes back
 * after cooldown seconds.
 */
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;

public class shieldPickUp : MonoBehaviour
{
    public GameObject shieldVisuals;
    public Collider2D shieldCollider;
    public int cooldown;

    private void Start()
    {
        // Activate runs before the collider lookup, so on start the collider is only enabled if it
        // was already assigned in the inspector.
        Activate();
        shieldCollider = GetComponent<Collider2D>();
    }

    public void Activate()
    {
        shieldVisuals.SetActive(true);
        if (shieldCollider != null)
        {
            shieldCollider.enabled = true;
        }
    }

    public void Deactivate()
    {
        shieldVisuals.SetActive(false);
        StartCoroutine(Cooldown());
        shieldCollider.enabled = false;
    }

    public IEnumerator Cooldown()
    {
        // Cooldown is whole seconds of scaled time.
        yield return new WaitForSeconds(cooldown);
        Activate();
    }

    

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            Deactivate();
        }
    }
}
