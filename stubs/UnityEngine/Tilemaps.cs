// Stand-in for UnityEngine.Tilemaps' Tilemap, TileBase and Tile (inert: tiles kept by cell, cells one unit square from the transform).
using System.Collections.Generic;

namespace UnityEngine.Tilemaps
{
    public abstract class TileBase : ScriptableObject
    {
    }

    public class Tile : TileBase
    {
        public Sprite sprite { get; set; }
    }

    public class Tilemap : Behaviour
    {
        private readonly Dictionary<Vector3Int, TileBase> m_tiles = new Dictionary<Vector3Int, TileBase>();

        public Color color { get; set; } = Color.white;
        public Vector3 cellSize => new Vector3(1f, 1f, 0f);
        /// <summary>origin and size bound every cell that has held a tile; clearing a tile does not shrink them.</summary>
        public Vector3Int origin { get; private set; }
        public Vector3Int size { get; private set; }

        public bool HasTile(Vector3Int position) => m_tiles.ContainsKey(position);

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null)
            {
                m_tiles.Remove(position);
                return;
            }
            m_tiles[position] = tile;
            if (size.x == 0)
            {
                origin = new Vector3Int(position.x, position.y, 0);
                size = new Vector3Int(1, 1, 1);
                return;
            }
            Vector3Int min = new Vector3Int(Mathf.Min(origin.x, position.x), Mathf.Min(origin.y, position.y), 0);
            Vector3Int max = new Vector3Int(Mathf.Max(origin.x + size.x, position.x + 1), Mathf.Max(origin.y + size.y, position.y + 1), 1);
            origin = min;
            size = max - min;
        }

        /// <summary>The cell's corner in world space.</summary>
        public Vector3 CellToWorld(Vector3Int cellPosition)
        {
            return transform.TransformPoint(new Vector3(cellPosition.x * cellSize.x, cellPosition.y * cellSize.y, 0f));
        }

        public Vector3Int WorldToCell(Vector3 worldPosition)
        {
            Vector3 local = transform.InverseTransformPoint(worldPosition);
            return new Vector3Int(Mathf.FloorToInt(local.x / cellSize.x), Mathf.FloorToInt(local.y / cellSize.y), 0);
        }
    }
}
