/*
 * Wanders a duck between random anchor points, which are the descendants of
 * anchorsParentTransform. Each frame it advances a 0 to 1 progress value from the current anchor
 * toward the next one and moves the target transform to that point. On the second frame it gives
 * the target to the A* AIDestinationSetter, which moves the duck itself. The sprite flips by
 * horizontal movement since the last frame. target and anchorsParentTransform must be set before
 * Start runs, as HubDucksManager does right after instantiating.
 */
using System.Collections.Generic;
using UnityEngine;

public class HubDuck : MonoBehaviour
{

    public Transform anchorsParentTransform;

    public float targetSpeed;
    private Transform[] anchors;
    private int currentAnchorIndex;
    private int nextAnchorIndex;
    private float currentAnchorTime;

    [HideInInspector]
    public Transform target;

    public Transform visuals;
    Vector3 lastPos;

    private int timeout;

    private Transform currentAnchor { get => anchors[currentAnchorIndex]; }
    private Transform nextAnchor { get => anchors[nextAnchorIndex]; }

    /// <summary>
    /// With currentAnchorTime 0.25, the target sits a quarter of the way from currentAnchor to
    /// nextAnchor.
    /// </summary>
    public Vector3 targetPosition { get => Vector3.Lerp(currentAnchor.position, nextAnchor.position, currentAnchorTime); }

    // Start is called before the first frame update
    void Start()
    {
        anchors = GetAnchors();

        currentAnchorIndex = Random.Range(0, anchors.Length);
        // Both picks are independent and can be the same index, so the first segment may leave the
        // target standing still.
        nextAnchorIndex = Random.Range(0, anchors.Length);
        currentAnchorTime = 0;

        // Counts Update calls, so the destination is assigned on the second frame.
        timeout = 2;

        lastPos = transform.position;

        visuals.GetComponent<SpriteRenderer>().color = Random.ColorHSV(0.01f, 0.99f, 0.1f, 0.4f, 1.0f, 1.0f, 1.0f, 1.0f);
    }

    // Update is called once per frame
    void Update()
    {
        UpdateAnchorTime();

        UpdateTarget();

        UpdateTimeout();

        UpdateLookDirection();

        lastPos = transform.position;
    }

    public void UpdateLookDirection() {
        float diffX = transform.position.x - lastPos.x;

        float aux =  0.01f; //auxiliary value to avoid micro movements (caused by A* corrections)

        // Differences within the threshold leave localScale unchanged, so the duck keeps its last
        // facing.
        if (diffX < -aux)
        {
            // looking to the left
            visuals.localScale = new Vector3(1,1,1);

        }
        else if (diffX > aux)
        {
            // looking to the right
            visuals.localScale = new Vector3(-1, 1, 1);
        }
    }

    private void UpdateTimeout() {
        if (timeout > 0) { 
            timeout--;
            if (timeout <= 0)
            {
                DelayedStart();
            }
        }
    }

    private void DelayedStart() {
        gameObject.GetComponent<Pathfinding.AIDestinationSetter>().target = target;
    }

    public void UpdateTarget() {
        target.position = targetPosition;
    }

    public void UpdateAnchorTime() {
        // Progress grows by targetSpeed per second, so one segment takes 1 / targetSpeed seconds.
        currentAnchorTime += Time.deltaTime * targetSpeed;

        if (currentAnchorTime >= 1.0f)
        {
            currentAnchorTime -= 1.0f;

            // Leftover progress carries into the next segment, capped at half of it. For example,
            // with speed 2, progress 0.9 and a 0.4 s frame, the sum is 1.7, the carry is 0.7, and
            // it is capped to 0.5.
            if (currentAnchorTime > 0.5f) {
                currentAnchorTime = 0.5f; //this fixes teleport/glitches going to far past the nextAnchor before changing anchor.
            }

            currentAnchorIndex = nextAnchorIndex;
            // This runs after currentAnchorIndex has moved on, so the new next anchor always
            // differs from the anchor just reached.
            nextAnchorIndex = GetNextAnchor();
            if (currentAnchorIndex >= anchors.Length)
            {
                currentAnchorIndex = 0;
            }
        }
    }

    /// <summary>
    /// Picks uniformly among all anchors except the current one. This needs at least two anchors,
    /// or validAnchors is empty.
    /// </summary>
    public int GetNextAnchor() {
        List<Transform> validAnchors = new List<Transform>();
        validAnchors.AddRange(anchors);

        validAnchors.Remove(currentAnchor);

        return GetAnchorIndex(validAnchors[Random.Range(0, validAnchors.Count)]);
    }

    /// <summary>
    /// Matches by reference with a linear scan and returns -1 when the anchor is not in the array.
    /// </summary>
    public int GetAnchorIndex(Transform anchor) {
        for (int i = 0; i < anchors.Length; i++) {
            if (anchors[i] == anchor) {
                return i;
            }
        }
        return -1;
    }

    public Transform[] GetAnchors() {
        List<Transform> anchorsListBuffer = new List<Transform>();

        // The true argument includes inactive objects. The result also holds the parent itself and
        // every nested descendant, not just direct children.
        anchorsListBuffer.AddRange(anchorsParentTransform.GetComponentsInChildren<Transform>(true));

        anchorsListBuffer.Remove(anchorsParentTransform);

        return anchorsListBuffer.ToArray();
    }
}
