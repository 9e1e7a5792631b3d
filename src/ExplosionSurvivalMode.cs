/*
 * Spawns optional particles at once. After SecondsToWait seconds it spawns the points prefab at
 * its position and destroys itself, so the points appear only when the explosion ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExplosionSurvivalMode : MonoBehaviour
{
    public bool spawnParticles;
    public GameObject particlesPrefab;
    public GameObject PointsPrefab;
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
        
        Instantiate(PointsPrefab, transform.position, transform.rotation);
        Destroy(gameObject);

    }
}
