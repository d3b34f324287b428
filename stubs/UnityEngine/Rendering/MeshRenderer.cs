// Stand-in for UnityEngine.MeshRenderer: a renderer for a mesh (all state is Renderer's).
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
