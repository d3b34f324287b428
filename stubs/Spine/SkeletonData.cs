// Stand-in for Spine's SkeletonData (spine-csharp): bones, slots, skins, transform constraints and animations, built in code.
using System;
using System.Collections.Generic;

namespace Spine
{
    /// <summary>
    /// There is no skeleton file loader: the host or a test builds the data with the stand-in's own
    /// builder methods (AddBone, AddSlot, AddSkin, AddTransformConstraint, AddAnimation) and hands
    /// it to a <see cref="Spine.Unity.SkeletonDataAsset"/> with
    /// <see cref="Spine.Unity.SkeletonDataAsset.CreateRuntimeInstance"/>. Bones are added parent
    /// first; a skin named "default" becomes <see cref="DefaultSkin"/>.
    /// </summary>
    public class SkeletonData
    {
        internal readonly List<BoneData> bones = new List<BoneData>();
        internal readonly List<SlotData> slots = new List<SlotData>();
        internal readonly List<TransformConstraintData> transformConstraints = new List<TransformConstraintData>();
        private readonly List<Skin> skins = new List<Skin>();
        private readonly List<Animation> animations = new List<Animation>();
        private Skin defaultSkin;

        public Skin DefaultSkin => defaultSkin;

        /// <summary>Builder: a bone at (x, y) in its parent's space; parentName null makes a root bone.</summary>
        public void AddBone(string name, string parentName, float x, float y)
        {
            BoneData parent = parentName == null ? null : FindBoneOrThrow(parentName);
            bones.Add(new BoneData(bones.Count, name, parent, x, y));
        }

        /// <summary>Builder: a slot on a bone, showing attachmentName (may be null) in the setup pose. Returns the slot index that <see cref="Skin.SetAttachment"/> takes.</summary>
        public int AddSlot(string name, string boneName, string attachmentName)
        {
            var slot = new SlotData(slots.Count, name, FindBoneOrThrow(boneName), attachmentName);
            slots.Add(slot);
            return slot.index;
        }

        /// <summary>Builder: a new empty skin; fill it with <see cref="Skin.SetAttachment"/>.</summary>
        public Skin AddSkin(string name)
        {
            var skin = new Skin(name);
            skins.Add(skin);
            if (name == "default")
                defaultSkin = skin;
            return skin;
        }

        /// <summary>Builder: a constraint that moves the named bones toward the target bone's world position by the translate mix (0 to 1).</summary>
        public void AddTransformConstraint(string name, string targetBoneName, float mix, params string[] boneNames)
        {
            var constraint = new TransformConstraintData(name, FindBoneOrThrow(targetBoneName), mix, mix);
            foreach (string boneName in boneNames)
                constraint.bones.Add(FindBoneOrThrow(boneName));
            transformConstraints.Add(constraint);
        }

        /// <summary>Builder: an animation with a duration in seconds.</summary>
        public Animation AddAnimation(string name, float duration)
        {
            var animation = new Animation(name, duration);
            animations.Add(animation);
            return animation;
        }

        /// <returns>May be null.</returns>
        public Skin FindSkin(string skinName)
        {
            if (skinName == null) throw new ArgumentNullException("skinName", "skinName cannot be null.");
            foreach (Skin skin in skins)
                if (skin.name == skinName) return skin;
            return null;
        }

        /// <returns>May be null.</returns>
        public Animation FindAnimation(string animationName)
        {
            if (animationName == null) throw new ArgumentNullException("animationName", "animationName cannot be null.");
            foreach (Animation animation in animations)
                if (animation.name == animationName) return animation;
            return null;
        }

        internal SlotData FindSlot(string slotName)
        {
            if (slotName == null) throw new ArgumentNullException("slotName", "slotName cannot be null.");
            foreach (SlotData slot in slots)
                if (slot.name == slotName) return slot;
            return null;
        }

        private BoneData FindBoneOrThrow(string boneName)
        {
            foreach (BoneData bone in bones)
                if (bone.name == boneName) return bone;
            throw new ArgumentException("Bone not found: " + boneName, "boneName");
        }
    }
}
