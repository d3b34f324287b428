// Stand-in for Spine's Skeleton (spine-csharp): bones, slots and transform constraints of one instance, its skin and X scale.
using System;
using System.Collections.Generic;

namespace Spine
{
    /// <summary>
    /// Built from <see cref="SkeletonData"/> by <see cref="Spine.Unity.SkeletonRenderer.Initialize"/>.
    /// The world transform is recomputed by the SkeletonAnimation on each update.
    /// </summary>
    public class Skeleton
    {
        internal readonly SkeletonData data;
        internal readonly List<Bone> bones = new List<Bone>();
        internal readonly List<Slot> slots = new List<Slot>();
        internal readonly List<TransformConstraint> transformConstraints = new List<TransformConstraint>();
        internal Skin skin;

        internal Skeleton(SkeletonData data)
        {
            this.data = data;
            ScaleX = 1;
            foreach (BoneData boneData in data.bones)
                bones.Add(new Bone(boneData, this, boneData.parent == null ? null : bones[boneData.parent.index]));
            foreach (SlotData slotData in data.slots)
            {
                var slot = new Slot(slotData, bones[slotData.boneData.index]);
                slots.Add(slot);
                slot.SetToSetupPose();
            }
            foreach (TransformConstraintData constraintData in data.transformConstraints)
                transformConstraints.Add(new TransformConstraint(constraintData, this));
        }

        public SkeletonData Data => data;

        /// <summary>-1 mirrors the skeleton horizontally.</summary>
        public float ScaleX { get; set; }

        /// <summary>
        /// With no skin set before, each slot shows the new skin's attachment for its setup name;
        /// otherwise only slots showing an attachment of the old skin switch to the new skin's
        /// attachment of the same name. Null removes the skin.
        /// </summary>
        public void SetSkin(Skin newSkin)
        {
            if (newSkin == skin) return;
            if (newSkin != null)
            {
                if (skin != null)
                    newSkin.AttachAll(this, skin);
                else
                {
                    foreach (Slot slot in slots)
                    {
                        string name = slot.data.attachmentName;
                        if (name != null)
                        {
                            Attachment attachment = newSkin.GetAttachment(slot.data.index, name);
                            if (attachment != null) slot.attachment = attachment;
                        }
                    }
                }
            }
            skin = newSkin;
        }

        public void SetToSetupPose()
        {
            foreach (Bone bone in bones)
                bone.SetToSetupPose();
            foreach (TransformConstraint constraint in transformConstraints)
                constraint.SetToSetupPose();
            SetSlotsToSetupPose();
        }

        public void SetSlotsToSetupPose()
        {
            foreach (Slot slot in slots)
                slot.SetToSetupPose();
        }

        /// <returns>May be null.</returns>
        public Slot FindSlot(string slotName)
        {
            SlotData slotData = data.FindSlot(slotName);
            return slotData == null ? null : slots[slotData.index];
        }

        /// <returns>May be null.</returns>
        public TransformConstraint FindTransformConstraint(string constraintName)
        {
            if (constraintName == null) throw new ArgumentNullException("constraintName", "constraintName cannot be null.");
            foreach (TransformConstraint constraint in transformConstraints)
                if (constraint.data.name == constraintName) return constraint;
            return null;
        }

        /// <summary>Looks in the current skin, then the data's default skin. Throws when the slot does not exist.</summary>
        /// <returns>May be null.</returns>
        public Attachment GetAttachment(string slotName, string attachmentName)
        {
            SlotData slot = data.FindSlot(slotName);
            if (slot == null) throw new ArgumentException("Slot not found: " + slotName, "slotName");
            return GetAttachment(slot.index, attachmentName);
        }

        internal Attachment GetAttachment(int slotIndex, string attachmentName)
        {
            if (attachmentName == null) throw new ArgumentNullException("attachmentName", "attachmentName cannot be null.");
            if (skin != null)
            {
                Attachment attachment = skin.GetAttachment(slotIndex, attachmentName);
                if (attachment != null) return attachment;
            }
            if (data.DefaultSkin != null) return data.DefaultSkin.GetAttachment(slotIndex, attachmentName);
            return null;
        }

        /// <summary>
        /// Places every bone (parent first), then each transform constraint moves its bones toward
        /// its target and places their descendants again from the moved bones.
        /// </summary>
        internal void UpdateWorldTransform()
        {
            foreach (Bone bone in bones)
                bone.UpdateWorldTransform();
            foreach (TransformConstraint constraint in transformConstraints)
            {
                foreach (Bone constrained in constraint.bones)
                {
                    constraint.Apply(constrained);
                    foreach (Bone bone in bones)
                    {
                        if (bone.IsDescendantOf(constrained))
                            bone.UpdateWorldTransform();
                    }
                }
            }
        }
    }
}
