using UnityEngine;

/// <summary>
/// The four markers that frame a level for the camera (each carries a SpriteRenderer that the
/// camera rig shows only while debugging).
/// </summary>
public class BoundariesController : MonoBehaviour
{
    #region Config
    public Transform m_AuxTop;
    public Transform m_AuxBottom;
    public Transform m_AuxLeft;
    public Transform m_AuxRight;
    #endregion
}
