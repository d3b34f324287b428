using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

namespace ObvoLin.Lipsync
{
    /// <summary>
    /// The face of one rig: the mouth animations of each mouth set, the animation of each mood
    /// with its blink, the pupil slots and look-at constraints, and the editor preview setup.
    /// Initialize finds the animations in the skeleton data and must run before the lookups.
    /// </summary>
    [CreateAssetMenu(menuName = "ObvoLin/Lipsync/LipsyncTarget")]
    public class LipsyncTarget : ScriptableObject
    {
        [Serializable]
        public class ExpressionDefinition
        {
            [MoodDefinition]
            public int Mood;
            [SpineAnimation(dataField = "_skeletonData")]
            public string AnimationName = "";
            [SpineAnimation(dataField = "_skeletonData")]
            public string BlinkName = "";
            public bool CanBlink = true;

            public Spine.Animation animation { get; private set; }
            public Spine.Animation blink { get; private set; }

            public void Init(Spine.SkeletonData d)
            {
                animation = d.FindAnimation(AnimationName);
                blink = d.FindAnimation(BlinkName);
            }
        }

        /// <summary>
        /// A look-at rig for one eye: the transform constraint that moves the pupil, and the slot
        /// holding the eye-centre point attachment of the same name.
        /// </summary>
        [Serializable]
        public class PupilController
        {
            public string Controller;
            public string EyeCenter;
        }

        [SerializeField]
        private SkeletonDataAsset _skeletonData;

        [SerializeField]
        private List<LipsyncCollection> _mouths = new List<LipsyncCollection>();

        [SerializeField]
        private List<ExpressionDefinition> _expressions = new List<ExpressionDefinition>();

        [SerializeField]
        [MoodDefinition]
        private int _defaultExpression;
        [SerializeField]
        private float _defaultExpressionMix;

        /// <summary>
        /// Slots whose bones are scaled as pupils.
        /// </summary>
        public string[] Pupils = new string[0];
        public PupilController[] PupilControllers = new PupilController[0];

        /// <summary>
        /// Pupil scale at pupil size 0 and at pupil size 1.
        /// </summary>
        [SerializeField]
        private float _minPupilScale = 0.5f;
        [SerializeField]
        private float _maxPupilScale = 1.5f;

        /// <summary>
        /// How far, in skeleton units, a look moves the pupil target from the eye centre.
        /// </summary>
        public float EyeCenterMultiplier = 1f;
        /// <summary>
        /// Weight of the depth towards the viewer in a world look direction.
        /// </summary>
        public float LookZMultiplier = 1f;

        [SerializeField]
        private LipsyncActorData _previewActorData;
        [SpineSkin(dataField: "_skeletonData")]
        public string[] PreviewSkins = new string[0];

        public int defaultExpression => _defaultExpression;
        public float defaultExpressionMix => _defaultExpressionMix;
        public bool hasPupils => Pupils.Length > 0;
        public LipsyncActorData previewActorData => _previewActorData;

        public void Initialize()
        {
            Spine.SkeletonData d = _skeletonData.GetSkeletonData(true);
            for (int i = 0; i < _mouths.Count; i++)
            {
                _mouths[i].Initialize(d);
            }
            for (int i = 0; i < _expressions.Count; i++)
            {
                _expressions[i].Init(d);
            }
        }

        /// <summary>
        /// The animation for the lip shape in the given mouth set; false when the set or the
        /// shape is missing.
        /// </summary>
        public bool TryGetLip(byte lip, int lipSet, out LipsyncCollection.MouthAnimationDef def)
        {
            LipsyncCollection set = _mouths.Find(item => item.Mouth == lipSet);
            if (set == null)
            {
                def = null;
                return false;
            }
            return set.TryGetLip(lip, out def);
        }

        public bool TryGetExpression(int mood, out ExpressionDefinition def)
        {
            def = GetExpression(mood);
            return def != null;
        }

        /// <summary>
        /// Null when the rig has no expression for the mood.
        /// </summary>
        public ExpressionDefinition GetExpression(int mood)
        {
            return _expressions.Find(item => item.Mood == mood);
        }

        /// <summary>
        /// The bone scale for a pupil size from 0 to 1.
        /// </summary>
        public float GetPupilSize(float size)
        {
            return Mathf.Lerp(_minPupilScale, _maxPupilScale, size);
        }
    }
}
