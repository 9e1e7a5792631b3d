/*
 * Each frame, the sprite becomes white at 0.3 alpha while disco mode is on and at 0.1 alpha
 * otherwise.
 */
using UnityEngine;

public class LightsDiscoBallAlpha : MonoBehaviour
{
    public SpriteRenderer mySprite;

    void Start(){
        // Replaces any renderer assigned in the inspector with the one on this object.
        mySprite = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (DiscoBall.discoModeisOn == true){
            mySprite.color = new Color(1,1,1,0.3f);
        }
        else
        {
            mySprite.color = new Color(1, 1, 1, 0.1f);
        }
    }
}
