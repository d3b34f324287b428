// Stand-in for Spine's Attachment (spine-csharp): the base of what a skin puts in a slot.
namespace Spine
{
    public abstract class Attachment
    {
    }
}
