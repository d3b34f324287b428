// Stand-in for Spine's Slot (spine-csharp): the bone it sits on and the attachment it shows.
namespace Spine
{
    public class Slot
    {
        internal readonly SlotData data;
        internal readonly Bone bone;
        internal Attachment attachment;

        internal Slot(SlotData data, Bone bone)
        {
            this.data = data;
            this.bone = bone;
        }

        public Bone Bone => bone;

        /// <summary>Shows the setup attachment, looked up in the skeleton's skin, then its data's default skin.</summary>
        internal void SetToSetupPose()
        {
            attachment = data.attachmentName == null ? null : bone.skeleton.GetAttachment(data.index, data.attachmentName);
        }
    }
}
