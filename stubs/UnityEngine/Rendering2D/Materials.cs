// Stand-in for UnityEngine's Material and Shader (inert: a material keeps the properties and keywords it is given).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

        private Shader()
        {
        }

        /// <summary>No shaders are compiled here, so every name is found; one Shader per name.</summary>
        public static Shader Find(string name)
        {
            // Unity returns null for a name with no shader, but this stub makes one and caches it.
            if (!s_shaders.TryGetValue(name, out Shader shader))
            {
                shader = new Shader { name = name };
                s_shaders[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Vector4> m_vectors = new Dictionary<string, Vector4>();
        private readonly HashSet<string> m_keywords = new HashSet<string>();

        public Shader shader { get; set; }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_floats = new Dictionary<string, float>(source.m_floats);
            m_colors = new Dictionary<string, Color>(source.m_colors);
            m_vectors = new Dictionary<string, Vector4>(source.m_vectors);
            m_keywords = new HashSet<string>(source.m_keywords);
        }

        public void SetFloat(string name, float value) => m_floats[name] = value;
        public float GetFloat(string name) => m_floats.TryGetValue(name, out float value) ? value : 0f;
        public void SetColor(string name, Color value) => m_colors[name] = value;
        public Color GetColor(string name) => m_colors.TryGetValue(name, out Color value) ? value : default;
        public void SetVector(string name, Vector4 value) => m_vectors[name] = value;
        public void EnableKeyword(string keyword) => m_keywords.Add(keyword);
    }
}
