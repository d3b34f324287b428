// Stand-in for TextMeshPro's TMP_FontAsset: a font asset with its default material.
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
        public Material material;
    }
}
