/*
 * Shield shop in survival mode: the player pays points to activate a shield, and each purchase
 * doubles the next price.
 */
using TMPro;
using UnityEngine;

public class shieldPickUpSurvivalMode : MonoBehaviour
{
    private PointsScript pointsScripterino;
    public int price;
    public TextMeshProUGUI priceText;
    public GameObject buyingParticles;

    void Start()
    {
        pointsScripterino = FindObjectOfType<PointsScript>();
        // Overrides any inspector value, so the first purchase always costs 300.
        price = 300;
    }

    void Update()
    {
        // Groups thousands by culture; for example, 1200 shows as "1,200".
        priceText.text = price.ToString("#,#");
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            if (pointsScripterino != null)
            {
                Player playerScript = FindObjectOfType<Player>();
                // Requires no active shield and enough points; a score of exactly 300 buys at 300,
                // leaving 0 and raising the price to 600.
                if (playerScript.shieldIsActive == false && pointsScripterino.scoreValue - price >= 0)
                {
                    pointsScripterino.scoreValue -= price;
                    price = price * 2;
                    FMODUnity.RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Characters/Duck/CollectDuck", Vector3.zero);
                    playerScript.ActivateShield();
                    Instantiate(buyingParticles, transform.position, Quaternion.identity);
                }
            }
        }
    }
}
