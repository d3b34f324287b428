// Stand-in for TextMeshPro's TMP_Text (with TextMeshProUGUI's layout element): a UI text whose sizes, overflow and character data come from its text by a monospace rule.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Text is measured with a plain monospace rule instead of font glyphs: rich text tags (<c>&lt;...&gt;</c>)
    /// are stripped, every remaining character (spaces and line feeds too) counts, each advances
    /// fontSize * 0.5, and each line is fontSize high. Lines break at line feeds and wrap at the rect's width
    /// (at the last space, or inside a word longer than the line); spaces may hang past the edge.
    /// <list type="bullet">
    /// <item>preferredWidth: the longest line without wrapping (trailing spaces left out) * fontSize * 0.5.</item>
    /// <item>preferredHeight and renderedHeight: the wrapped line count * fontSize.</item>
    /// <item>Overflow: the lines whose bottom falls below the rect's height; firstOverflowCharacterIndex is
    /// the first character of the first such line.</item>
    /// <item>textInfo: one quad (four vertices) per character in one mesh, coloured with the text colour. As in
    /// TMP, its arrays grow (to a power of two) and never shrink, so entries past characterCount keep old data.</item>
    /// </list>
    /// The mesh is generated when the graphic rebuilds (once a frame after a change), by ForceMeshUpdate, or
    /// when the text's results are read after a change; OnPreRenderText is raised after each generation.
    /// The font size is the serialized <c>m_fontSize</c> (TMP's default 36).
    /// </summary>
    public class TMP_Text : MaskableGraphic, ILayoutElement
    {
        private static readonly Regex s_tags = new Regex("<[^<>]*>");

        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected Material m_sharedMaterial;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected int m_maxVisibleCharacters = 99999;

        [NonSerialized] private readonly TMP_TextInfo m_textInfo = new TMP_TextInfo();
        [NonSerialized] private bool m_generated;
        [NonSerialized] private string m_generatedText;
        [NonSerialized] private Vector2 m_generatedSize;
        [NonSerialized] private float m_generatedFontSize;
        [NonSerialized] private Color m_generatedColor;
        [NonSerialized] private bool m_isTextOverflowing;
        [NonSerialized] private int m_firstOverflowCharacterIndex = -1;
        [NonSerialized] private float m_renderedHeight;

        public event Action<TMP_TextInfo> OnPreRenderText;

        public string text
        {
            get { return m_text; }
            set
            {
                if (m_text == value)
                    return;
                m_text = value;
                TextChanged();
            }
        }

        public void SetText(StringBuilder sourceText)
        {
            m_text = sourceText.ToString();
            TextChanged();
        }

        /// <summary>
        /// Setting a font also switches to its material (the old material belongs to another atlas).
        /// </summary>
        public TMP_FontAsset font
        {
            get { return m_fontAsset; }
            set
            {
                if (m_fontAsset == value)
                    return;
                m_fontAsset = value;
                if (value != null)
                    m_sharedMaterial = value.material;
                TextChanged();
                SetMaterialDirty();
            }
        }

        public Material fontSharedMaterial
        {
            get { return m_sharedMaterial; }
            set
            {
                if (m_sharedMaterial == value)
                    return;
                m_sharedMaterial = value;
                SetMaterialDirty();
            }
        }

        public int maxVisibleCharacters
        {
            get { return m_maxVisibleCharacters; }
            set
            {
                if (m_maxVisibleCharacters == value)
                    return;
                m_maxVisibleCharacters = value;
                SetVerticesDirty();
            }
        }

        public float preferredWidth
        {
            get
            {
                string[] lines = Parsed().Split('\n');
                int longest = 0;
                for (int i = 0; i < lines.Length; i++)
                    longest = Math.Max(longest, lines[i].TrimEnd().Length);
                return longest * CharacterAdvance();
            }
        }

        public float preferredHeight
        {
            get { return LineCount(Parsed(), rectTransform.rect.width) * m_fontSize; }
        }

        public float renderedHeight
        {
            get
            {
                EnsureGenerated();
                return m_renderedHeight;
            }
        }

        public bool isTextOverflowing
        {
            get
            {
                EnsureGenerated();
                return m_isTextOverflowing;
            }
        }

        public int firstOverflowCharacterIndex
        {
            get
            {
                EnsureGenerated();
                return m_firstOverflowCharacterIndex;
            }
        }

        public TMP_TextInfo textInfo
        {
            get
            {
                EnsureGenerated();
                return m_textInfo;
            }
        }

        /// <summary>
        /// Generates the text now; an inactive text is skipped unless ignoreActiveState.
        /// </summary>
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            if (!ignoreActiveState && !IsActive())
                return;
            GenerateTextMesh();
        }

        public float minWidth => 0f;
        public float flexibleWidth => -1f;
        public float minHeight => 0f;
        public float flexibleHeight => -1f;
        public int layoutPriority => 0;

        public void CalculateLayoutInputHorizontal()
        {
        }

        public void CalculateLayoutInputVertical()
        {
        }

        protected override void UpdateGeometry()
        {
            GenerateTextMesh();
        }

        private void TextChanged()
        {
            m_generated = false;
            SetVerticesDirty();
            SetLayoutDirty();
        }

        private string Parsed()
        {
            return s_tags.Replace(m_text ?? string.Empty, string.Empty);
        }

        private float CharacterAdvance()
        {
            return m_fontSize * 0.5f;
        }

        /// <summary>
        /// Regenerates when the text, rect size, font size or colour changed since the last generation.
        /// </summary>
        private void EnsureGenerated()
        {
            if (m_generated && m_generatedText == m_text && m_generatedSize == rectTransform.rect.size
                && m_generatedFontSize == m_fontSize && m_generatedColor == color)
                return;
            GenerateTextMesh();
        }

        private void GenerateTextMesh()
        {
            m_generated = true;
            m_generatedText = m_text;
            Rect rect = rectTransform.rect;
            m_generatedSize = rect.size;
            m_generatedFontSize = m_fontSize;
            m_generatedColor = color;

            string parsed = Parsed();
            List<int> lineStarts = WrapLines(parsed, rect.width);
            int lineCount = parsed.Length == 0 ? 0 : lineStarts.Count;
            m_renderedHeight = lineCount * m_fontSize;
            int fittingLines = m_fontSize > 0f ? (int)Math.Floor((rect.height + 0.001f) / m_fontSize) : lineCount;
            m_isTextOverflowing = lineCount > fittingLines;
            m_firstOverflowCharacterIndex = m_isTextOverflowing ? lineStarts[Math.Max(fittingLines, 0)] : -1;

            int count = parsed.Length;
            Color32 vertexColor = color;
            m_textInfo.characterCount = count;
            if (m_textInfo.characterInfo.Length < count)
                m_textInfo.characterInfo = new TMP_CharacterInfo[Mathf.NextPowerOfTwo(count)];
            int vertexCapacity = m_textInfo.characterInfo.Length * 4;
            if (m_textInfo.meshInfo.Length == 0)
                m_textInfo.meshInfo = new TMP_MeshInfo[1];
            if (m_textInfo.meshInfo[0].colors32 == null || m_textInfo.meshInfo[0].colors32.Length < vertexCapacity)
                m_textInfo.meshInfo[0].colors32 = new Color32[vertexCapacity];
            Color32[] colors = m_textInfo.meshInfo[0].colors32;
            for (int i = 0; i < count; i++)
            {
                m_textInfo.characterInfo[i].materialReferenceIndex = 0;
                m_textInfo.characterInfo[i].vertexIndex = i * 4;
                m_textInfo.characterInfo[i].style = FontStyles.Normal;
                for (int v = 0; v < 4; v++)
                    colors[i * 4 + v] = vertexColor;
            }

            if (OnPreRenderText != null)
                OnPreRenderText(m_textInfo);
        }

        private int LineCount(string parsed, float width)
        {
            return parsed.Length == 0 ? 0 : WrapLines(parsed, width).Count;
        }

        /// <summary>
        /// The index of each line's first character: a line feed ends a line; a character that would pass the
        /// width moves the line's last word (from after its last space) to a new line, or only itself when
        /// the line has no space.
        /// </summary>
        private List<int> WrapLines(string parsed, float width)
        {
            List<int> starts = new List<int>();
            starts.Add(0);
            float advance = CharacterAdvance();
            int maxColumns = advance > 0f ? Math.Max(1, (int)Math.Floor((width + 0.001f) / advance)) : int.MaxValue;
            int lineStart = 0;
            int lastSpace = -1;
            int columns = 0;
            for (int i = 0; i < parsed.Length; i++)
            {
                char c = parsed[i];
                if (c == '\n')
                {
                    lineStart = i + 1;
                    starts.Add(lineStart);
                    lastSpace = -1;
                    columns = 0;
                    continue;
                }
                if (char.IsWhiteSpace(c))
                {
                    lastSpace = i;
                    columns++;
                    continue;
                }
                if (columns + 1 > maxColumns && columns > 0)
                {
                    lineStart = lastSpace >= lineStart ? lastSpace + 1 : i;
                    starts.Add(lineStart);
                    columns = i - lineStart;
                    lastSpace = -1;
                }
                columns++;
            }
            return starts;
        }
    }
}
