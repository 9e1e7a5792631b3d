/*
 * Spawns optional particles at its position on Start and destroys its own object after
 * SecondsToWait seconds. The particles are separate root objects, so they outlive it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExplosionEffect : MonoBehaviour
{
    public bool spawnParticles;
    public GameObject particlesPrefab;
    public float SecondsToWait;

    void Start()
    {
        StartCoroutine(disappearExplosion());
    }


    IEnumerator disappearExplosion(){
        if (spawnParticles){
            Instantiate(particlesPrefab, transform.position, transform.rotation);
        }
        yield return new WaitForSeconds(SecondsToWait);
        Destroy(gameObject);

    }
}
