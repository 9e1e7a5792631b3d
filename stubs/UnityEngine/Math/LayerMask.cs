// Stand-in for UnityEngine's LayerMask (a bit mask; layer names from a fixed table: Unity's built-in layers, then the game's).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        private static readonly string[] s_layerNames = BuildNames();

        [SerializeField] private int m_Bits;

        public int value
        {
            get => m_Bits;
            set => m_Bits = value;
        }

        /// <summary>
        /// Names come only from this fixed table; Unity reads them from the project's layer
        /// settings.
        /// </summary>
        private static string[] BuildNames()
        {
            string[] names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            names[6] = "Player";
            names[7] = "Duck";
            return names;
        }

        public static int NameToLayer(string layerName) => Array.IndexOf(s_layerNames, layerName);

        public static implicit operator int(LayerMask mask) => mask.m_Bits;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Bits = intVal };
    }
}
