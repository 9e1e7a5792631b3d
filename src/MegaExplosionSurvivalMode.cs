/*
 * Drives a survival-mode explosion. On start it spawns particles and picks a random tint. After
 * SecondsToWait it spawns a triple-points prefab at its position and destroys itself. Enemies
 * touching it chain-explode and players take one damage. An object carrying both components gets
 * both effects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MegaExplosionSurvivalMode : MonoBehaviour
{
    public float SecondsToWait;
    public GameObject particlesPrefab;
    public GameObject triplePointsPrefab;
    public List<Color> TintColors;

    void Start()
    {
        StartCoroutine(disappearExplosion());
        Color rndColor = TintColors[UnityEngine.Random.Range(0, TintColors.Count)];
        this.GetComponent<SpriteRenderer>().color = rndColor;
    }

    private IEnumerator disappearExplosion()
    {
        Instantiate(particlesPrefab, this.transform.position, this.transform.rotation);

        yield return new WaitForSeconds(this.SecondsToWait);

        // The points appear only once the full delay has passed.
        Instantiate(triplePointsPrefab, this.transform.position, this.transform.rotation);
        Destroy(this.gameObject);
    }

    void OnTriggerEnter2D(Collider2D hitInfo)
    {
        Enemy enemy = hitInfo.GetComponent<Enemy>();
        Player player = hitInfo.GetComponent<Player>();
        if (enemy != null)
        {
            enemy.chainExplode();
        }

        if (player != null)
        {
            player.TakeDamage(1);
        }
    }
}
