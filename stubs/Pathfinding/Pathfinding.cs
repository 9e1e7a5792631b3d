// Stand-in for the A* Pathfinding Project (no path search: agents keep their settings and destination,
// the grid graph keeps its size and nodes, AstarPath counts scans and keeps graph updates).
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
    public static AstarPath active;

    public AstarData data = new AstarData();

    /// <summary>Host/test extra: how many times Scan has run.</summary>
    public int ScanCount { get; private set; }

    /// <summary>Host/test extra: updates queued by UpdateGraphs, then applied by FlushGraphUpdates.</summary>
    public List<GraphUpdateObject> PendingGraphUpdates { get; } = new List<GraphUpdateObject>();
    public List<GraphUpdateObject> AppliedGraphUpdates { get; } = new List<GraphUpdateObject>();

    private void Awake()
    {
        active = this;
    }

    private void OnDestroy()
    {
        if (active == this)
        {
            active = null;
        }
    }

    /// <summary>Rebuilds the graphs: with no physics world to read, every node comes back walkable.</summary>
    public void Scan()
    {
        ScanCount++;
        data.gridGraph?.ClearNodes();
    }

    public void UpdateGraphs(GraphUpdateObject ob)
    {
        PendingGraphUpdates.Add(ob);
    }

    public void FlushGraphUpdates()
    {
        AppliedGraphUpdates.AddRange(PendingGraphUpdates);
        PendingGraphUpdates.Clear();
    }
}

namespace Pathfinding
{
    public class AstarData
    {
        public GridGraph gridGraph = new GridGraph();
    }

    public class GraphNode
    {
        public bool Walkable { get; set; } = true;
    }

    public class GridNode : GraphNode
    {
        public int XCoordinateInGrid { get; internal set; }
        public int ZCoordinateInGrid { get; internal set; }
        public bool WalkableErosion { get; set; } = true;
    }

    public struct NNInfo
    {
        public GraphNode node;
    }

    /// <summary>A grid in the x/y plane (a 2D game's graph), width x depth nodes around center.</summary>
    public class GridGraph
    {
        public Vector3 center;
        public int width;
        public int depth;
        public float nodeSize = 1f;

        private readonly Dictionary<(int, int), GridNode> nodes = new Dictionary<(int, int), GridNode>();

        public void SetDimensions(int width, int depth, float nodeSize)
        {
            this.width = width;
            this.depth = depth;
            this.nodeSize = nodeSize;
            ClearNodes();
        }

        /// <summary>The node of the cell nearest to the position (clamped into the grid); none for an empty grid.</summary>
        public NNInfo GetNearest(Vector3 position)
        {
            if (width <= 0 || depth <= 0 || nodeSize <= 0f) return default;
            int x = Mathf.Clamp(Mathf.FloorToInt((position.x - center.x) / nodeSize + width * 0.5f), 0, width - 1);
            int z = Mathf.Clamp(Mathf.FloorToInt((position.y - center.y) / nodeSize + depth * 0.5f), 0, depth - 1);
            if (!nodes.TryGetValue((x, z), out GridNode node))
            {
                node = new GridNode { XCoordinateInGrid = x, ZCoordinateInGrid = z };
                nodes[(x, z)] = node;
            }
            return new NNInfo { node = node };
        }

        internal void ClearNodes()
        {
            nodes.Clear();
        }
    }

    public class GraphUpdateObject
    {
        public Bounds bounds;
        public bool updatePhysics = true;
        public bool modifyWalkability;

        public GraphUpdateObject(Bounds b)
        {
            bounds = b;
        }
    }

    public class AIBase : MonoBehaviour
    {
        public bool canMove = true;
        public float maxSpeed = 1f;

        /// <summary>Where the agent is heading; infinite until something sets it.</summary>
        public virtual Vector3 destination { get; set; } = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);

        /// <summary>No path is searched, so the agent never wants to move by itself.</summary>
        public virtual Vector3 desiredVelocity => Vector3.zero;

        public virtual Vector3 velocity => Vector3.zero;
    }

    public class AIPath : AIBase
    {
        public float maxAcceleration;
        public float endReachedDistance = 0.2f;

        /// <summary>Within endReachedDistance of the destination in the x/y plane.</summary>
        public virtual bool reachedDestination
        {
            get
            {
                Vector3 position = transform.position;
                Vector3 target = destination;
                if (float.IsInfinity(target.x) || float.IsInfinity(target.y)) return false;
                float dx = target.x - position.x;
                float dy = target.y - position.y;
                return dx * dx + dy * dy <= endReachedDistance * endReachedDistance;
            }
        }

        /// <summary>Without a searched path the straight line to the destination is the path.</summary>
        public virtual bool reachedEndOfPath => reachedDestination;
    }

    /// <summary>Hands the target's position to the agent on the same object every frame.</summary>
    public class AIDestinationSetter : MonoBehaviour
    {
        public Transform target;

        private AIBase ai;

        private void OnEnable()
        {
            ai = GetComponent<AIBase>();
        }

        private void Update()
        {
            if (target != null && ai != null)
            {
                ai.destination = target.position;
            }
        }
    }
}
