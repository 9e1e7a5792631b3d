using UnityEngine;

/// <summary>
/// The four markers that frame a level for the camera (each carries a SpriteRenderer that the
/// camera rig shows only while debugging). Clamps points into the framed area.
/// </summary>
public class BoundariesController : MonoBehaviour
{
    #region Config
    public Transform m_AuxTop;
    public Transform m_AuxBottom;
    public Transform m_AuxLeft;
    public Transform m_AuxRight;
    #endregion

    #region Public Methods
    /// <summary>
    /// x is kept between the left and right markers, y between the bottom and top ones; z is left
    /// as given.
    /// </summary>
    public Vector3 ClampToArea(Vector3 _point)
    {
        float x = Mathf.Clamp(_point.x, m_AuxLeft.position.x, m_AuxRight.position.x);
        float y = Mathf.Clamp(_point.y, m_AuxBottom.position.y, m_AuxTop.position.y);
        return new Vector3(x, y, _point.z);
    }
    #endregion
}
