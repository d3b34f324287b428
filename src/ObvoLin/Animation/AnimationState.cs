/*
 * Represents one node of an animation state graph: the animation indices it can play, how one is
 * picked, what ends it, its audio, and its outgoing transitions, which are keyed by target node
 * id. At runtime EnterState resets the per-visit clock and fixes the duration. UpdateState then
 * advances that clock each tick and reports when the state is done, and GetAnimation or
 * GetLastAnimation chooses which animation index to play. Init must run before any RandomNoRepeat
 * draw, because only Init creates the shuffle bag. The owning tree reference is private and not
 * marked for Unity serialization, so Validate puts it back into this state, its self transition
 * and every outgoing transition.
 */
using Spine;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ObvoLin.Animation
{
    [Serializable]
    public class AnimationState
    {
        [SerializeField] private int _animationLayer = 0;
        public Vector2 CanvasPosition = Vector2.zero;
        private AnimationTree _tree = null;
        [NonSerialized] private float _currentLocalTime = 0f; //how long was the animation in this state played, resets when animation finishes and repeats
        /// <summary>
        /// Transition used when the target is this node itself. It starts with ids -1 and no tree,
        /// and gets its tree only through Validate.
        /// </summary>
        [SerializeField] private AnimationTransition _selfTransition = new AnimationTransition(-1, -1, null);
        /// <summary>
        /// Chooses what ends the state: a timed duration, a random duration between _duration and
        /// _maxDuration, or the animation itself when the state is bound.
        /// </summary>
        [SerializeField] private FinishType _finishType;
        /// <summary>
        /// Fixed duration, or the lower bound when the finish type is DurationRandom; _maxDuration
        /// is then the upper bound.
        /// </summary>
        [SerializeField] private float _duration;
        [SerializeField] private float _maxDuration;
        /// <summary>
        /// Duration actually used in the current visit, set by EnterState; until EnterState runs it
        /// stays 0, so the state reads as finished.
        /// </summary>
        [NonSerialized] private float _currentDuration = 0f;
        [SerializeField, Tooltip("Prevents dip towards setup pose during blend")] private bool _holdPrevious = false;
        public string Description;
        [SerializeField] private AnimationPlaybackStyle _playback = AnimationPlaybackStyle.Sequence;
        [SerializeField] private bool _transitionToSelf = false;
        /// <summary>
        /// Used as the Blend time when another state moves into this one with no transition defined
        /// for that pair.
        /// </summary>
        [SerializeField] private float _defaultMix = -1f;
        [SerializeField, TreeAnimationProperty("", dataField = "_tree")] private int[] _animations = new int[0]; //-1 means no animation
        [SerializeField] private bool _loop = false;
        [SerializeField] private bool _mixToEmpty = false;
        [SerializeField] private float _mixToEmptyDuration = 0.1f;
        [SerializeField, TreeAudioProperty("")] private int _audio = -1;
        [SerializeField, TreeAudioProperty("")] private int _audioLoop = -1;
        /// <summary>
        /// Created only by Init for RandomNoRepeat playback and stays null for the other styles.
        /// </summary>
        private ShuffleBag<int> _animationShuffle = null;
        [NonSerialized] private bool _markedFinished = false; //when the animation is evaluated to true it is marked finished
        /// <summary>
        /// Identifier of this node within the tree; transitions name their target by this value.
        /// </summary>
        public int NodeID = -1;
        public int animationLayer { get { return _animationLayer; } set { _animationLayer = value; } }
        public AnimationTransition selfTransition => _selfTransition;
        public AnimationTree tree => _tree;
        public float currentLocalTime => _currentLocalTime;
        public AnimationState(int id, Vector2 position, AnimationTree stateOwner, int layer)
        {
            NodeID = id;
            CanvasPosition = position;
            _tree = stateOwner;
            _animationLayer = layer;
        }

        public AnimationState GetState(int nodeID)
        {
            return _tree.GetState(nodeID);
        }

        /// <summary>
        /// Ratio of elapsed local time to the duration chosen for this visit, clamped to 0..1; for
        /// example 0.5s into a 2s visit gives 0.25. A zero or negative duration counts as complete
        /// and returns 1.
        /// </summary>
        public float GetProgressPercent()
        {
            if (_currentDuration > 0)
                return Mathf.Clamp01(_currentLocalTime / _currentDuration);
            else
                return 1f;
        }

        /// <summary>
        /// Call on every entry, before UpdateState. With DurationRandom the duration is drawn
        /// uniformly between _duration and _maxDuration; for example, 1 and 3 could give 2.4 for
        /// this visit.
        /// </summary>
        public void EnterState()
        {
            _currentLocalTime = 0f;
            if (_finishType == FinishType.DurationRandom)
            {
                _currentDuration = UnityEngine.Random.Range(_duration, _maxDuration);
            }
            else
                _currentDuration = _duration;

            _markedFinished = false;
        }

        public FinishType finishType { get { return _finishType; } }
        /// <summary>
        /// In play mode this returns the duration fixed by the last EnterState; in the editor it
        /// returns the configured base value.
        /// </summary>
        public float duration { get { return Application.isPlaying ? _currentDuration : _duration; } }
        public float initDuration { get { return _duration; } }
        public float maxDuration { get { return _maxDuration; } }
        public bool transitionToSelf { get { return _transitionToSelf; } }
        public float defaultMix { get { return _defaultMix; } }
        public bool holdPrevious { get { return _holdPrevious; } }
        public AnimationPlaybackStyle playback { get { return _playback; } }
        public int[] animations { get { return _animations; } }
        public bool loop { get { return _loop; } }
        public bool mixToEmpty { get { return _mixToEmpty; } }
        public float mixToEmptyDuration { get { return _mixToEmptyDuration; } }
        public int audio { get { return _audio; } }
        public int audioLoop { get { return _audioLoop; } }
        public bool markedFinished { get { return _markedFinished; } }
        public void MarkFinished()
        {
            _markedFinished = true;
        }

        /// <summary>
        /// Prepares the shuffle bag for non-repeating random playback.
        /// </summary>
        public void Init(AnimationTree t)
        {
            // Sequence and Random read _animations directly, so they need no setup here.
            if (_playback == AnimationPlaybackStyle.RandomNoRepeat)
            {
                _animationShuffle = new ShuffleBag<int>(_animations.Length);
                _animationShuffle.AutoFillBag(_animations);
            }
        }

        /// <summary>
        /// Sequence always returns the first entry. Random picks any index from 0 to Length-1,
        /// because the integer Range excludes its upper bound. RandomNoRepeat draws from the
        /// shuffle bag. The result can still be -1 when the chosen slot holds no animation.
        /// </summary>
        public int GetAnimation()
        {
            if (_animations.Length == 0) //no animations
                return -1;

            switch (_playback)
            {
                case AnimationPlaybackStyle.Sequence:
                    return _animations[0];

                case AnimationPlaybackStyle.Random:
                    return _animations[UnityEngine.Random.Range(0, _animations.Length)];

                case AnimationPlaybackStyle.RandomNoRepeat:
                    return _animationShuffle.Next();
            }

            return -1;
        }

        /// <summary>
        /// Same as GetAnimation except that Sequence returns the final entry. The random styles
        /// make a fresh draw, so the result can differ from what GetAnimation returned.
        /// </summary>
        public int GetLastAnimation()
        {
            if (_animations.Length == 0) //no animations
                return -1;

            switch (_playback)
            {
                case AnimationPlaybackStyle.Sequence:
                    return _animations[_animations.Length - 1];

                case AnimationPlaybackStyle.Random:
                    return _animations[UnityEngine.Random.Range(0, _animations.Length)];

                case AnimationPlaybackStyle.RandomNoRepeat:
                    return _animationShuffle.Next();
            }

            return -1;
        }

        /// <summary>
        /// Increments time for current animation, if animation is in bound then animation duration doesn't matter.
        /// </summary>
        /// <param name="d">Delta time that was passed</param>
        /// <param name="ad">Delta time that remained after update (for transition purposes)</param>
        /// <param name="bound">Is this animation in bound state playback(in bound all tracks are mixed as single track in animation)</param>
        public bool UpdateState(float d, out float ad, bool bound)
        {
            float previousTime = _currentLocalTime;

            // Clamping keeps local time from passing the visit's duration, so the overshoot can be
            // handed on as ad.
            _currentLocalTime = Mathf.Min(_currentLocalTime + d, _currentDuration);

            // Unused part of this tick; for example, local time 1.8, duration 2 and d 0.5 give a
            // new time of 2 and ad 0.3 for the following transition.
            ad = d - (_currentLocalTime - previousTime);

            // When the animation decides the finish and the state is bound, only MarkFinished ends
            // it, whatever the time says; otherwise elapsed time alone decides.
            if (_finishType == FinishType.Animation & bound)
            {
                return markedFinished;
            }
            else
                return _currentLocalTime >= _currentDuration;
        }

        /// <summary>
        /// Purely time based; it ignores the flag set by MarkFinished.
        /// </summary>
        public bool IsFinished()
        {
            return _currentLocalTime >= _currentDuration;
        }
        /// <summary>
        /// Returns transition info from this node to targetNode.
        /// </summary>
        public TransitionData GetTransitionData(AnimationState targetNode)
        {
            // Moving into itself works only when _transitionToSelf is set, and returns null
            // otherwise.
            if (targetNode.NodeID == NodeID)
            {
                return _transitionToSelf ? _selfTransition.GetTransitionData(NodeID) : null;
            }
            else
            {
                AnimationTransition t = GetTransitionByTarget(targetNode.NodeID);

                if (t != null)
                    return t.GetTransitionData(NodeID);
                else
                {
                    //transition is done to empty
                    return new TransitionData()
                    {
                        Animation = -1,
                        Blend = targetNode.defaultMix,
                        Audio = -1
                    };
                }
            }
        }

        /// <summary>
        /// Adds a transition to target node on this node.
        /// </summary>
        public void AddTransition(int nodeID)
        {
            // Skips self targets, which use _selfTransition, and keeps at most one transition per
            // target.
            if (nodeID == NodeID || HasTransition(nodeID))
                return;

            AnimationTransition t = new AnimationTransition(GetNextAvailableTransitionID(), nodeID, _tree);
            Transitions.Add(t);
        }

        private bool IsTransitionIDReserved(int id)
        {
            for (int i=0; i< Transitions.Count; i++)
            {
                if (Transitions[i].TransitionID == id)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the smallest non-negative id not yet used, filling gaps; for example, ids 0, 1
        /// and 3 give 2.
        /// </summary>
        public int GetNextAvailableTransitionID()
        {
            int ind = 0;
            while (IsTransitionIDReserved(ind))
            {
                ind++;
            }

            return ind;
        }

        /// <summary>
        /// Removes transition from node with nodeID.
        /// </summary>
        public void RemoveTransition(int nodeID)
        {
            // Removes only the first transition aimed at nodeID, and does nothing when there is
            // none.
            for (int i=0; i< Transitions.Count; i++)
            {
                if (Transitions[i].NodeID == nodeID)
                {
                    Transitions.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Returns true if there is a transition on this node to nodeId.
        /// </summary>
        public bool HasTransition(int nodeID)
        {
            for (int i=0; i< Transitions.Count; i++)
            {
                if (Transitions[i].NodeID == nodeID)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Outgoing transitions, each naming its target by NodeID and its own TransitionID.
        /// </summary>
        public List<AnimationTransition> Transitions = new List<AnimationTransition>();

        public void Validate(AnimationTree owner)
        {
            if (_tree != owner)
            {
                _tree = owner;
            }

            _selfTransition.Validate(owner);

            for (int i=0; i< Transitions.Count; i++)
            {
                Transitions[i].Validate(owner);
            }
        }

        public int GetIndexOfTransition(AnimationState c)
        {
            // Returns -1 when no transition targets c; otherwise its position in Transitions.
            if (!HasTransition(c.NodeID))
                return -1;

            return Transitions.IndexOf(GetTransitionByTarget(c.NodeID));
        }

        /// <summary>
        /// Matches on the target node id and returns the first match, or null.
        /// </summary>
        public AnimationTransition GetTransitionByTarget(int id)
        {
            for(int i=0; i< Transitions.Count; i++)
            {
                if (Transitions[i].NodeID == id)
                    return Transitions[i];
            }

            return null;
        }

        /// <summary>
        /// Matches on the transition's own id rather than its target.
        /// </summary>
        public AnimationTransition GetTransitionByID(int id)
        {
            for (int i = 0; i < Transitions.Count; i++)
            {
                if (Transitions[i].TransitionID == id)
                    return Transitions[i];
            }

            return null;
        }

        /// <summary>
        /// Copies playback and timing settings only: id, position, layer, outgoing transitions,
        /// audio, holdPrevious and transitionToSelf stay as they are. The _animations array is
        /// assigned by reference, so both states share one array afterwards.
        /// </summary>
        public void CopyValues(AnimationState copyFrom)
        {
            Description = copyFrom.Description;
            _duration = copyFrom._duration;
            _maxDuration = copyFrom._maxDuration;
            _finishType = copyFrom._finishType;
            _loop = copyFrom._loop;
            _mixToEmpty = copyFrom._mixToEmpty;
            _mixToEmptyDuration = copyFrom._mixToEmptyDuration;
            _defaultMix = copyFrom._defaultMix;
            _playback = copyFrom._playback;
            _animations = copyFrom._animations;
            selfTransition.CopyValues(copyFrom.selfTransition);
        }
    }
}
