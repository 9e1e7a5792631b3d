/*
 * Grows the A* grid graph as the player nears its edges, so pathfinding keeps covering the area
 * around them. Each frame, CheckDistance measures the player's distance to each side of the grid.
 * When a side is within the threshold, it widens or deepens the grid by growthAmount and shifts
 * the centre toward that side. SetGridSize then applies the new dimensions and rescans the graph.
 */
using UnityEngine;


public class DynamicGridSize : MonoBehaviour
{
    [Header("A* Pathfinding")]
    public AstarPath astar;
    [Header("Player Settings")]
    public Transform player;
    private Pathfinding.GridGraph gridGraph;
    [Header("Grid Settings")]
    public int width = 50;
    public int depth = 50;
    public int growthAmount = 30;
    /// <summary>
    /// A distance in world units; when the player is closer than this to a side, the grid grows on
    /// that side.
    /// </summary>
    public float distanceFromBoundaryThreshold = 50f;
    [Header("Debug Information")]
    public float distanceToLeftBoundary;
    public float distanceToRightBoundary;
    public float distanceToTopBoundary;
    public float distanceToBottomBoundary;
    public Vector3 gridCenter;

    void Start()
    {
        // Needs a scene object named Player; the grid is sized only when astar is assigned and a
        // grid graph exists.
        player = GameObject.Find("Player").transform;
        if (astar != null)
        {
            gridGraph = AstarPath.active.data.gridGraph;
            if (gridGraph == null)
            {
                Debug.LogError("GridGraph not found.");
                return;
            }
            SetGridSize(width, depth,gridGraph.center);
        }
        else
        {
            Debug.LogError("AstarPath component not found on the specified GameObject.");
        }
    }

    void Update()
    {
        CheckDistance();
    }

    public void SetGridSize(int newWidth, int newDepth,Vector3 newCenter)
    {
        if (gridGraph != null)
        {
            float nodeSize = 1.0f;

            // Node size is fixed at 1 here, and Scan rebuilds the whole graph, so every growth
            // step costs a full rescan.
            gridGraph.SetDimensions(newWidth, newDepth, nodeSize);
            gridGraph.center = newCenter;
            AstarPath.active.Scan();
        }
    }

    public void CheckDistance()
    {
        if (player != null && gridGraph != null)
        {
            // Calculate grid boundaries
            gridCenter = gridGraph.center;
            // Width and depth count nodes, so multiplying by nodeSize gives world extents; the
            // grid's depth runs along world y.
            float halfGridWidth = (width * gridGraph.nodeSize) / 2;
            float halfGridDepth = (depth * gridGraph.nodeSize) / 2;
            float xMin = gridCenter.x - halfGridWidth;
            float xMax = gridCenter.x + halfGridWidth;
            float yMax = gridCenter.y + halfGridDepth;
            float yMin = gridCenter.y - halfGridDepth;

            // Calculate distance to each boundary
            distanceToLeftBoundary = player.position.x - xMin;
            distanceToRightBoundary = xMax - player.position.x;
            distanceToTopBoundary = yMax - player.position.y;
            distanceToBottomBoundary = player.position.y - yMin;

            // Check if player is near the edge in any direction using threshold
            bool gridChanged = false;
            // Left and right are exclusive, as are top and bottom, so at most one horizontal and
            // one vertical growth happen per frame.
            if (distanceToLeftBoundary < distanceFromBoundaryThreshold)
            {
                // The centre moves by half the growth: with growthAmount 30 it shifts 15 while the
                // width grows by 30, which keeps the opposite edge in place for unit nodes. The
                // halving is integer division, so 31 also shifts by 15.
                gridCenter.x -= growthAmount / 2;
                width += growthAmount;
                gridChanged = true;
            }
            else if (distanceToRightBoundary < distanceFromBoundaryThreshold)
            {
                gridCenter.x += growthAmount / 2;
                width += growthAmount;
                gridChanged = true;
            }
            if (distanceToTopBoundary < distanceFromBoundaryThreshold)
            {
                gridCenter.y += growthAmount / 2;
                depth += growthAmount;
                gridChanged = true;
            }
            else if (distanceToBottomBoundary < distanceFromBoundaryThreshold)
            {
                gridCenter.y -= growthAmount / 2;
                depth += growthAmount;
                gridChanged = true;
            }

            // Update grid graph size if boundaries changed
            if (gridChanged)
            {
                SetGridSize(width, depth,gridCenter);
            }
        }
    }
}
