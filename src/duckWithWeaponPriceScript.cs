/*
 * Shows PointsScript's global duck price in this object's TextMeshPro label every frame.
 */
using UnityEngine;
using TMPro;

public class duckWithWeaponPriceScript : MonoBehaviour
{
    private int price;
    public TextMeshProUGUI priceText;
    public duckWithWeapon duckWithWeaponScript;
    public PointsScript pointsScripterino;
   
    void Start()
    {
        priceText = GetComponent<TextMeshProUGUI>();
        price = duckWithWeaponScript.price;
        pointsScripterino = GameObject.FindGameObjectWithTag("pointsScriptObject").GetComponent<PointsScript>();
    }

    void Update()
    {
        if (pointsScripterino != null)
        {
            price = pointsScripterino.globalDuckPrice; 
            // The "#,#" format adds group separators, so 1500 becomes "1,500" with the separator
            // set by culture; a price of 0 produces an empty string.
            priceText.text = price.ToString("#,#");
        }
    }
}
