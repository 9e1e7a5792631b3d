/*
 * Sells random upgrade drops. When the player enters the trigger with at least price points and
 * the cooldown is ready, the price is deducted and then raised by half. SpawnUpgradeDrop then
 * picks a weighted DropData prefab, spawns it at spawnPos, pushes it toward the player and
 * activates it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using FMODUnity;

public class Guck : MonoBehaviour
{
    public GameObject upgradeDrop;

    public DropData[] dropCollection;

    Player player;

    public bool cool = true;
    public GameObject spawnPos;
    public GameObject buyingParticles;

    WeaponPickUp drop;

    PointsScript pointsScripterino;

    public int price;
    public TextMeshProUGUI priceText;
    void Start()
    {
        player = FindObjectOfType<Player>();
        pointsScripterino = (GameObject.FindGameObjectWithTag("pointsScriptObject")).GetComponent<PointsScript>();
        cool = true;
    }

    void Update()
    {
        // The "#,#" format adds group separators; for example, 1500 shows as 1,500 in cultures
        // that use commas.
        priceText.text = price.ToString("#,#");
    }

    public void SpawnUpgradeDrop(){
        
        if (!cool)
            return;

        cool = false;
        StartCoroutine(cooldown());
        // The direction runs from the shop to the player, so the 5-unit impulse throws the drop
        // toward the player. A drop without a Rigidbody2D stays at spawnPos.
        Vector3 dir = player.transform.position - transform.position;
        GameObject dropToSpawn = ChooseUpgradeToDrop();
        drop = Instantiate(dropToSpawn, spawnPos.transform.position, (Quaternion.identity)).GetComponent<WeaponPickUp>();
        Rigidbody2D rb = drop.GetComponent<Rigidbody2D>();
        if (rb != null)
        {
            float forceMagnitude = 5f;
            rb.AddForce(dir.normalized * forceMagnitude, ForceMode2D.Impulse);
        }
        Instantiate(buyingParticles, spawnPos.transform.position, Quaternion.identity);
        drop.Activate();
    }

    private GameObject ChooseUpgradeToDrop()
    {
        // Weights are copied in dropCollection order, so the chosen index maps straight back to
        // its entry.
        int[] probs = new int[dropCollection.Length];
        for(int i=0; i<probs.Length; i++)
        {
            probs[i] = dropCollection[i].probsWeight;
        }

        int indexToDrop = MathLib.Choose(probs);
        return dropCollection[indexToDrop].prefab;
    }

    public IEnumerator cooldown(){
        yield return new WaitForSeconds(1.5f);
        cool = true;
    }

    private void OnTriggerEnter2D(Collider2D other) {
        if (other.CompareTag(TagsConstants.PLAYER_TAG) && pointsScripterino != null){
            Player player = FindObjectOfType<Player>();
            
                if (pointsScripterino.scoreValue - price >= 0 && cool){
                    pointsScripterino.scoreValue -= price;
                    // Raised by half and floored; for example, 100 becomes 150, then 225, then 337
                    // (from 337.5).
                    price = Mathf.FloorToInt(price * 1.5f);
                    RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Characters/Duck/CollectDuck");
                    SpawnUpgradeDrop();
                }
            }
    }
}

[System.Serializable]
public class DropData
{
    public GameObject prefab;
    public int probsWeight;
}
