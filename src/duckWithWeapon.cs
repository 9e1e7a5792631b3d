/*
 * Makes an armed duck ally that joins the player on contact. Start applies its colors and laser
 * setting, disables aiming until the duck is recruited, and in survival mode finds the
 * PointsScript. Outside survival mode the duck joins for free; in survival mode it joins only if
 * the score covers the current global price. Joining sets the follow target and animator flag,
 * registers the duck on the player, enables aiming, activates the shield and disables the duck's
 * own colliders so it stops triggering. From then on, Update eases the duck toward
 * FollowTargetObject.
 */
using UnityEngine;
using FMODUnity;
using UnityEngine.Serialization;

public class duckWithWeapon : MonoBehaviour
{
    [Header("Duck Config")]
    public Color duckColor;
    public Color gunColor;
    public bool hasLaser;
    
    [Space(6f)]
    [Header("References")]
    public Animator animator;
    public Transform followTarget;
    public GameObject FollowTargetObject;
    public GameObject shieldPickupSpawnee;
    public GameObject laser;
    public PointsScript pointsScripterino;
    public bool isFollowing;
    public Canvas canvas;
    public bool survivalMode;
    public float followSpeed;
    public int price;
    public DuckAimGun duckAimGun;
    public SpriteRenderer duckSprite;
    public CircleCollider2D[] circleColliders2D;

    /// <summary>
    /// Awake runs before any Start, so the price canvas is hidden from the first frame outside
    /// survival mode.
    /// </summary>
    private void Awake()
    {
        if (!survivalMode)
        {
            canvas.enabled = false;
        }
    }

    void Start()
    {
        DuckSetup();

        duckAimGun.enabled = false;

        if (survivalMode)
        {
            pointsScripterino = GameObject.FindGameObjectWithTag("pointsScriptObject").GetComponent<PointsScript>();
        }

        // This replaces the inspector array with every CircleCollider2D on this object and enables
        // them, so the recruit trigger can fire.
        circleColliders2D = this.GetComponents<CircleCollider2D>();

        foreach (CircleCollider2D collider in circleColliders2D)
        {
            collider.enabled = true;
        }
    }

    void Update()
    {
        if (pointsScripterino != null)
        {
            // price copies the shared global price each frame, so the purchase check below uses
            // the current value.
            price = pointsScripterino.globalDuckPrice;
        }

        if (followTarget != null && isFollowing)
        { transform.position = Vector3.Lerp(transform.position, followTarget.position, followSpeed * Time.deltaTime); }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            if (!isFollowing && !survivalMode)
            {
                RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Characters/Duck/CollectDuck");;
                Player player = FindObjectOfType<Player>();
                followTarget = FollowTargetObject.transform;
                isFollowing = true;
                animator.SetBool("isFollowing", true);
                player.followingDuckWithWeapon = this;
                duckAimGun.enabled = true;
                player. ActivateShield();

                foreach (CircleCollider2D collider in circleColliders2D)
                {
                    collider.enabled = false;
                }
            }
            // This branch runs only in survival mode. For example, with score 500 and price 300
            // the duck joins and leaves 200; with score 250 nothing happens and the player can
            // retry on the next contact.
            if (!isFollowing && survivalMode && pointsScripterino != null && (pointsScripterino.scoreValue - price) >= 0)
            {
                foreach (CircleCollider2D collider in circleColliders2D)
                {
                    collider.enabled = false;
                }
                canvas.enabled = false;

                // The current price is deducted before increasePrice raises it for the next
                // purchase.
                pointsScripterino.scoreValue = pointsScripterino.scoreValue - price;
                pointsScripterino.increasePrice();

                RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Characters/Duck/CollectDuck");

                Player player = FindObjectOfType<Player>();
                followTarget = FollowTargetObject.transform;
                isFollowing = true;
                animator.SetBool("isFollowing", true);
                player.followingDuckWithWeapon = this;
                duckAimGun.enabled = true;
                player.ActivateShield();
                // Only a purchased duck in survival mode also drops a shield pickup.
                Instantiate(shieldPickupSpawnee, transform.position, Quaternion.identity);

            }
        }
    }

    void DuckSetup()
    {
        duckSprite.color = duckColor;
        duckAimGun.SetSpriteColor(gunColor);
        laser.SetActive(hasLaser);
    }
}
