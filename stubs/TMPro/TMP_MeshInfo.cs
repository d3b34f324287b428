// Stand-in for TextMeshPro's TMP_MeshInfo: the vertex colours of one material's text mesh.
using UnityEngine;

namespace TMPro
{
    public struct TMP_MeshInfo
    {
        public Color32[] colors32;
    }
}
