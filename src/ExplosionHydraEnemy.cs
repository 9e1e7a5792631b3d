/*
 * Marks where a hydra enemy fell and may bring it back. If no living HydraBoss exists, the
 * explosion effect plays and the object is removed after spawnDelay. Otherwise the sprite and
 * implosion animations run, Event_OnImplosionRelease shows respawn particles, and
 * Event_OnSpawnReady queues a spawn with HydraInstanceController. The queue's callback decides
 * whether a new enemy appears, and the object is removed a second later either way.
 */
using UnityEngine;

public class ExplosionHydraEnemy : MonoBehaviour
{
    public RendererSpriteAnimationWithEvents spriteAnim;
    public GameObject respawnParticles;
    public RendererSpriteAnimationWithEvents implosionVFX;
    public GameObject explosionVFX;
    public GameObject hitParticles;
    public GameObject enemyPrefab;

    public float spawnDelay = 2;

    void Start()
    {
        HydraBoss hydraBoss = FindObjectOfType<HydraBoss>();
        Instantiate(hitParticles, transform.position, transform.rotation);

        if (hydraBoss == null || hydraBoss.dead)
        {
            explosionVFX.SetActive(true);
            Destroy(gameObject, spawnDelay);
        }
        else
        {
            // Holding the first frame for spawnDelay seconds sets how long the respawn waits.
            spriteAnim.frames[0].frameDuration = spawnDelay;
            spriteAnim.PlayAnimation();

            implosionVFX.PlayAnimation();
        }
    }

    public void Event_OnImplosionRelease()
    {
        respawnParticles.SetActive(true);
    }

    public void Event_OnSpawnReady()
    {
        HydraInstanceController.Instance.AddToSpawnQueue(Handle_OnSpawnResolved);
    }

    private void Handle_OnSpawnResolved(bool _success)
    {
        if (_success)
        {
            Instantiate(enemyPrefab, transform.position, transform.rotation);
        }

        Destroy(gameObject, 1);
    }
}
