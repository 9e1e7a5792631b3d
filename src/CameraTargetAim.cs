/*
 * Drives a Cinemachine virtual camera by moving the transform it follows rather than the camera
 * itself. Start wires everything once: it finds the player and any BoundariesController, takes the
 * virtual camera from the main camera's GameObject, and hands a shared movement tracker to every
 * ICameraModifier among its children. It then points the camera at m_AuxPlayer and hides the
 * helper sprites. Each frame while manualMode is on, Update sums the offsets of the active
 * modifiers and places m_AuxPlayer at the player plus that sum.
 */
using System.Linq;
using UnityEngine;
using Cinemachine;

public class CameraTargetAim : MonoBehaviour
{
    #region Enum
    /// <summary>
    /// Picks which helper transform the virtual camera follows: m_AuxPlayer or m_AuxBoundaries.
    /// </summary>
    private enum FollowMode
    {
        Player,
        Boundaries
    }
    #endregion

    #region Config
    [SerializeField] private Camera cam;
    [SerializeField] private float threshold;
    #endregion

    #region Public Members
    /// <summary>
    /// Update moves the follow target only while this is true, and Start sets it to true.
    /// </summary>
    public bool manualMode;
    #endregion

    #region Private Members
    private CameraFollowConfig config;
    private ICameraModifier[] modifiers;

    /*Character*/
    [SerializeField] private Transform m_AuxPlayer;
    [SerializeField] private Transform m_AuxBoundaries;
    private Player player;
    private Rigidbody2D rigidBody2D;
    #endregion

    #region Private Members: References
    private BoundariesController boundariesController;
    private CinemachineVirtualCamera cmCamera;
    #endregion

    #region Private Members: Follow mode
    private FollowMode followMode;
    #endregion

    #region Starting
    #region Private Methods

    private void Start()
    {
        player = FindObjectOfType<Player>();
        boundariesController = FindObjectOfType<BoundariesController>();
        // The serialized m_AuxPlayer is the follow target: it starts on the player and Update offsets it.
        m_AuxPlayer.position = player.transform.position;
        // The serialized value is replaced here. The main camera must carry the
        // CinemachineVirtualCamera, or cmCamera is null and ActivateFollowMode throws.
        cam = Camera.main;
        rigidBody2D = player.GetComponent<Rigidbody2D>();
        cmCamera = cam.GetComponent<CinemachineVirtualCamera>();
        config = ConfigService.Instance.GetCameraFollowConfog();
        // Modifiers are collected once, so children added later never contribute an offset.
        modifiers = GetComponentsInChildren<ICameraModifier>();
        PlayerMovementTracker tracker = GetComponentInChildren<PlayerMovementTracker>();
        foreach (ICameraModifier modifier in modifiers)
        {
            modifier.InjectTracker(tracker);
            modifier.ShowVisualComponent(config.enableVisualComps);
        }
        // This has to run after cmCamera is assigned.
        ActivateFollowMode(FollowMode.Player);

        manualMode = true;
        ShowVisibleComponents(false);
    }

    private void Update()
    {
        if (!manualMode)
        {
            return;
        }

        Vector3 offset = Vector3.zero;
        // Inactive modifiers are skipped without calling GetOffset. For example, offsets (1,0,0)
        // at Intensity 0.5 and (0,2,0) at Intensity 1 sum to (0.5,2,0).
        foreach (ICameraModifier modifier in modifiers.Where(x => x.IsActive))
        {
            offset += modifier.GetOffset(Time.deltaTime) * modifier.Intensity;
        }
        m_AuxPlayer.position = player.transform.position + offset;
    }

    /// <summary>
    /// Needs m_AuxBoundaries and, where there is a boundariesController, its four aux transforms,
    /// each with a SpriteRenderer.
    /// </summary>
    private void ShowVisibleComponents(bool _visible)
    {
        m_AuxBoundaries.GetComponent<SpriteRenderer>().enabled = _visible;
        if (boundariesController == null)
        {
            return;
        }
        boundariesController.m_AuxTop.GetComponent<SpriteRenderer>().enabled = _visible;
        boundariesController.m_AuxBottom.GetComponent<SpriteRenderer>().enabled = _visible;
        boundariesController.m_AuxLeft.GetComponent<SpriteRenderer>().enabled = _visible;
        boundariesController.m_AuxRight.GetComponent<SpriteRenderer>().enabled = _visible;
    }

    /// <summary>
    /// Without a BoundariesController, any request falls back to Player mode.
    /// </summary>
    private void ActivateFollowMode(FollowMode _mode)
    {
        if (boundariesController == null)
        {
            _mode = FollowMode.Player;
        }

        switch (_mode)
        {
            case FollowMode.Player:
                cmCamera.Follow = m_AuxPlayer;
                break;
            case FollowMode.Boundaries:
                cmCamera.Follow = m_AuxBoundaries;
                break;
        }

        // This stores the mode actually applied, which may differ from the one requested.
        followMode = _mode;
    }
    #endregion
    #endregion
}
