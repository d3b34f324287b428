// Stand-in for TextMeshPro's TMP_TextInfo: the characters and meshes of the last generated text.
namespace TMPro
{
    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[8];
        public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[0];
    }
}
