// Stand-in for Spine's SlotData (spine-csharp): a slot's name, bone and setup attachment name.
namespace Spine
{
    internal class SlotData
    {
        internal readonly int index;
        internal readonly string name;
        internal readonly BoneData boneData;
        internal readonly string attachmentName;

        internal SlotData(int index, string name, BoneData boneData, string attachmentName)
        {
            this.index = index;
            this.name = name;
            this.boneData = boneData;
            this.attachmentName = attachmentName;
        }
    }
}
