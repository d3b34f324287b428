// Stand-in for Spine's BoneData (spine-csharp): a bone's name, parent and setup pose.
namespace Spine
{
    internal class BoneData
    {
        internal readonly int index;
        internal readonly string name;
        internal readonly BoneData parent;
        internal readonly float x, y;
        internal readonly float scaleX = 1, scaleY = 1;

        internal BoneData(int index, string name, BoneData parent, float x, float y)
        {
            this.index = index;
            this.name = name;
            this.parent = parent;
            this.x = x;
            this.y = y;
        }
    }
}
