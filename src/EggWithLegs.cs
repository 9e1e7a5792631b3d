/*
 * Makes an egg that, once isFollowing is set, eases toward the player's targetUpgradeFollow point
 * each frame and faces the player's horizontal input. It fades to minAlpha only while following
 * with an enemy near the player, and returns to maxAlpha whenever no enemy is near. CalculateSpeed
 * sets thisSpeed from followSpeed times a static multiplier, which every Start resets to 1.
 */
using UnityEngine;

public class EggWithLegs : MonoBehaviour
{
     public bool isFacingRight = true;
     
     /// <summary>
     /// This multiplier is static and shared by all eggs; each Start overwrites it with 1.
     /// </summary>
     public static float eggFollowSpeedMultiplier = 2f;
     public float thisSpeed = 1;
     public bool isFollowing;
     public float followSpeed;
     public Transform followTarget;
     public Player playerScript;
     
     private float randomizedSpeed;
     
     public float minAlpha = 0.5f;
     public float maxAlpha = 1f;
     public bool isTransparent;
     public SpriteRenderer sprite;

     void Start()
     {
          playerScript = FindObjectOfType<Player>();
          followTarget = playerScript.targetUpgradeFollow;
          eggFollowSpeedMultiplier = 1f;
     }
     
     void Update()
     {
          if (isFollowing)
          {
               // Lerp with thisSpeed × deltaTime closes that fraction of the remaining gap each
               // frame, so motion slows as the egg nears the point. For example, a speed of 1 at
               // 60 fps covers about 1.7% of the gap per frame.
               transform.position = Vector3.Lerp(transform.position, followTarget.position, thisSpeed * Time.deltaTime);
               if (Player.enemyNearPlayer && !isTransparent)
               {
                    BecomeTransparent();
               }
          }
          if (!Player.enemyNearPlayer && isTransparent)
          {
               BecomeVisible();
          }
     }

     private void FixedUpdate()
     {
          if (isFollowing)
          {
               // Facing follows the sign of the player's input, not the egg's own motion; zero
               // input keeps the current facing.
               if (playerScript.horizontalMovement > 0 && !isFacingRight)
               {
                    Flip();
               }
               else if (playerScript.horizontalMovement < 0 && isFacingRight)
               {
                    Flip();
               }
          }
     }

     public void Flip()
     {
          isFacingRight = !isFacingRight;
          transform.Rotate(0f, 180f, 0f); 
     }

     public void CalculateSpeed()
     {
          // For example, followSpeed 3 with multiplier 1 gives 3. This must be called again
          // whenever either value changes.
          thisSpeed = followSpeed * eggFollowSpeedMultiplier;
     }

     public void BecomeTransparent()
     {
          isTransparent = true;
          Color color = sprite.color;
          color.a = minAlpha;
          sprite.color = color;
     }

     public void BecomeVisible()
     {
          isTransparent = false;
          Color color = sprite.color;
          color.a = maxAlpha;
          sprite.color = color;
     }
}
