// Stand-in for Spine-Unity's ISkeletonAnimation and UpdateBonesDelegate: the component passed to the bone update callbacks.
namespace Spine.Unity
{
    public delegate void UpdateBonesDelegate(ISkeletonAnimation animated);

    public interface ISkeletonAnimation
    {
    }
}
