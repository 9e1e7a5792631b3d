/*
 * Plays a camera intro when the scene starts. Start finds every IntroVCamPivot and the PlayerHud,
 * then PlayIntro aims the virtual camera either at the first pivot flagged as fixed or at the
 * centroid of all pivots. A coroutine then runs the sequence: hide the HUD, turn the camera on
 * after m_IntroDelay, fire OnZoomOut halfway through m_IntroDuration, show the HUD again one frame
 * later, and turn the camera off at the end.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

using Cinemachine;

public class IntroVCamController : MonoBehaviour
{
    private const float CamZPosition = -10.0f;

    public float m_IntroDelay;
    public float m_IntroDuration;

    [SerializeField] private Transform target;
    [SerializeField] private CinemachineVirtualCamera vCam;

    public Vector2 sizeRange = new(1, 20);
    public bool m_IgnoreThisScene = false;

    public UnityEvent OnZoomOut;

    private IntroVCamPivot[] pivots;
    private PlayerHud playerHud;

    private void Start()
    {
        if (m_IgnoreThisScene) return;

        pivots = FindObjectsOfType<IntroVCamPivot>();
        playerHud = FindObjectOfType<PlayerHud>();

        PlayIntro();
    }

    [EditorUtils.Button]
    public void PlayIntro()
    {
        if (vCam == null) return;
        // pivots is filled only in Start, so calling PlayIntro earlier, or in an ignored scene,
        // does nothing.
        if (pivots == null) return;

        IntroVCamPivot fixedPivot = null;
        foreach (var p in pivots)
        {
            if (p.m_FixedPivot)
            {
                fixedPivot = p;
                break;
            }
        }

        Vector3 center;
        float ortSize;

        if (fixedPivot == null)
        {
            center = GetCentroid(pivots, out var maxDistance);
            // Pivots at (0,0) and (30,40) give a distance of 50, which the default range (1,20)
            // clamps to 20. A single pivot gives 0, which is clamped to 1.
            ortSize = Mathf.Clamp(maxDistance, sizeRange.x, sizeRange.y);
        }
        else
        {
            center = fixedPivot.transform.position;
            ortSize = fixedPivot.m_FixedOrtSize;
        }

        // A centroid gets z from CamZPosition, but a fixed pivot keeps its own z.
        target.position = center;
        vCam.Follow = target;
        vCam.m_Lens.OrthographicSize = ortSize;

        StartCoroutine(WaitToDeactivate());
    }

    private IEnumerator WaitToDeactivate()
    {
        // An m_IntroDuration of 4 gives two 2-second halves, one on each side of OnZoomOut.
        float _halfTime = m_IntroDuration * 0.5f;

        playerHud.gameObject.SetActive(false);
        yield return new WaitForSeconds(m_IntroDelay);

        vCam.gameObject.SetActive(true);
        yield return new WaitForSeconds(_halfTime);

        OnZoomOut?.Invoke();
        // Waits one frame between firing OnZoomOut and showing the HUD again.
        yield return 0;

        playerHud.gameObject.SetActive(true);
        yield return new WaitForSeconds(_halfTime);

        vCam.gameObject.SetActive(false);
    }

    private Vector3 GetCentroid(IntroVCamPivot[] _pivots, out float _maxDistance)
    {
        // With no pivots the result is the origin with z of 0, not CamZPosition.
        if (_pivots == null || _pivots.Length == 0)
        {
            _maxDistance = 0; 
            return Vector3.zero;
        }

        float totalX = 0.0f;
        float totalY = 0.0f;

        // Save max and min of x & y
        float minX = float.MaxValue;
        // Starting at the opposite extremes lets the first pivot set both the minimum and the
        // maximum.
        float minY = float.MaxValue;

        float maxX = float.MinValue;
        float maxY = float.MinValue;

        for (int i = 0; i < _pivots.Length; i++)
        {
            var pivotPos = _pivots[i].transform.position;

            minX = Mathf.Min(pivotPos.x, minX);
            minY = Mathf.Min(pivotPos.y, minY);

            maxX = Mathf.Max(pivotPos.x, maxX);
            maxY = Mathf.Max(pivotPos.y, maxY);

            totalX += pivotPos.x;
            totalY += pivotPos.y;
        }

        // Get the max magnitude between two end points
        _maxDistance = Vector2.Distance(new Vector2(maxX, maxY), new Vector2(minX, minY));

        // Get the final point
        float x = totalX / _pivots.Length;
        float y = totalY / _pivots.Length;

        // Return center
        return new Vector3(x, y, CamZPosition);
    }
}
