// Stand-in for UnityEngine.Rendering.SortingGroup: the sorting layer name and order kept as set.
namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }
}
