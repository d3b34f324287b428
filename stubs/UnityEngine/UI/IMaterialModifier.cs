// Stand-in for Unity UI's IMaterialModifier: a component that replaces the material a Graphic renders with.
namespace UnityEngine.UI
{
    public interface IMaterialModifier
    {
        Material GetModifiedMaterial(Material baseMaterial);
    }
}
