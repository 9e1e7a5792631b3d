/*
 * After spawnDelay seconds, replaces itself with the trio-ducks prefab at the same pose. When
 * spawnParticles is set, it also spawns particles at once.
 */
using UnityEngine;

public class ExplosionCrazyDuck : MonoBehaviour
{
    public GameObject particlesPrefab;
    public GameObject trioDucksPrefab;
    public bool spawnParticles;
    public float spawnDelay = 2;

    void Start()
    {
        Invoke("SpawnEnemies",spawnDelay);
        if(spawnParticles)
            Instantiate(particlesPrefab, transform.position, transform.rotation);
    }

    void SpawnEnemies(){
        Instantiate(trioDucksPrefab, transform.position, transform.rotation);
        Destroy(gameObject);
    }
}
