/*
 * Finds every ParallaxLayer in the scene at start and keeps only those the current world allows.
 * Each frame it passes them the frame time and a zoom value taken from the camera's orthographic
 * size.
 */
using Cinemachine;
using System.Collections.Generic;
using UnityEngine;

public class ParallaxController : MonoBehaviour
{
    [Header("Control")]
    public Camera m_Camera;
    public CinemachineVirtualCamera m_nodeCamera;
    public CinemachineVirtualCamera m_normalCamera;

    public float m_MinOrtSize = 3f;
    public float m_MaxOrtSize = 5f;

    private ParallaxLayer[] m_Layers;
    private List<ParallaxLayer> m_FilteredLayers;
    private void Start()
    {
        Initialize();
    }
    public void Initialize()
    {
        m_Layers = FindObjectsOfType<ParallaxLayer>();

        m_FilteredLayers = new List<ParallaxLayer>();

        // The two virtual cameras' lens sizes replace the inspector defaults, so zoom runs from
        // the node camera's size to the normal camera's size.
        m_MinOrtSize = m_nodeCamera.m_Lens.OrthographicSize;
        m_MaxOrtSize = m_normalCamera.m_Lens.OrthographicSize;

        m_FilteredLayers.Clear();

        foreach (ParallaxLayer layer in m_Layers)
        {
            bool enable = layer.Initialize(m_Camera, JourneyProgressionService.Instance.WorldIdentifier);
            if (enable)
            {
                m_FilteredLayers.Add(layer);
            }
            layer.gameObject.SetActive(enable);   
        }
    }
    public void Update()
    {
        float dt = Time.deltaTime;
        // Example: sizes 3 and 5 with the camera at 4 give 0.5. InverseLerp clamps to 0..1 outside
        // that range.
        float zoom = Mathf.InverseLerp(m_MinOrtSize, m_MaxOrtSize, m_Camera.orthographicSize);

        foreach (ParallaxLayer layer in m_FilteredLayers)
        {
            layer.OnUpdate(dt, zoom);
        }
    }

}
