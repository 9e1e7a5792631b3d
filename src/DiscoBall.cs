using UnityEngine;

/// <summary>
/// A rolling disco ball. While any ball moves at discoSpeedThreshold or more, disco mode is on
/// (lights brighten, lasers switch on and aim at it). Thrown as the mini disco ball weapon it is a
/// bullet that the player can pick up again once its spawn-safe time has passed.
/// </summary>
public class DiscoBall : MonoBehaviour, IShootable
{
    #region Variables
    public static bool discoModeisOn;

    /// <summary>
    /// Number of balls currently above the threshold; disco mode lasts while any is.
    /// </summary>
    private static int s_fastBalls;

    public bool isABullet;
    [SerializeField] private int shootForce = 15;
    public float spawnSafeTime = 0.5f;
    public float discoSpeedThreshold = 10f;
    public float speed;

    private Rigidbody2D m_rigidbody;
    private bool m_fast;
    private float m_age;

    public bool IsABullet => isABullet;
    public bool IsSpawnSafeTime => m_age < spawnSafeTime;
    public int ShootForce => shootForce;
    #endregion

    #region Unity Messages
    private void Awake()
    {
        m_rigidbody = GetComponent<Rigidbody2D>();
    }

    private void Update()
    {
        m_age += Time.deltaTime;
        speed = m_rigidbody != null ? m_rigidbody.velocity.magnitude : 0f;
        SetFast(speed >= discoSpeedThreshold);
    }

    private void OnDisable()
    {
        SetFast(false);
    }

    private void OnDestroy()
    {
        SetFast(false);
    }
    #endregion

    #region Private Methods
    private void SetFast(bool _fast)
    {
        if (_fast == m_fast)
        {
            return;
        }
        m_fast = _fast;
        s_fastBalls = Mathf.Max(0, s_fastBalls + (_fast ? 1 : -1));
        discoModeisOn = s_fastBalls > 0;
    }
    #endregion
}
