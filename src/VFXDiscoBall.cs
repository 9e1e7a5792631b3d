/*
 * Each frame, draws a laser line from the fire point to whatever the forward ray hits, or a fixed
 * distance ahead if nothing is hit. It also swaps the line's material on or off according to the
 * disco ball's speed, and draws a fan of debug rays in the scene view. Awake finds both the disco
 * ball component and its object by the "DiscoBall" tag.
 */
using UnityEngine;

public class VFXDiscoBall : MonoBehaviour
{
    public DiscoBall discoBall;
    public GameObject DiscoBallObject;
    public Material materialOn;
    public Material materialOff;
    public Vector2 DiscoBallPosition;
    public float delta;
    public Vector3 pos;
    public float totalAngle = 360;

    [SerializeField] 
    private float defDistanceRay = 100;
    public static float number_of_rays = 10;
    public const float magnitude = 5;
    public Transform laserFirePoint;
    public LineRenderer m_lineRenderer;
    private Transform m_transform;

    void Awake()
    {
        DiscoBallObject = GameObject.FindGameObjectWithTag("DiscoBall");
        m_transform = GetComponent<Transform>();
        discoBall = GameObject.FindGameObjectWithTag("DiscoBall").GetComponent<DiscoBall>();
    }

    public void Start() {
        pos = transform.position;
        // Angle between debug rays. With the defaults, 360 / 10 gives 36 degrees, so the rays
        // point at 0, 36 and so on up to 324.
        delta = totalAngle / number_of_rays;
    }

    void Update()
    {
        ShootLaser();

        if (discoBall.speed >= 10)
        {
            // A speed of exactly 10 already selects the on material.
            m_lineRenderer.material = materialOn;
        }
        else
        {
            m_lineRenderer.material = materialOff;
        }
    }

    void ShootLaser()
    {
        if (Physics2D.Raycast(m_transform.position, transform.right))
        {
            RaycastHit2D _hit = Physics2D.Raycast(laserFirePoint.position, m_transform.right);
            Draw2DRay(laserFirePoint.position, _hit.point);
        }
        else
        {
            Draw2DRay(laserFirePoint.position, laserFirePoint.position + laserFirePoint.transform.right * defDistanceRay);
        }

        for (int q = 0; q < number_of_rays; q++)
        {
            Vector3 dir = Quaternion.Euler(0, 0, q * delta) * m_transform.right;
            Debug.DrawRay(pos, dir * magnitude, Color.green);
        }

    }

    void Draw2DRay(Vector2 startPos, Vector2 endPos)
    {
        m_lineRenderer.SetPosition(0, startPos);
        m_lineRenderer.SetPosition(1, endPos);
    }
}
