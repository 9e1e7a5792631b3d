using UnityEngine;

/// <summary>
/// Moves a background layer by a fraction of the camera's movement and scales it with zoom.
/// </summary>
public class ParallaxLayer : MonoBehaviour
{
    [Range(0f, 100f)]
    public float m_LayerDepthValue = 0f;
    [Range(0f, 1f)]
    public float m_ZoomInScale = 1f;
    [Range(0f, 1f)]
    public float m_ZoomOutScale = 1f;

    [SerializeField] float m_ParallaxFactor;
    public int[] m_WorldIndexPermission;

    private Camera m_Camera;
    private Vector3 m_StartPosition;
    private Vector3 m_LayerStartPosition;

    /// <summary>
    /// An empty or null permission list allows every world. Otherwise the world index must be
    /// listed, and a layer without permission returns early, leaving its camera null so OnUpdate
    /// does nothing.
    /// </summary>
    public bool Initialize(Camera _camera, int _worldIndex = 0)
    {
        bool hasPermission = false;

        if (m_WorldIndexPermission != null && m_WorldIndexPermission.Length > 0)
        {
            for (int i = 0; i < m_WorldIndexPermission.Length; i++)
            {
                if (m_WorldIndexPermission[i] == _worldIndex)
                {
                    hasPermission = true;
                    break;
                }
            }

            if (!hasPermission)
                return hasPermission;
        }
        else
        {
            hasPermission = true;
        }

        //Get a reference to the camera
        m_Camera = _camera;
        //Determine the starting position when the layer is initialized
        m_StartPosition = _camera.transform.position;

        Vector3 localPos = transform.localPosition;
        localPos.z = m_LayerDepthValue;
        // Uses the local position as a world position. This only lines up when the parent sits at
        // the origin.
        transform.position = localPos;
        m_LayerStartPosition = localPos;


        // Depth 0 to 100 maps to a factor of 0 to 1. A layer at depth 50 moves half as far as the
        // camera, and at 100 it follows the camera fully.
        m_ParallaxFactor = m_LayerDepthValue * 0.01f;

        return hasPermission;
    }

    public void OnUpdate(float _dt, float _zoomFactor)
    {
        if (m_Camera == null)
        {
            return;
        }

        //Calculate the distance the camera has moved
        Vector3 delta = m_Camera.transform.position - m_StartPosition;
        //Determine the new position: the layer's own place plus its share of the camera's travel
        Vector3 newPosition = m_LayerStartPosition + (delta * m_ParallaxFactor);

        //Move the piece to the new position
        transform.localPosition = new Vector3(newPosition.x, newPosition.y, m_LayerDepthValue);

        // A zoom factor of 0, the node camera, gives m_ZoomInScale, and 1 gives m_ZoomOutScale.
        float localScale = Mathf.Lerp(m_ZoomInScale, m_ZoomOutScale, _zoomFactor);

        transform.localScale = new Vector3(localScale, localScale, localScale);
    }
}
