// Stand-in for Unity UI's MaskableGraphic: the base of graphics that masks can clip (no masks exist here, so it adds nothing).
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
    }
}
