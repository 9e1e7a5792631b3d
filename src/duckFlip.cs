/*
 * Mirrors a duck horizontally to match the player's input direction, reading horizontalMovement
 * each frame and flipping in FixedUpdate; zero input keeps the current facing.
 */
using UnityEngine;

public class duckFlip : MonoBehaviour
{
    public bool isFacingRight = false;
    
    public float horizontalMovement;

    public Duck duckScript;
    public duckWithWeapon duckWeaponScript;
    public Player player;
    public bool shouldFlip = true;

    private void Start() {
        player = GameObject.Find("Player").GetComponent<Player>();
    }

   

    private void Update() {
       horizontalMovement = player.horizontalMovement;
    }

    private void FixedUpdate() {
        if (shouldFlip)
        {
            if (horizontalMovement > 0f && !isFacingRight)
            {
                Flip();
            }
            else if (horizontalMovement < 0f && isFacingRight)
            {
                Flip();
            }
        }
    }
    public void Flip() 
    {
        // A flip happens only while the linked duck script is following. Otherwise isFacingRight
        // stays unchanged, so the same flip is attempted again on every fixed step.
        if (duckScript != null && duckScript.isFollowing == true)
        {
            isFacingRight = !isFacingRight;
            transform.Rotate(0f, 180f, 0f); 
        }
        if (duckWeaponScript != null && duckWeaponScript.isFollowing == true)
        {
            isFacingRight = !isFacingRight;
            transform.Rotate(0f, 180f, 0f);
        }
       
    }

    
}
