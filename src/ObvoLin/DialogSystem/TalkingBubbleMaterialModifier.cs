/*
 * Gives a UI Image its own material copy that carries a size value and two colors. The setters
 * store the values and mark the image's material dirty; the UI then calls GetModifiedMaterial,
 * which writes them into the copy. While the component is enabled, Update marks the material dirty
 * every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ObvoLin.DialogSystem
{
    public class TalkingBubbleMaterialModifier : MonoBehaviour, IMaterialModifier
    {
        [SerializeField] private Image m_img = null;
        private Color _compColor = Color.white;
        private Color _incompColor = Color.white;
        private float _containerSize;
        private Material _material;
        private int _sizeID, _comID, _incompID;

        public Image image { get { return m_img; }}

        private void Awake()
        {
            // Starts disabled, so per-frame dirtying runs only after SetAlwaysDirty(true).
            SetAlwaysDirty(false);
        }
        public void SetAlwaysDirty(bool v) { enabled = v; }
        private void Update()
        {

            m_img.SetMaterialDirty();
        }

        private void Reset()
        {
            m_img = GetComponent<Image>();
        }

        public void SetSizeAmount(float c)
        {
            _containerSize = c;
            OnFillAmountChanged();
        }
        public void SetColors(Color comp, Color incomp)
        {
            _compColor = comp;
            _incompColor = incomp;
            OnFillAmountChanged();
        }

        public void OnFillAmountChanged()
        {
            m_img.SetMaterialDirty();
        }
        
        public Material GetModifiedMaterial(Material baseMaterial)
        {
            // The copy is made once, from the first base material passed in; later base materials
            // are not copied again, and only the three properties are refreshed.
            if(_material == null)
            {
                _material = new Material(baseMaterial);

                _sizeID = Shader.PropertyToID("_Size");
                _comID = Shader.PropertyToID("_ComprehensionColor");
                _incompID = Shader.PropertyToID("_IncomprehensionColor");
            }
            _material.SetFloat(_sizeID, _containerSize);
            _material.SetColor(_comID, _compColor);
            _material.SetColor(_incompID, _incompColor);
            return _material;
        }
    }
}
