// Stand-in for TextMeshPro's TMP_CharacterInfo: where a character's quad sits in the text mesh, and its style.
namespace TMPro
{
    public struct TMP_CharacterInfo
    {
        public int materialReferenceIndex;
        public int vertexIndex;
        public FontStyles style;
    }
}
