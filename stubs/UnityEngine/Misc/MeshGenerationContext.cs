// Stand-in for UnityEngine.UIElements.MeshGenerationContext: the type only (src passes it through to editor drawing it does not define).
namespace UnityEngine.UIElements
{
    public class MeshGenerationContext
    {
    }
}
