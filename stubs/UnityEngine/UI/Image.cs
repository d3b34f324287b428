// Stand-in for Unity UI's Image: a sprite (or an override sprite) drawn as a quad, its fill amount, and the raycast filter at Unity's default alpha threshold.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic, ICanvasRaycastFilter
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField, Range(0f, 1f)] private float m_FillAmount = 1f;

        [System.NonSerialized] private Sprite m_OverrideSprite;

        protected Image()
        {
        }

        /// <summary>The sprite shown: the override when one is set, else the image's own sprite.</summary>
        public Sprite overrideSprite
        {
            get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; }
            set
            {
                if (ReferenceEquals(m_OverrideSprite, value))
                    return;
                m_OverrideSprite = value;
                SetAllDirty();
            }
        }

        /// <summary>Kept between 0 and 1; a change marks the vertices dirty.</summary>
        public float fillAmount
        {
            get { return m_FillAmount; }
            set
            {
                float clamped = Mathf.Clamp01(value);
                if (m_FillAmount == clamped)
                    return;
                m_FillAmount = clamped;
                SetVerticesDirty();
            }
        }

        /// <summary>The shown sprite's texture.</summary>
        public override Texture mainTexture
        {
            get
            {
                Sprite shown = overrideSprite;
                return shown != null ? shown.texture : null;
            }
        }

        /// <summary>
        /// With the alpha hit-test threshold at its default of 0 (nothing in src raises it), every point of the
        /// image accepts the raycast, as in Unity.
        /// </summary>
        public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
        {
            return true;
        }
    }
}
