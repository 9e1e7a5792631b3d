/*
 * Drives a short-lived explosion. On start it spawns particles, picks a random tint, and destroys
 * itself after SecondsToWait. Every object entering its trigger gets a reaction. Enemies are
 * queued on the scene's ExplosionsQueue object, and after disableCollDelay their collider is
 * turned off if their health has fallen below 1. A platform with a destructable tile receives this
 * explosion's collider. Any other object takes one hit if it is a player, cannon, disco boss or
 * portal boss.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MegaExplosionChain : MonoBehaviour
{
    public float SecondsToWait;
    public float disableCollDelay;
    public GameObject particlesPrefab;
    public List<Color> TintColors;
    public CircleCollider2D selfCollider = null;

    private GameObject explosionsQueue;

    void Start()
    {
        // The queue object is found by name, and the trigger handler needs it to carry an
        // ExplosionsQueue component.
        explosionsQueue = GameObject.Find("ExplosionsQueue");
        StartCoroutine(disappearExplosion());
        // The integer Range excludes its maximum, so three colors give an index of 0, 1 or 2. The
        // list must not be empty.
        Color rndColor = TintColors[Random.Range(0, TintColors.Count)];
        this.GetComponent<SpriteRenderer>().color = rndColor;
    }

    private IEnumerator disappearExplosion()
    {
        Instantiate(particlesPrefab, this.transform.position, this.transform.rotation);

        yield return new WaitForSeconds(this.SecondsToWait);

        Destroy(this.gameObject);
    }

    /// <summary>
    /// Returning IEnumerator lets Unity run this handler as a coroutine, so it can wait before
    /// checking the enemy.
    /// </summary>
    IEnumerator OnTriggerEnter2D(Collider2D hitInfo)
    {
        if (hitInfo.gameObject.tag == TagsConstants.ENEMY_TAG)
        {
            explosionsQueue.GetComponent<ExplosionsQueue>().explQueue.Enqueue(hitInfo.gameObject);
            yield return new WaitForSeconds(disableCollDelay);

            // The collider may have been destroyed during the wait, and Unity's null check reports
            // destroyed objects as null.
            if(hitInfo != null)
            {
                Enemy enemy = hitInfo.gameObject.GetComponent<Enemy>();
                // Only dead enemies lose their collider; one at health 0 qualifies, while one at 1
                // keeps it.
                if (enemy != null && enemy.health < 1)
                {
                    hitInfo.enabled = false;
                }
            }            
        } 
        else
        {
            if (hitInfo.gameObject.tag == TagsConstants.PLATFORM_TAG)
            {
                if (hitInfo.gameObject.TryGetComponent<DestructableTile>(out DestructableTile destructableTile))
                {
                    destructableTile.ApplyTriggerCollision(selfCollider);
                }
            } 
            else
            {
                if(hitInfo.gameObject.TryGetComponent<Player>(out Player player))
                {
                    player.ContactWithExplosion();
                }

                if (hitInfo.gameObject.TryGetComponent<Cannon>(out Cannon cannon))
                {
                    cannon.TakeDamage(1);
                }

                if (hitInfo.gameObject.TryGetComponent<BossDisco>(out BossDisco boss))
                {
                    boss.TakeDamage(1, true);
                }

                if (hitInfo.gameObject.TryGetComponent<PortalBoss>(out PortalBoss portalBoss))
                {
                    portalBoss.TakeDamage(1);
                }
            }
            yield return null;
        }
    }
}
