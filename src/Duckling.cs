/*
 * Acts as a follower sprite for an Upgrade. On Start it shows the upgrade's icon. Each frame it
 * fades to minAlpha while Player.enemyNearPlayer is set and returns to maxAlpha otherwise. Once
 * TimeMachine.warping turns on, it hides itself and spawns particles, and it destroys itself when
 * its upgrade's stack count in GameStateService drops below one. FixedUpdate turns it to face the
 * horizontal direction of the pathfinder's desired velocity, and FollowLastDuck points its
 * destination at the shared lastDuckling.
 */
using System.Net.NetworkInformation;
using UnityEngine;
using UnityEngine.InputSystem;

public class Duckling : MonoBehaviour {
    public Upgrade myUpgrade;
    public SpriteRenderer mySpriteRenderer;
    public bool enemyIsFacingRight;

    public Pathfinding.AIPath aiPath;
    public Pathfinding.AIDestinationSetter aiDestinationSetter;
    
    /// <summary>
    /// This field is static, so every Duckling shares it; FollowLastDuck reads it, but this class
    /// never assigns it.
    /// </summary>
    public static GameObject lastDuckling;
    
    public SpriteRenderer ducklingSprite;
    public float minAlpha = 0.3f;
    public float maxAlpha = 1f;
    public bool isTransparent;
    public GameObject warpParticles;
    public bool warping;
    
    void Start() {
        warping = false;
        if (myUpgrade != null) {
            mySpriteRenderer.sprite = myUpgrade.upgradeIcon;
        }
    }

    void Update() {
        // The isTransparent flag limits the alpha change to transitions instead of running it
        // every frame.
        if (Player.enemyNearPlayer && !isTransparent) {
            BecomeTransparent();
        } else if (!Player.enemyNearPlayer && isTransparent) {
            BecomeVisible();
        }

        // warping is set by Warp and reset only in Start, so the particles spawn once per object.
        if (TimeMachine.warping && !warping) {
            Warp();
        }
        
        if (GameStateService.Instance.GetUpgradeStack(myUpgrade.upgradeIndex) < 1) {
            Destroy(this.gameObject);
        }
    }

    private void FixedUpdate()  // rotacion del bicho
    {
        // The ±0.01 dead zone stops the sprite from flipping back and forth while horizontal
        // velocity hovers near zero. Each check also requires the current facing to be wrong, so
        // Flip runs at most once per physics step.
        bool shouldFaceRight = aiPath.desiredVelocity.x >= 0.01f && !enemyIsFacingRight;
        bool shouldFaceLeft = aiPath.desiredVelocity.x <= -0.01f && enemyIsFacingRight;
        
        if (shouldFaceRight) { Flip(); }
        else if (shouldFaceLeft) { Flip(); }
    }

    public void Flip() {
        enemyIsFacingRight = !enemyIsFacingRight;
        // Rotating 180° about Y mirrors the whole transform, children included, rather than only
        // flipping the renderer.
        transform.Rotate(0f, 180f, 0f); 
    }

    public void FollowLastDuck() {
        if (lastDuckling != null) {
            aiDestinationSetter.target = lastDuckling.transform;
        }
    }

    public void BecomeTransparent() {
        isTransparent = true;
        Color color = ducklingSprite.color;
        color.a = minAlpha;
        ducklingSprite.color = color;
    }

    public void BecomeVisible() {
        isTransparent = false;
        Color color = ducklingSprite.color;
        color.a = maxAlpha;
        ducklingSprite.color = color;
    }

    public void Warp() {
        warping = true;
        ducklingSprite.enabled = false;
        Instantiate(warpParticles, transform.position, Quaternion.identity);
    }
}
