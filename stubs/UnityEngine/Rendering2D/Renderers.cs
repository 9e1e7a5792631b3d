// Stand-in for UnityEngine's Renderer, SpriteRenderer, LineRenderer, TrailRenderer and SortingLayer (inert: they store what they are told).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material m_material;
        private bool m_ownsMaterial;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }

        public Material sharedMaterial
        {
            get { return m_material; }
            set { m_material = value; m_ownsMaterial = false; }
        }

        /// <summary>Like the engine: the first read copies the shared material, so this renderer gets its own.</summary>
        public Material material
        {
            get
            {
                if (m_material != null && !m_ownsMaterial)
                {
                    m_material = new Material(m_material) { name = m_material.name + " (Instance)" };
                    m_ownsMaterial = true;
                }
                return m_material;
            }
            set { m_material = value; m_ownsMaterial = true; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
    }

    public class LineRenderer : Renderer
    {
        private readonly List<Vector3> m_positions = new List<Vector3> { Vector3.zero, Vector3.zero };

        public int positionCount
        {
            get { return m_positions.Count; }
            set
            {
                while (m_positions.Count > value) m_positions.RemoveAt(m_positions.Count - 1);
                while (m_positions.Count < value) m_positions.Add(Vector3.zero);
            }
        }

        /// <summary>An index outside positionCount is ignored, as the engine does after logging it.</summary>
        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < m_positions.Count) m_positions[index] = position;
        }

        /// <summary>Sets the first positionCount points; the count does not change.</summary>
        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < positions.Length && i < m_positions.Count; i++) m_positions[i] = positions[i];
        }

        public Vector3 GetPosition(int index) => m_positions[index];
    }

    public class TrailRenderer : Renderer
    {
    }

    public struct SortingLayer
    {
        private static readonly Dictionary<string, int> s_ids = new Dictionary<string, int> { ["Default"] = 0 };

        /// <summary>There are no project settings: every named layer exists and gets the next id the first time it is asked for.</summary>
        public static int NameToID(string name)
        {
            if (string.IsNullOrEmpty(name)) return 0;
            if (!s_ids.TryGetValue(name, out int id))
            {
                id = s_ids.Count;
                s_ids[name] = id;
            }
            return id;
        }
    }
}
