/*
 * Places two camera objects on the map: first an origin at the departing node, then, a frame
 * later, a target at the arriving node. The origin is switched off as the target goes on. Both
 * positions are flattened to y 0 and z -10, and their x is multiplied by horzScale.
 */
using System.Collections;
using UnityEngine;

public class ProgressMapCamera : MonoBehaviour
{
    public GameObject vCamOrigin;
    public GameObject vCamTarget;
    public ProgressMapViewController progressMapViewController;
    public float horzScale = 1f;
    public bool fromTheFirstPoint;

    private void Update()
    {
        // Forces normal time speed every frame while this component is active.
        if (Time.timeScale != 1.0f)
            Time.timeScale = 1.0f;
    }

    public void InitMoveCamera(int _from, int _to)
    {
        StartCoroutine(MoveCameraPipeline(_from, _to));
    }

    private IEnumerator MoveCameraPipeline(int _from, int _to)
    {
        // Init vCam origin and target
        Vector3 originPos;

        if (_from > -1)
        {
            originPos = progressMapViewController.nodes[_from].transform.position;
            vCamOrigin.transform.position = originPos;
        }
        else
        {
            // With no departing node, the origin sits one unit left of the first node.
            originPos = progressMapViewController.nodes[0].transform.position;
            originPos.x -= 1;
        }
        originPos.y = 0;
        originPos.z = -10;
        // Example: node x 4 with horzScale 2 gives x 8.
        originPos.x *= horzScale;
        vCamOrigin.transform.position = originPos;
        vCamOrigin.SetActive(true);

        yield return null;

        // Init camera target
        Vector3 targetPos = progressMapViewController.nodes[_to].transform.position;
        targetPos.y = 0;
        targetPos.z = -10;
        targetPos.x *= horzScale;
        vCamTarget.transform.position = targetPos;
        vCamOrigin.SetActive(false);
        vCamTarget.SetActive(true);

    }
}
