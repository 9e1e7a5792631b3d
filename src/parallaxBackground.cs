/*
 * Moves a background layer by a fraction of the camera's travel since Start, based on how far the
 * layer is in depth from the player. Its z never changes.
 */
using UnityEngine;

public class parallaxBackground : MonoBehaviour
{
    public Camera cam;
    public Transform subject;
    Vector2 startPosition;

    float startz;

    void Awake()
    {
        cam = Camera.main;
        // A Player must exist in the scene when Awake runs.
        subject = FindObjectOfType<Player>().transform;
    }

    public void Start()
    {
        startPosition = transform.position;
        startz = transform.position.z;
    }

    public void Update()
    {
        if (subject != null)
        {
            Vector2 travel = (Vector2)cam.transform.position - startPosition;
            float distanceFromSubject = transform.position.z - subject.transform.position.z;
            // Layers behind the player are scaled against the far clip plane and layers in front
            // against the near one. For example, with the camera at z -10, a far plane of 1000 and
            // a layer 20 behind the player, the factor is 20/990, about 0.02.
            float clippingPlane = cam.transform.position.z + (distanceFromSubject > 0 ? cam.farClipPlane : cam.nearClipPlane);
            float parallaxFactor = Mathf.Abs(distanceFromSubject) / clippingPlane;
            Vector2 newPosition = startPosition + travel * parallaxFactor;
            transform.position = new Vector3(newPosition.x, newPosition.y, startz);
        }
    }
}
