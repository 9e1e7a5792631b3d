/*
 * On Start, spawns the optional particles, the trio-ducks prefab and the triple-points prefab at
 * its own position immediately. Only its own removal waits, coming SecondsToWait seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExplosionCrazyDuckSurvivalMode : MonoBehaviour
{
    public bool spawnParticles;
    public GameObject particlesPrefab;
    public GameObject trioDucksPrefab;
    public GameObject TriplePointsPrefab;
    public float SecondsToWait;

    void Start()
    {
        StartCoroutine(disappearExplosion());
    }


    IEnumerator disappearExplosion(){
        if (spawnParticles){
            Instantiate(particlesPrefab, transform.position, transform.rotation);
        }
        
        Instantiate(trioDucksPrefab, transform.position, transform.rotation);
        Instantiate(TriplePointsPrefab, transform.position, transform.rotation);

        yield return new WaitForSeconds(SecondsToWait);
        Destroy(gameObject);

    }
}
