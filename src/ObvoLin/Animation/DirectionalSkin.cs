/*
 * ScriptableObjects that turn Spine skin names into Skin objects from a SkeletonDataAsset.
 * DirectionalSkin looks up a left and a right skin in Init and returns one by facing direction.
 * MixMatchSkin looks up four lists of skins instead. On each GetSkin call it builds a new combined
 * skin from a random pick out of each list and ignores the direction. Init must run before
 * GetSkin.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

namespace ObvoLin.Animation
{
    [CreateAssetMenu(menuName = "ObvoLin/Animation/DirectionalSkin")]
    public class DirectionalSkin : ScriptableObject
    {
        public SkeletonDataAsset Data;

        [SerializeField, SpineSkin(dataField: nameof(Data))]
        private string _left;

        [SerializeField, SpineSkin(dataField: nameof(Data))]
        private string _right;

        public Skin left { get; private set; } = null;

        public Skin right { get; private set; } = null;

        public bool isValid { get; protected set; } = false;

        public virtual void Init()
        {
            SkeletonData d = Data.GetSkeletonData(true);
            left = ConfigureSkin(_left, d);
            right = ConfigureSkin(_right, d);
            // Valid only when both names were found, since FindSkin returns null for a missing
            // name.
            isValid = (left != null && right != null);
        }

        private Skin ConfigureSkin(string skinName, SkeletonData d)
        {
            return d.FindSkin(skinName);
        }

        public virtual Skin GetSkin(FacingDirection d)
        {
            switch (d)
            {
                case FacingDirection.Right: return right;
                case FacingDirection.Left: return left;
                // Any direction other than Left, including an undefined value, falls back to the
                // right skin.
                default: return right;
            }
        }
    }

    [CreateAssetMenuAttribute(menuName = "ObvoLin/Animation/MixMatch Skin")]
    public class MixMatchSkin : DirectionalSkin
    {

        [System.Serializable]
        public class SkinConfig
        {
            [SpineSkin(dataField: nameof(Data))]
            public string SkinName;
            public Skin Skin;
        }
        public SkinConfig[] _Base;
        public SkinConfig[] _Body;
        public SkinConfig[] _Bag;
        public SkinConfig[] _Hat;

        public override void Init()
        {
            SkeletonData d = Data.GetSkeletonData(true);
            // Set to true whatever the lookups return, unlike the base class, which checks its two
            // skins.
            isValid = true;

            Configure(ref _Base, d);
            Configure(ref _Body, d);
            Configure(ref _Bag, d);
            Configure(ref _Hat, d);
        }

        private void Configure(ref SkinConfig[] s, SkeletonData d)
        {
            for (int i = 0; i < s.Length; i++)
            {
                s[i].Skin = ConfigureSkin(s[i].SkinName, d);
            }
        }

        private Skin GetSkin(ref MixMatchSkin.SkinConfig[] s)
        {
            // With int bounds, Random.Range leaves out the upper limit, so the index runs from 0
            // to Length - 1. An empty array gives index 0 and throws.
            return s[UnityEngine.Random.Range(0, s.Length)].Skin;
        }

        private Skin ConfigureSkin(string skinName, SkeletonData d)
        {
            return d.FindSkin(skinName);
        }

        public override Skin GetSkin(FacingDirection d)
        {
            // A new Skin is made on every call, so two calls can return different combinations;
            // the direction argument plays no part.
            Skin s = new Skin("mixmatch");
            s.AddSkin(GetSkin(ref _Base));
            s.AddSkin(GetSkin(ref _Body));
            s.AddSkin(GetSkin(ref _Bag));
            s.AddSkin(GetSkin(ref _Hat));
            return s;
        }
    }
}
