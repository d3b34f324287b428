// Stand-in for Unity UI's Graphic: colour, material and mesh rebuilt once a frame when marked dirty, raycast filters, draw depth and colour cross-fades on the CanvasRenderer.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI.CoroutineTween;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultUI;

        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        private RectTransform m_RectTransform;
        private CanvasRenderer m_CanvasRenderer;
        private Mesh m_Mesh;
        private bool m_VertsDirty;
        private bool m_MaterialDirty;

        [NonSerialized] private readonly TweenRunner<ColorTween> m_ColorTweenRunner;

        /// <summary>The runner is bound to this behaviour, which hosts its fade coroutines.</summary>
        protected Graphic()
        {
            m_ColorTweenRunner = new TweenRunner<ColorTween>();
            m_ColorTweenRunner.Init(this);
        }

        /// <summary>The vertex colour; a change marks the vertices dirty.</summary>
        public virtual Color color
        {
            get { return m_Color; }
            set
            {
                if (m_Color == value)
                    return;
                m_Color = value;
                SetVerticesDirty();
            }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public RectTransform rectTransform
        {
            get
            {
                if (ReferenceEquals(m_RectTransform, null))
                    m_RectTransform = GetComponent<RectTransform>();
                return m_RectTransform;
            }
        }

        /// <summary>The CanvasRenderer on this object, added when missing.</summary>
        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (ReferenceEquals(m_CanvasRenderer, null))
                {
                    m_CanvasRenderer = GetComponent<CanvasRenderer>();
                    if (ReferenceEquals(m_CanvasRenderer, null))
                        m_CanvasRenderer = gameObject.AddComponent<CanvasRenderer>();
                }
                return m_CanvasRenderer;
            }
        }

        /// <summary>
        /// The graphic's place in its canvas's draw order: the count of active graphics drawn before it, in
        /// hierarchy order under the nearest enabled Canvas. -1 when it is not drawn (inactive, disabled, or
        /// under no canvas).
        /// </summary>
        public int depth
        {
            get
            {
                if (!IsActive())
                    return -1;
                Canvas canvas = FindCanvas();
                if (canvas == null)
                    return -1;
                int index = 0;
                foreach (Graphic g in canvas.GetComponentsInChildren<Graphic>())
                {
                    if (g == this)
                        return index;
                    if (g.IsActive())
                        index++;
                }
                return -1;
            }
        }

        /// <summary>The material set on the graphic, or the shared default UI material.</summary>
        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial; }
        }

        public virtual Material defaultMaterial
        {
            get
            {
                if (s_DefaultUI == null)
                    s_DefaultUI = new Material((Shader)null) { name = "Default UI Material" };
                return s_DefaultUI;
            }
        }

        /// <summary>The material passed through every IMaterialModifier on this object, in component order.</summary>
        public virtual Material materialForRendering
        {
            get
            {
                Material current = material;
                foreach (IMaterialModifier modifier in GetComponents<IMaterialModifier>())
                    current = modifier.GetModifiedMaterial(current);
                return current;
            }
        }

        /// <summary>The texture drawn with the material; none for a plain graphic.</summary>
        public virtual Texture mainTexture
        {
            get { return null; }
        }

        public virtual void SetAllDirty()
        {
            SetLayoutDirty();
            SetVerticesDirty();
            SetMaterialDirty();
        }

        /// <summary>Asks the layout groups above this rect to lay out again at the next rebuild.</summary>
        public virtual void SetLayoutDirty()
        {
            if (!IsActive())
                return;
            CanvasUpdateRegistry.MarkLayoutForRebuild(rectTransform);
        }

        /// <summary>Rebuilds the mesh through OnPopulateMesh at the next rebuild.</summary>
        public virtual void SetVerticesDirty()
        {
            if (!IsActive())
                return;
            m_VertsDirty = true;
            CanvasUpdateRegistry.RegisterGraphicForRebuild(this);
        }

        /// <summary>Hands materialForRendering to the CanvasRenderer at the next rebuild.</summary>
        public virtual void SetMaterialDirty()
        {
            if (!IsActive())
                return;
            m_MaterialDirty = true;
            CanvasUpdateRegistry.RegisterGraphicForRebuild(this);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetAllDirty();
        }

        protected override void OnDisable()
        {
            CanvasUpdateRegistry.MarkLayoutForRebuild(rectTransform);
            base.OnDisable();
        }

        /// <summary>Runs the pending geometry and material updates; called by the once-a-frame rebuild.</summary>
        internal void Rebuild()
        {
            if (!IsActive())
                return;
            if (m_VertsDirty)
            {
                m_VertsDirty = false;
                UpdateGeometry();
            }
            if (m_MaterialDirty)
            {
                m_MaterialDirty = false;
                UpdateMaterial();
            }
        }

        protected virtual void UpdateGeometry()
        {
            var vh = new VertexHelper();
            Rect r = rectTransform.rect;
            if (r.width >= 0f && r.height >= 0f)
                OnPopulateMesh(vh);
            if (m_Mesh == null)
                m_Mesh = new Mesh();
            vh.FillMesh(m_Mesh);
            canvasRenderer.SetMesh(m_Mesh);
        }

        protected virtual void UpdateMaterial()
        {
            canvasRenderer.materialCount = 1;
            canvasRenderer.SetMaterial(materialForRendering, mainTexture);
        }

        /// <summary>Fills the mesh with one quad over the rect in the graphic's colour.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = rectTransform.rect;
            Color32 c = color;
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0f, 0f));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        /// <summary>
        /// True when every raycast filter on this object and its parents accepts the point (a disabled
        /// CanvasGroup is skipped). False while the graphic is inactive or disabled.
        /// </summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            if (!isActiveAndEnabled)
                return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (ICanvasRaycastFilter filter in t.GetComponents<ICanvasRaycastFilter>())
                {
                    if (filter is CanvasGroup group && !group.enabled)
                        continue;
                    if (!filter.IsRaycastLocationValid(sp, eventCamera))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Blends the CanvasRenderer's colour (which tints the vertex colour) to the target over the duration;
        /// a zero duration or an inactive object sets it at once.
        /// </summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            Color current = canvasRenderer.GetColor();
            if (current.Equals(targetColor))
            {
                m_ColorTweenRunner.StopTween();
                return;
            }

            var colorTween = new ColorTween
            {
                duration = duration,
                startColor = current,
                targetColor = targetColor,
                ignoreTimeScale = ignoreTimeScale,
                tweenMode = useAlpha ? ColorTween.ColorTweenMode.All : ColorTween.ColorTweenMode.RGB
            };
            colorTween.AddOnChangedCallback(canvasRenderer.SetColor);
            m_ColorTweenRunner.StartTween(colorTween);
        }

        /// <summary>The nearest enabled Canvas on this object or its active parents.</summary>
        private Canvas FindCanvas()
        {
            foreach (Canvas c in GetComponentsInParent<Canvas>())
            {
                if (c.isActiveAndEnabled)
                    return c;
            }
            return null;
        }
    }
}
