using UnityEngine;
using UnityEngine.Tilemaps;
using Pathfinding;
using FMODUnity;
using FMOD.Studio;

/// <summary>
/// Clears the tiles of this tilemap that bullets, disco balls or mega explosions touch, with a
/// sound and particles for each tile.
/// </summary>
public class DestructableTile : MonoBehaviour
{
    public Tilemap destructableTilemap;
    private GridGraph gridGraph;
    public GameObject destructionParticlesPrefab;


    [SerializeField] private EventReference destructibleTile_BreakingSFX;

    private EventInstance destructibleTile_BreakingSFXInstance;


    // Constants for adjusting the hit position
    private const float BulletHitOffset = 0.01f; // Offset to move the hit position slightly away from the tile
    /// <summary>
    /// Extra upward shift of the sampled point, applied after the normal offset in
    /// HandleTileDestruction.
    /// </summary>
    private const float TileYAdjustment = 0.1f;

    private void Awake()
    {
        // One shared instance serves every break, so each start restarts it at the newest hit
        // position.
        destructibleTile_BreakingSFXInstance = RuntimeManager.CreateInstance(destructibleTile_BreakingSFX);
    }

    private void Start()
    {
        destructableTilemap = GetComponent<Tilemap>();
        gridGraph = AstarPath.active.data.gridGraph;

    }


    private void OnDestroy()
    {

        // Releases the instance created in Awake.
        destructibleTile_BreakingSFXInstance.release();
    }



    void OnCollisionEnter2D(Collision2D collision)
    {


        if (collision.gameObject.CompareTag(TagsConstants.BULLET_TAG))
        {
            // Handle collision with bullet
            HandleTileDestruction(collision);
            // Only bullets are consumed. Disco balls and mega explosions survive the hit.
            Destroy(collision.gameObject);
            // The walkable area changed, so AI paths are flagged for recalculation.
            AIPathRefreshService.Instance.SetFlagDirty();
        }
        else if (collision.gameObject.CompareTag(TagsConstants.DISCOBALL_TAG) || collision.gameObject.CompareTag(TagsConstants.MEGA_EXPLOSION_TAG))
        {
            HandleTileDestruction(collision);
            AIPathRefreshService.Instance.SetFlagDirty();
        }
    }

    /// <summary>
    /// Scans every cell inside the tilemap bounds, so the cost grows with tilemap area. Each tile
    /// is tested at its cell origin corner, not its centre.
    /// </summary>
    public void ApplyTriggerCollision(Collider2D hitInfo)
    {
        Vector3Int tilePosition = new Vector3Int(0, 0, 0);
        int maxX = destructableTilemap.origin.x + destructableTilemap.size.x;
        int maxY = destructableTilemap.origin.y + destructableTilemap.size.y;
        for (int x = destructableTilemap.origin.x; x < maxX; x++)
        {
            for (int y = destructableTilemap.origin.y; y < maxY; y++)
            {
                tilePosition.x = x;
                tilePosition.y = y;

                if (destructableTilemap.HasTile(tilePosition))
                {
                    Vector3 worldPosition = destructableTilemap.CellToWorld(tilePosition);
                    if (hitInfo.OverlapPoint(worldPosition))
                    {
                        // Destroy tile
                        destructableTilemap.SetTile(tilePosition, null);

                        // Play destruction sound
                        PlayDestructionSound(worldPosition);

                        // Play destruction particles
                        if (destructionParticlesPrefab != null)
                        {
                            Instantiate(destructionParticlesPrefab, worldPosition, Quaternion.identity);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each contact clears at most one tile. Contact (2.0, 3.0) with normal (0, 1) samples (2.0,
    /// 3.11).
    /// </summary>
    private void HandleTileDestruction(Collision2D collision)
    {
        Vector3 contactPoint = Vector3.zero;

        // Iterate through all contact points
        foreach (ContactPoint2D contact in collision.contacts)
        {
            // Calculate the adjusted hit position for the contact point
            contactPoint = contact.point + (BulletHitOffset * contact.normal);
            contactPoint.y += TileYAdjustment;

            // Convert the adjusted world position to tilemap coordinates
            Vector3Int tilePosition = destructableTilemap.WorldToCell(contactPoint);
            // Empty or already cleared cells are ignored, so several contacts in one cell clear it
            // only once.
            if (destructableTilemap.HasTile(tilePosition))
            {
                destructableTilemap.SetTile(tilePosition, null);

                // Play destruction sound
                PlayDestructionSound(contactPoint);

                // Play destruction particles
                if (destructionParticlesPrefab != null)
                {
                    Instantiate(destructionParticlesPrefab, contactPoint, Quaternion.identity);
                }

            }
        }
    }

    public void PlayDestructionSound(Vector3 hitPosition)
    {
        // Play the destruction sound using FMOD
        destructibleTile_BreakingSFXInstance.set3DAttributes(hitPosition.To3DAttributes());
        destructibleTile_BreakingSFXInstance.start();
    }

    private void UpdatePathfinding(Vector3Int cellPosition)
    {
        // Convert the tilemap cell position to world position
        Vector3 tileWorldPosition = destructableTilemap.CellToWorld(cellPosition) + destructableTilemap.cellSize / 2.0f;

        // Update pathfinding nodes around the destroyed tile position
        GridNode node = gridGraph.GetNearest(tileWorldPosition).node as GridNode;
        if (node != null)
        {
            node.Walkable = true; // Mark the node as walkable
            node.WalkableErosion = true;
        }

        // Trigger a graph update around the destroyed tile
        GraphUpdateObject guo = new GraphUpdateObject(new Bounds(tileWorldPosition, destructableTilemap.cellSize))
        {
            updatePhysics = true, // Make sure to update physics to reflect changes in walkability
            modifyWalkability = true // Ensure that we modify walkability
        };
        AstarPath.active.UpdateGraphs(guo);
        // Applies the queued update immediately instead of over later frames.
        AstarPath.active.FlushGraphUpdates(); // Ensure the updates are immediately applied
    }

}
