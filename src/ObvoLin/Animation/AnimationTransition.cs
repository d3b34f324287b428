/*
 * Describes one directed edge of the animation state graph: the target node, its priority, a
 * condition tree with a check mode, and the animation, audio, blend timings and duration that play
 * while moving. canEnter evaluates the conditions against the target id. GetTransitionData packs
 * the settings into a fresh TransitionData tagged with the source node. The tree reference is not
 * serialized; Validate restores it, and GetTarget needs it.
 */
using UnityEngine;
using System;
using ObvoLin.DialogSystem;

namespace ObvoLin.Animation
{
    [Serializable]
    public class AnimationTransition
    {
        public int NodeID = -1;
        public uint Priority = 10;
        [SerializeField] private ConditionTree _conditions = new ConditionTree();
        private AnimationTree _tree = null;
        /// <summary>
        /// Unique within the owning state's Transitions; AnimationState.AddTransition assigns the
        /// lowest free value.
        /// </summary>
        public int TransitionID = 0;
        [SerializeField, TreeAnimationProperty("", dataField = "_tree")] private int _animation = -1; //-1 -> empty animation
        /// <summary>
        /// Becomes TransitionBlend in TransitionData, while _toMixDuration becomes Blend; both
        /// default to -1.
        /// </summary>
        [SerializeField] private float _mixDuration = -1f;
        [SerializeField] private float _toMixDuration = -1f;
        [SerializeField, TreeAudioProperty("")] private int _audio = -1; //-1 -> none
        [SerializeField] private float _duration = 0f; //when does transition end?
        [SerializeField] private ConditionCheckType _conditionCheckType;
        [SerializeField, Tooltip("Prevents dip towards setup pose during blend")] private bool _holdPrevious = false;
        public ConditionTree Conditions => _conditions;  
        public AnimationTransition(int transitionID, int targetId, AnimationTree nodeOwner)
        {
            NodeID = targetId;
            TransitionID = transitionID;
            _tree = nodeOwner;
        }

        public ConditionCheckType conditionCheckType { get { return _conditionCheckType; } }
        public int animation { get { return _animation; } }
        public float mixDuration { get { return _mixDuration; } }
        public float toMixDuration { get { return _toMixDuration; } }
        public bool holdPrevious { get { return _holdPrevious; } }
        public int audio { get { return _audio; } }
        public float duration { get { return _duration; } }
        public enum ConditionCheckType
        {
            Never = 0,
            Always = 1,
            OnFinished = 2 //check all conditions when current node finished
        }

        /// <summary>
        /// Checks if this node can transition to target node.
        /// </summary>
        public bool canEnter()
        {
            // The condition tree receives the target node id, not the source.
            return _conditions.Evaluate(NodeID);
        }

        public AnimationState GetTarget()
        {
            return _tree.GetState(NodeID);
        }

        public void Validate(AnimationTree owner)
        {
            if (_tree != owner)
            {
                _tree = owner;
            }

            // The conditions are validated with a null argument, not with the owner.
            if (_conditions != null)
                _conditions.Validate(null);
        }

        /// <summary>
        /// Builds a new object on each call, so a caller can change fields such as CurrentDuration
        /// without touching other results.
        /// </summary>
        public TransitionData GetTransitionData(int fromNode)
        {
            return new TransitionData()
            {
                Animation = _animation,
                TransitionBlend = _mixDuration,
                Blend = _toMixDuration,
                Audio = _audio,
                FromState = fromNode,
                ToState = NodeID,
                Duration = duration,
                HoldPrevious = holdPrevious
            };
        }

        /// <summary>
        /// Copies the timing, animation, audio and check settings but gives this transition a new
        /// ConditionTree rather than the source's conditions. NodeID, TransitionID and Priority
        /// stay unchanged.
        /// </summary>
        public void CopyValues(AnimationTransition copyFrom)
        {
            _animation = copyFrom.animation;
            _audio = copyFrom.audio;
            _conditionCheckType = copyFrom.conditionCheckType;
            _conditions = new ConditionTree();
            _duration = copyFrom.duration;
            _mixDuration = copyFrom.mixDuration;
            _toMixDuration = copyFrom.toMixDuration;
            _holdPrevious = copyFrom.holdPrevious;
        }
    }

    public class TransitionData
    {
        public int FromState;
        public int ToState;
        public int Animation;
        public float TransitionBlend; //how long the transition is playing
        public float Blend; //how much time it takes for the animation to blend to next state
        public int Audio;
        public bool HoldPrevious;
        public float Duration = 0f;
        /// <summary>
        /// Neither class here sets this value, so it starts at 0.
        /// </summary>
        public float CurrentDuration = 0f;
    }
}
