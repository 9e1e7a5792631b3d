/*
 * Each frame, aims a laser sprite at one of three targets: the disco ball, the player, or straight
 * ahead. Awake finds the ball and the player by tag. The ball may be absent, and then Update stops
 * after measuring the player distance and leaves the line as it was. A nearby ball spinning faster
 * than 10 takes priority over the player, and only that case uses the on material. Aiming rotates
 * the whole transform about z so that its right axis faces the target, and Draw2DRay sets the line
 * renderer's two points.
 */
using UnityEngine;


public class VFXLaser : MonoBehaviour
{
    public DiscoBall discoBall;
    public GameObject DiscoBallObject;
    public GameObject PlayerObject;
    public Material materialOn;
    public Material materialOff;
    public Vector2 DiscoBallPosition;
    public Vector2 PlayerPosition;
    public bool switcher;
    public bool pointToBall;
    public int switchRate = 4;
    public Animator spriteAnimator;

    [SerializeField] 
    private float defDistanceRay = 100;

    public float distanceToPlayer, distanceToDiscoBall, distanceToStartPointingAtPlayer, distanceToStartPointingAtDiscoBall;

    void Awake()
    {
        DiscoBallObject = GameObject.FindGameObjectWithTag(TagsConstants.DISCOBALL_TAG);
        m_transform = GetComponent<Transform>();
        if (DiscoBallObject!=null)
        {
            discoBall = DiscoBallObject.GetComponent<DiscoBall>();
        }

        // Update reads this object's position every frame, so an object tagged Player has to
        // exist.
        PlayerObject = GameObject.FindGameObjectWithTag("Player");
    }

    void Start()
    {
    }
    public Transform laserFirePoint;
    public LineRenderer m_lineRenderer;
    private Transform m_transform;

    void Update()
    {
        if (discoBall != null && DiscoBallObject != null)
        {
            DiscoBallPosition = DiscoBallObject.transform.position;
            distanceToDiscoBall = Vector2.Distance(DiscoBallPosition, transform.position);
        }
        
        PlayerPosition = PlayerObject.transform.position;
        distanceToPlayer = Vector2.Distance(PlayerPosition, transform.position);
        
        if (discoBall != null)
        { 
            // The order of the checks sets the priority. A ball in range at speed 12 wins even
            // when the player is also in range, while at speed 10 the player branch or the idle
            // branch runs instead.
            if (distanceToDiscoBall < distanceToStartPointingAtDiscoBall && discoBall.speed > 10)
            {
                ShootLaserToDiscoBall();
                OnMaterial();
                
            }
            else if (distanceToPlayer < distanceToStartPointingAtPlayer)
            {
                ShootLaserToPlayer();
                OffMaterial();
            }
            else
            {
                ShootLaser();
                OffMaterial();
            }

        }
    }
    void OnMaterial() 
    {
        // The check avoids assigning the material again every frame; reading sharedMaterial makes
        // no instance.
        if (m_lineRenderer.sharedMaterial != materialOn)
        {
            m_lineRenderer.material = materialOn;
        }
    }
    void OffMaterial()
    {
        if (m_lineRenderer.sharedMaterial != materialOff)
        {
            m_lineRenderer.material = materialOff;
        }
    }
    void ShootLaser()
    {
        // The idle mode turns the sprite animator back on, which both aiming modes switch off.
        spriteAnimator.enabled = true;
        spriteAnimator.SetBool("idle", true);
        // A RaycastHit2D counts as true only when a collider was hit. In that case the line ends
        // at the hit point; otherwise it runs defDistanceRay along the fire point's right axis.
        if (Physics2D.Raycast(m_transform.position, transform.right))
        {
            RaycastHit2D _hit = Physics2D.Raycast(laserFirePoint.position, m_transform.right);
            Draw2DRay(laserFirePoint.position, _hit.point);
            
        }
        else
        {
            Draw2DRay(laserFirePoint.position, laserFirePoint.position + laserFirePoint.transform.right * defDistanceRay);
        }

    }

    void ShootLaserToDiscoBall()
    {
        spriteAnimator.enabled = false;
        Vector3 difference = DiscoBallObject.transform.position - transform.position;
        difference.Normalize();
        // Atan2 of the direction gives the facing angle. For example, a target straight above
        // gives (0, 1) and so 90 degrees.
        float rotationZ = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
        transform.eulerAngles = new Vector3(0, 0, rotationZ);
        if (Physics2D.Raycast(m_transform.position, transform.right))
        {
            RaycastHit2D _hit = Physics2D.Raycast(laserFirePoint.position, m_transform.right);
            // On a hit the line still ends at the ball's stored position, not at the hit point.
            Draw2DRay(laserFirePoint.position, DiscoBallPosition);
            
        }
        else
        {
            Draw2DRay(laserFirePoint.position, laserFirePoint.position + laserFirePoint.transform.right * defDistanceRay);
        }

    }
    void ShootLaserToPlayer()
    {
        spriteAnimator.enabled = false;
        Vector3 difference = PlayerObject.transform.position - transform.position;
        difference.Normalize();
        float rotationZ = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
        transform.eulerAngles = new Vector3(0, 0, rotationZ);
        if (Physics2D.Raycast(m_transform.position, transform.right))
        {
            RaycastHit2D _hit = Physics2D.Raycast(laserFirePoint.position, m_transform.right);
            // As with the ball, the line ends at the player's stored position.
            Draw2DRay(laserFirePoint.position, PlayerPosition);
            
        }
        else
        {
            Draw2DRay(laserFirePoint.position, laserFirePoint.position + laserFirePoint.transform.right * defDistanceRay);
        }

    }

    void Draw2DRay(Vector2 startPos, Vector2 endPos)
    {
        m_lineRenderer.SetPosition(0, startPos);
        m_lineRenderer.SetPosition(1, endPos);
    }
}
