using System;
using System.Collections.Generic;
using Spine.Unity;

namespace ObvoLin.Lipsync
{
    /// <summary>
    /// One mouth set of a rig: the Spine animation that shows each lip shape.
    /// </summary>
    [Serializable]
    public class LipsyncCollection
    {
        [Serializable]
        public class MouthAnimationDef
        {
            public LipsyncLookupTable.Lips Lip;
            [SpineAnimation]
            public string AnimationName = "";
            public bool Loop;

            /// <summary>
            /// Null until the collection is initialized, or when the rig has no such animation.
            /// </summary>
            public Spine.Animation Animation { get; private set; }

            public void Init(Spine.SkeletonData d)
            {
                Animation = d.FindAnimation(AnimationName);
            }
        }

        [MouthDefinition]
        public int Mouth;
        public List<MouthAnimationDef> Lips = new List<MouthAnimationDef>();

        public void Initialize(Spine.SkeletonData d)
        {
            for (int i = 0; i < Lips.Count; i++)
            {
                Lips[i].Init(d);
            }
        }

        /// <summary>
        /// The first definition for the lip shape; false when the set has none.
        /// </summary>
        public bool TryGetLip(byte lip, out MouthAnimationDef def)
        {
            def = Lips.Find(item => (byte)item.Lip == lip);
            return def != null;
        }
    }
}
