// Stand-in for UnityEngine.UI's Graphic, MaskableGraphic and Image (inert: they store what they are told).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultGraphicMaterial;

        private Material m_Material;

        /// <summary>
        /// Setting color here only stores it, whereas Unity's Graphic also marks its vertices dirty
        /// so the change is redrawn.
        /// </summary>
        public virtual Color color { get; set; } = Color.white;

        /// <summary>The shared material a graphic without its own one draws with.</summary>
        public virtual Material defaultMaterial
        {
            get
            {
                if (s_DefaultGraphicMaterial == null)
                {
                    s_DefaultGraphicMaterial = new Material(Shader.Find("UI/Default"));
                }
                return s_DefaultGraphicMaterial;
            }
        }

        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial; }
            set { m_Material = value; }
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        private float m_FillAmount = 1f;

        public Sprite sprite { get; set; }
        public bool preserveAspect { get; set; }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }
}
