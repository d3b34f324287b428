/*
 * Drives a Spine skeleton and FMOD sounds from the states of an animation tree. Awake picks the
 * runtime tree, which is either a clone or the shared asset, and creates one looping-audio slot
 * per tree layer. Start subscribes to Spine's Complete event. After that the tree calls
 * StateEntered through IAnimationTreeBinding. It turns the state's animation IDs into Spine clips
 * on a track via AnimationTreeMapping, starts one-shot and looping sounds, and records which state
 * waits on which animation. When such an animation completes, the tree is told through
 * OnBindingAnimationComplete. Skins are rebuilt by layering default, initial, base and clothing
 * skins, and subclasses extend the flow through the virtual hooks.
 */
using Spine;
using Spine.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;


namespace ObvoLin.Animation
{
    public class AnimationTreeBindingBehaviour : MonoBehaviour, IAnimationTreeBinding
    {
        /// <summary>
        /// FormerlySerializedAs lets Unity load values saved under the name "m_skeleton" into this
        /// field.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("m_skeleton")]
        private SkeletonAnimationPP _skeleton = null;
        /// <summary>
        /// The combined skin the skeleton wears; ResolveSkin and SetSkin replace it with a new Skin
        /// each time they run.
        /// </summary>
        private Skin _skin = new Skin("Skin");

        /// <summary>
        /// When set, Awake looks up the skeleton's initial skin by name, and ResolveSkin layers it
        /// right above the data's default skin.
        /// </summary>
        [SerializeField]
        private bool _useInitSkin = false;
        private Skin _initSkin;

        [SerializeField]
        private AnimationTree _animationTree;
        /// <summary>
        /// Set only in Awake, to either a clone of _animationTree or the asset itself; it stays
        /// null when no tree is assigned, which hasAnimationTree reports.
        /// </summary>
        private AnimationTree _runtimeTree;
        /// <summary>
        /// When false, every binding that uses this asset drives the same tree object and shares
        /// its state.
        /// </summary>
        [SerializeField]
        [Tooltip("For animations not connected to a DialogActor.")]
        private bool _instantiateTree = false;


        /// <summary>
        /// Maps a tree animation ID to the state node ID waiting for that animation to complete.
        /// TrackAnimation keeps one entry per animation ID (the latest state wins),
        /// OnAnimationComplete removes it, and UnbindTree clears all of them.
        /// </summary>
        private Dictionary<int, int> _trackedStates = new Dictionary<int, int>();


        /// <summary>
        /// Pairs a hint string with two tree state IDs, one for idle and one for movement;
        /// TreeStateProperty names _animationTree as the tree the IDs come from.
        /// </summary>
        [Serializable]
        public class AnimationHintPairs
        {
            public string Hint;
            [TreeStateProperty("_animationTree")]
            public int StateIdle;
            [TreeStateProperty("_animationTree")]
            public int StateMove;
        }

        /// <summary>
        /// Translates tree animation, audio and layer IDs into Spine animations, FMOD events and
        /// track indices; StateEntered, SetAnimationByState and the audio and skin methods all read
        /// it directly.
        /// </summary>
        [SerializeField]
        protected AnimationTreeMapping _animationMapping;
        [SerializeField]
        protected bool _playAudio = true;

        [SerializeField]
        private Transform _audioPlayPosition;

        /// <summary>
        /// Gates Trace, which only logs when this is set.
        /// </summary>
        public bool DebugTrace;

        public SkeletonAnimationPP skeleton => _skeleton;

        public bool instantiateTree => _instantiateTree;

        /// <summary>
        /// The assigned asset, as opposed to animationTree below, which is the runtime tree and is
        /// null before Awake or when no asset is assigned.
        /// </summary>
        public AnimationTree initAnimationTree => _animationTree;
        public AnimationTree animationTree => _runtimeTree;
        public bool hasAnimationTree { get; private set; }
        /// <summary>
        /// Falls back to this object's own transform when no position is set; one-shots and loops
        /// are attached to the resulting game object.
        /// </summary>
        public Transform audioPlayPosition => _audioPlayPosition ? _audioPlayPosition : transform;

        /// <summary>
        /// Gates PlayAudio, PlayAudioLoop and TryStartAudioLoop; subclasses can override it to mute
        /// the binding.
        /// </summary>
        protected virtual bool playAudio => _playAudio;

        /// <summary>
        /// Reads from the runtime tree, so it needs Awake to have run with a tree assigned.
        /// </summary>
        protected AnimationTreeMovementCollection GetMovementMap(string hint)
        {
            return animationTree.GetMovementMap(hint);
        }


        /// <summary>
        /// Holds one looping FMOD instance for one tree layer. EventID is the AudioRef now playing,
        /// or -1 when nothing plays.
        /// </summary>
        public class AudioEvent
        {
            public int LayerID;
            public int EventID = -1;

            private FMOD.Studio.EventInstance _instance;
            public AudioEvent(int layerID)
            {
                LayerID = layerID;
            }
            /// <summary>
            /// A null mapping stops the loop with fade-out. A new ref stops the old instance and
            /// starts the new event attached to g, while the same ref keeps the running instance.
            /// For example, with ref 3 playing, Set with ref 3 does nothing, but ref 5 fades out 3
            /// and starts 5.
            /// </summary>
            public void Set(AnimationTreeMapping.MappedAudio a, GameObject g)
            {
                if(a == null)
                {
                    Stop(false);
                    EventID = -1;
                }
                else
                {
                    if (a.AudioRef != EventID)
                    {
                        Stop(false);
                        _instance = Audio.FMODManager.PlayAttached(a.Event, g);
                    }
                    EventID = a.AudioRef;
                }
            }
            /// <summary>
            /// An instance that was never started is not valid, so in that case only EventID is
            /// reset.
            /// </summary>
            public void Stop(bool instant)
            {
                if (_instance.isValid())
                {
                    _instance.stop(instant ? FMOD.Studio.STOP_MODE.IMMEDIATE : FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                }
                EventID = -1;
            }
        }

        /// <summary>
        /// The base layer always uses _audioLoop with layer 0. _audioLoops gets one slot per tree
        /// animation layer in Awake and stays empty when there is no tree.
        /// </summary>
        private AudioEvent _audioLoop = new AudioEvent(0);
        private AudioEvent[] _audioLoops = new AudioEvent[0];

        /// <summary>
        /// Linear search by layer ID; returns null when no slot has that ID.
        /// </summary>
        private AudioEvent GetAudioLayer(int id)
        {
            for(int i = 0; i < _audioLoops.Length; i++)
            {
                if (_audioLoops[i].LayerID == id) return _audioLoops[i];
            }
            return null;
        }

        private void Awake()
        {
            // Create a runtime instance of our animation tree
            // - otherwise all actors will use the same instance
            if (_animationTree)
            {
                if (_instantiateTree)
                    _runtimeTree = Instantiate(_animationTree);
                else
                    _runtimeTree = _animationTree;
                hasAnimationTree = true;
                // The flag tells the tree whether it is a private copy or the shared asset.
                _runtimeTree.Initialize(_instantiateTree);

                // One slot per layer, keyed by the layer's ID, so loops on different layers do not
                // cut each other off.
                _audioLoops = new AudioEvent[_runtimeTree.animationLayers.Length];
                for (int i = 0; i < _runtimeTree.animationLayers.Length; i++)
                {
                    _audioLoops[i] = new AudioEvent(_runtimeTree.animationLayers[i].ID);
                }
            }
            else
            {
                hasAnimationTree = false;
            }

            if(_useInitSkin)
            {
                // Requires _skeleton to be assigned; the skin is found by the skeleton's
                // initialSkinName.
                _initSkin = _skeleton.Skeleton.Data.FindSkin(_skeleton.initialSkinName);
            }

            // Runs last, so overrides see the runtime tree, the audio slots and the initial skin
            // already set up.
            OnAwake();
        }

        protected virtual void OnAwake() { }

        private void Start()
        {
            if (animationTree)
            {
                if (_animationMapping)//valid mapping
                {
                    //add listener for tracking animations
                    _skeleton.state.Complete -= OnAnimationComplete;
                    // Removing before adding keeps at most one subscription of this handler. The
                    // handler is only added when both a tree and a mapping exist, so without a
                    // mapping no completion is ever reported to the tree.
                    _skeleton.state.Complete += OnAnimationComplete;
                }
            }
            // Runs whether or not a tree exists.
            Initialize();
        }
        protected virtual void Initialize() { }

        #region UNITY_EVENTS
        private void OnDestroy()
        {
            // Order: the edit-mode hook, then unbinding (which also stops audio immediately), then
            // OnWillDestroy last.
            EditModeDestroy();
            UnbindTree();
            OnWillDestroy();
        }
        protected virtual void EditModeDestroy() { }
        #endregion

        /// <summary>
        /// The tree is updated with fast-forward before this binding is bound, and the skin is
        /// rebuilt afterwards. Nothing in this class calls it; subclasses decide when to bind.
        /// </summary>
        protected void BindTree()
        {
            if (animationTree)
            {
                animationTree.UpdateTree(true);
                animationTree.Bind(this);
                ResolveSkin();
            }
        }
        /// <summary>
        /// Clears tracked states and stops all loops even when there is no tree.
        /// </summary>
        protected void UnbindTree()
        {
            if (animationTree)
            {
                animationTree.Unbind(this);
            }
            _trackedStates.Clear();
            StopAudioLoop();
        }

        #region AUDIO
        /// <summary>
        /// Resumes the loops of the current states when re-enabled; OnDisable stops them all at
        /// once.
        /// </summary>
        protected void OnEnable()
        {
            TryStartAudioLoop();
        }
        protected void OnDisable()
        {
            StopAudioLoop();
        }
        /// <summary>
        /// Stops the base loop and every layer loop immediately, with no fade-out.
        /// </summary>
        protected void StopAudioLoop()
        {
            _audioLoop.Stop(true);
            for (int i = 0; i < _audioLoops.Length; i++)
            {
                _audioLoops[i].Stop(true);
            }
        }
        /// <summary>
        /// Restarts each layer's loop from its current state. The base layer goes to slot 0 and
        /// every other layer goes to the slot matching its ID.
        /// </summary>
        protected void TryStartAudioLoop()
        {
            if (!playAudio) return;

            if (animationTree && _animationMapping)
            {
                if (animationTree.baseLayer.currentState != null)
                {
                    PlayAudioLoop(animationTree.baseLayer.currentState.audioLoop, 0);
                }
                for (int i = 0; i < animationTree.animationLayers.Length; i++)
                {
                    if (animationTree.animationLayers[i].currentState != null)
                    {
                        PlayAudioLoop(animationTree.animationLayers[i].currentState.audioLoop, animationTree.animationLayers[i].ID);
                    }
                }
            }
        }

        #endregion
        protected virtual void OnWillDestroy() { }


        #region ANIMATION_CALLBACKS
        /// <summary>
        /// Maps the finished Spine animation back to a tree ID, which is -1 when unmapped. If a
        /// state waits on that ID, the tree is notified once and the entry is dropped. Spine raises
        /// Complete at every loop end, so a looping animation reports only the first time until it
        /// is tracked again.
        /// </summary>
        private void OnAnimationComplete(TrackEntry trackEntry)
        {
            if (trackEntry == null || trackEntry.Animation == null) return;
            int animID = _animationMapping.GetAnimationRef(trackEntry.Animation);
            if (_trackedStates.TryGetValue(animID, out int state))
            {
                _runtimeTree.OnBindingAnimationComplete(this, state);
                _trackedStates.Remove(animID);
            }
        }

        /// <summary>
        /// s is the state node ID and a is the animation ID; an existing entry is replaced. For
        /// example, TrackAnimation(7, 3) followed by TrackAnimation(9, 3) leaves animation 3 mapped
        /// to state 9.
        /// </summary>
        private void TrackAnimation(int s, int a)
        {
            if (_trackedStates.ContainsKey(a))
            {
                _trackedStates.Remove(a);
            }
            _trackedStates.Add(a, s);
        }


        #endregion


        #region TREE
        /// <summary>
        /// Does nothing when no tree was assigned.
        /// </summary>
        public void SetState(int state, bool instant = false, bool setSilently = false)
        {
            if (hasAnimationTree) _runtimeTree.SetState(state, instant, setSilently: setSilently);
        }
        #endregion 


        #region AUDIO IMPLEMENTATION


        /// <summary>
        /// The Conditional attribute removes calls to this method in builds where UNITY_EDITOR is
        /// not defined.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        private void Trace(string text)
        {
            if (DebugTrace) UnityEngine.Debug.Log(text);
        }

        #endregion


        #region IAnimationTreeBinding
        /// <summary>
        /// Takes one of three paths. An instant change jumps straight to the final pose. A
        /// transition with an animation plays that animation first and queues the state behind it.
        /// Otherwise the state's animations replace the track at once.
        /// </summary>
        void IAnimationTreeBinding.StateEntered(AnimationState state, TransitionData transition, bool instant)
        {
            // The hook runs before any playback or sound is started.
            OnStateEntered(state, transition, instant);

            // Layers with no mapping play on track 0.
            int trackID = _animationMapping.GetLayerTrack(state.animationLayer);
            // Only non-looping states can mix to empty; a looping state never ends on its own.
            bool idleToEmpty = state.mixToEmpty && !state.loop;
            if (instant)
            {
                // An instant change plays no sounds, either here or in the else branch.
                if (idleToEmpty)
                {
                    //workaround to mixing to empty on an instant change
                    //- have to go to not empty or else the track wont mix to empty when the new non-empty is entered
                    skeleton.state.SetEmptyAnimation(trackID, 0f);
                }
                else
                {
                    // The last animation starts at its own duration, so the end pose shows with no
                    // mix; for example, a 1.5 s clip is placed at 1.5 s. An unmapped clip leaves
                    // the track untouched and tracks nothing.
                    int anim = state.GetLastAnimation();
                    var clip = _animationMapping.GetAnimation(anim);
                    if (clip != null)
                    {
                        SetAnimation(clip, trackID, false, 0f, state.loop, clip.Duration);
                        TrackAnimation(state.NodeID, anim);
                    }
                }
            }
            else if (transition != null && transition.Animation >= 0)
            {
                // The transition clip replaces whatever the track held, using the transition's own
                // blend, and the state's clips are queued behind it. The transition sound plays at
                // once.
                SetAnimation(_animationMapping.GetAnimation(transition.Animation), trackID, transition.HoldPrevious, transition.TransitionBlend);
                PlayAudio(transition.Audio);

                // Copies taken now for the StartStateSounds closure.
                int aud = state.audio;
                int audloop = state.audioLoop;
                int layer = state.animationLayer;
                void StartStateSounds() { PlayAudio(aud); PlayAudioLoop(audloop, layer); }
                // Sequence: only the first clip uses transition.Blend, the rest use Spine's
                // default mix (-1), only the last one loops, and only the last one is tracked for
                // completion.
                if (state.playback == AnimationPlaybackStyle.Sequence)
                {
                    for (int i = 0; i < state.animations.Length; i++)
                    {
                        // AddAnimation returns null for an unmapped clip, and that clip is
                        // skipped.
                        TrackEntry entry = AddAnimation(_animationMapping.GetAnimation(state.animations[i]), trackID, state.holdPrevious, i == 0 ? transition.Blend : -1,
                            i == state.animations.Length - 1 ? state.loop : false);
                        if (i == 0)
                        {
                            // Captured into locals so the sounds do not read a state that may
                            // have changed by the time the entry starts. An unmapped clip queues
                            // nothing to wait for, so the sounds start at once.
                            if (entry != null) entry.Start += (c) => StartStateSounds();
                            else StartStateSounds();
                        }
                        if (i == state.animations.Length - 1)
                        {
                            TrackAnimation(state.NodeID, state.animations[i]);
                        }
                    }
                }
                else
                {
                    // Single playback: one animation is chosen by the state's GetAnimation, queued
                    // after the transition and tracked.
                    int anim = state.GetAnimation();
                    TrackEntry entry = AddAnimation(_animationMapping.GetAnimation(anim), trackID, state.holdPrevious, transition.Blend, state.loop);
                    if (entry != null) entry.Start += (c) => StartStateSounds();
                    else StartStateSounds();
                    TrackAnimation(state.NodeID, anim);
                }

                // Queues a fade to empty after the state's clips, lasting mixToEmptyDuration.
                if (idleToEmpty)
                {
                    skeleton.state.AddEmptyAnimation(trackID, state.mixToEmptyDuration, 0f);
                }
            }
            else
            {
                // No transition animation: the state's sounds start right away instead of waiting
                // for a Start event.
                PlayAudio(state.audio);
                PlayAudioLoop(state.audioLoop, state.animationLayer);

                // The first clip replaces the track and later ones are queued with the default
                // mix. The blend falls back to -1 when there is no transition.
                if (state.playback == AnimationPlaybackStyle.Sequence)
                {
                    for (int i = 0; i < state.animations.Length; i++)
                    {
                        if (i == 0)
                            SetAnimation(_animationMapping.GetAnimation(state.animations[i]), trackID, state.holdPrevious, transition != null ? transition.Blend : -1,
                                i == state.animations.Length - 1 ? state.loop : false);
                        else
                            AddAnimation(_animationMapping.GetAnimation(state.animations[i]), trackID, false, -1,
                                i == state.animations.Length - 1 ? state.loop : false);
                        if (i == state.animations.Length - 1)
                        {
                            TrackAnimation(state.NodeID, state.animations[i]);
                        }
                    }
                }
                else
                {
                    int anim = state.GetAnimation();
                    SetAnimation(_animationMapping.GetAnimation(anim), trackID, state.holdPrevious, transition != null ? transition.Blend : -1, state.loop);
                    TrackAnimation(state.NodeID, anim);
                }

                if (idleToEmpty)
                {
                    skeleton.state.AddEmptyAnimation(trackID, state.mixToEmptyDuration, 0f);
                }
            }
        }

        /// <summary>
        /// Called first in StateEntered.
        /// </summary>
        protected virtual void OnStateEntered(AnimationState state, TransitionData transition, bool instant) { }


        /// <summary>
        /// Reapplies the current state of the base layer and every animation layer; it reads
        /// _runtimeTree directly, so a tree must exist.
        /// </summary>
        protected void SetAnimationByState()
        {
            SetAnimationByState(_runtimeTree.baseLayer.currentState);
            for (int i = 0; i < _runtimeTree.animationLayers.Length; i++)
            {
                SetAnimationByState(_runtimeTree.animationLayers[i].currentState);
            }
        }
        /// <summary>
        /// Rebuilds one track so it matches where the state is in time, then restarts its audio
        /// loop. Null states and states with no animations are ignored.
        /// </summary>
        protected void SetAnimationByState(AnimationState state)
        {
            if (state == null) return;
            if (state.animations.Length == 0) return;
            int trackID = _animationMapping.GetLayerTrack(state.animationLayer);
            bool idleToEmpty = state.mixToEmpty && !state.loop;
            // A single looping clip restarts from 0, since a startTime of 0 leaves TrackTime
            // alone.
            if (state.animations.Length == 1 && state.loop)
            {
                if (idleToEmpty)
                {
                    //workaround to mixing to empty on an instant change
                    //- have to go to not empty or else the track wont mix to empty when the new non-empty is entered
                    skeleton.state.SetEmptyAnimation(trackID, 0f);
                }
                else
                {
                    int anim = state.GetLastAnimation();
                    var clip = _animationMapping.GetAnimation(anim);
                    SetAnimation(clip, trackID, false, 0f, state.loop, 0f);
                    TrackAnimation(state.NodeID, anim);
                }
            }
            else
            {
                float time = 0f;
                int lastAnim = -1;
                bool anyAnim = false;
                // Walks the clips' running total of durations to find the clip holding
                // currentLocalTime, sets it at the matching offset and queues the rest. Example:
                // clips of 1.0 s and 2.0 s with local time 1.5 give a total of 1.0 (not past),
                // then 3.0, so the second clip starts at max(2.0 - (3.0 - 1.5), 0) = 0.5. Unmapped
                // clips are skipped and add no time.
                if (state.playback == AnimationPlaybackStyle.Sequence)
                {
                    for (int i = 0; i < state.animations.Length; i++)
                    {
                        var anim = _animationMapping.GetAnimation(state.animations[i]);
                        if (anim == null) continue;
                        if (anyAnim == false)
                        {
                            time += anim.Duration;
                            if (state.currentLocalTime < time)
                            {
                                float prevTime = Mathf.Max(anim.Duration - (time - state.currentLocalTime), 0);
                                SetAnimation(anim, trackID, false, 0, i == state.animations.Length - 1 ? state.loop : false, prevTime);
                                lastAnim = state.animations[i];
                                anyAnim = true;
                            }
                        }
                        else
                        {
                            AddAnimation(anim, trackID, false, 0, i == state.animations.Length - 1 ? state.loop : false);
                            lastAnim = state.animations[i];
                        }
                    }
                    if (anyAnim) TrackAnimation(state.NodeID, lastAnim);
                }
                else
                {
                    // Resumes the single clip at currentLocalTime if it is still inside the clip;
                    // for example, a 2 s clip at local time 0.5 starts at 0.5.
                    int animID = state.GetAnimation();
                    var anim = _animationMapping.GetAnimation(animID);
                    if (anim != null)
                    {
                        time += anim.Duration;
                        if (time > state.currentLocalTime)
                        {
                            var prevTime = state.currentLocalTime;
                            SetAnimation(anim, trackID, false, 0, state.loop, prevTime);
                            TrackAnimation(state.NodeID, animID);
                            anyAnim = true;
                        }
                    }
                }

                // The state has run past every clip, so the last animation is held at its end.
                if (!anyAnim)
                {
                    int animID = state.GetLastAnimation();
                    var anim = _animationMapping.GetAnimation(animID);
                    if (anim != null)
                    {
                        SetAnimation(anim, trackID, false, 0, state.loop, anim.Duration);
                        TrackAnimation(state.NodeID, animID);
                    }
                }

                if (idleToEmpty)
                {
                    skeleton.state.AddEmptyAnimation(trackID, state.mixToEmptyDuration, 0f);
                }
            }

            // Runs for every path, so the loop matches the state even after the early branches.
            PlayAudioLoop(state.audioLoop, state.animationLayer);
        }
        #endregion


        #region AUDIO IMPLEMENTATION
        /// <summary>
        /// Skipped when muted, when the object is inactive, for a negative ID, for an unmapped ID
        /// or for an event with no reference. Otherwise a one-shot is attached to
        /// audioPlayPosition.
        /// </summary>
        private void PlayAudio(int audioID)
        {
            if (!playAudio) return;

            if (!gameObject.activeInHierarchy) return;

            if (audioID < 0) return;
            var audio = _animationMapping.GetAudio(audioID);
            if (audio != null)
            {
                if (!audio.Event.IsNull)
                {
                    FMODUnity.RuntimeManager.PlayOneShotAttached(audio.Event.Guid, audioPlayPosition.gameObject);
                }
            }
        }
        /// <summary>
        /// An unmapped or negative ID yields a null mapping, which stops that layer's loop, so
        /// entering a state with no loop audio silences the layer. Layer 0 uses the base slot;
        /// other layers are looked up by ID.
        /// </summary>
        private void PlayAudioLoop(int audioID, int layer)
        {
            if (!playAudio) return;

            if (!gameObject.activeInHierarchy) return;
            var audio = _animationMapping.GetAudio(audioID);
            if (layer == 0)
            {
                _audioLoop.Set(audio, audioPlayPosition.gameObject);
            }
            else
            {
                var loop = GetAudioLayer(layer);
                loop.Set(audio, audioPlayPosition.gameObject);

            }

        }

        #endregion


        #region ANIMATION_CONVENIENCE
        /// <summary>
        /// Convenient method for using the track based animation system in Spine.
        /// </summary>
        public TrackEntry SetAnimation(string animation, int track, bool holdPrevious, float mixDuration = -1f, bool loop = false, float startTime = 0f)
        {
            TrackEntry entry = skeleton.state.SetAnimation(track, animation, loop);
            entry.HoldPrevious = holdPrevious;
            // A negative mix keeps Spine's default mix for this pair of animations.
            if (mixDuration >= 0f) entry.MixDuration = mixDuration;
            // Setting AnimationLast together with TrackTime starts the clip part-way through
            // without treating the skipped span as newly played.
            if (startTime > 0f) entry.TrackTime = entry.AnimationLast = startTime;
            return entry;
        }
        /// <summary>
        /// Convenient method for using the track based animation system in Spine.
        /// </summary>
        public TrackEntry SetAnimation(Spine.Animation animation, int track, bool holdPrevious, float mixDuration = -1f, bool loop = false, float startTime = 0f)
        {
            // Returns null without touching the track, which is how unmapped clips fall through in
            // StateEntered and SetAnimationByState.
            if (animation == null) return null;
            TrackEntry entry = skeleton.state.SetAnimation(track, animation, loop);
            entry.HoldPrevious = holdPrevious;
            if (mixDuration >= 0f) entry.MixDuration = mixDuration;
            if (startTime > 0f) entry.TrackTime = entry.AnimationLast = startTime;
            return entry;
        }
        /// <summary>
        /// Convenient method for using the track based animation system in Spine.
        /// </summary>
        /// <param name="mixDuration">The mixing duration or crossfade between the end of the previous animation to the beginning of this animation. Defaults to the values loaded in the SkeletonData.</param>
        public TrackEntry AddAnimation(Spine.Animation animation, int track, bool holdPrevious, float mixDuration = -1, bool loop = false)
        {
            if (animation == null) return null;
            // Queued behind the track's last entry with a delay of 0.
            TrackEntry entry = skeleton.state.AddAnimation(track, animation, loop, 0f);
            entry.HoldPrevious = holdPrevious;
            if (mixDuration >= 0) entry.MixDuration = mixDuration;
            return entry;
        }
        /// <summary>
        /// Convenient method for using the track based animation system in Spine.
        /// </summary>
        /// <param name="mixDuration">The mixing duration or crossfade between the end of the previous animation to the beginning of this animation. Defaults to the values loaded in the SkeletonData.</param>
        public TrackEntry AddAnimation(string animation, int track, bool holdPrevious, float mixDuration = -1, bool loop = false)
        {
            // Unlike the Spine.Animation overload, this one has no null check before handing the
            // name to Spine.
            TrackEntry entry = skeleton.state.AddAnimation(track, animation, loop, 0f);
            entry.HoldPrevious = holdPrevious;
            if (mixDuration >= 0) entry.MixDuration = mixDuration;
            return entry;
        }
        #endregion


        #region CLOTHING CALLBACKS
        /// <summary>
        /// Slot and action are ignored; any change leads to a full skin rebuild.
        /// </summary>
        public virtual void ClothingWasApplied(ObvoLin.DialogSystem.InventoryClothingSlot slot, DialogSystem.Clothing d, DialogSystem.ClothingSlotAction action)
        {
            ClothingWasApplied(d);
        }
        protected virtual void ClothingWasApplied(DialogSystem.Clothing d)
        {
            ResolveSkin();
        }
        #endregion


        #region SKIN
        /// <summary>
        /// Subclasses can override this to pass a facing direction.
        /// </summary>
        protected virtual void ResolveSkin()
        {
            ResolveSkin(FacingDirection.None);
        }
        /// <summary>
        /// Layers, in order: the data's default skin, the initial skin, the mapping's base skin for
        /// dir (if valid), then clothing. Later AddSkin calls replace attachments with the same
        /// slot and name. SetSlotsToSetupPose makes slots pick up the new skin's attachments, and
        /// Update(0) applies it without advancing time.
        /// </summary>
        protected void ResolveSkin(FacingDirection dir)
        {
            _skin = new Spine.Skin("result");
            _skin.AddSkin(_skeleton.skeleton.Data.DefaultSkin);
            if (_useInitSkin) _skin.AddSkin(_initSkin);
            if (_animationMapping.baseSkin && _animationMapping.baseSkin.isValid) _skin.AddSkin(_animationMapping.baseSkin.GetSkin(dir));
            AddClothing(ref _skin, dir);
            _skeleton.skeleton.SetSkin(_skin);
            _skeleton.skeleton.SetSlotsToSetupPose();
            _skeleton.Update(0);
        }
        /// <summary>
        /// Builds only the default skin plus the given skin for FacingDirection.None, leaving out
        /// the initial skin and clothing. The next ResolveSkin call replaces it.
        /// </summary>
        public void SetSkin(DirectionalSkin s)
        {
            _skin = new Spine.Skin("result");
            _skin.AddSkin(_skeleton.skeleton.Data.DefaultSkin);
            if (s) _skin.AddSkin(s.GetSkin(FacingDirection.None));

            _skeleton.skeleton.SetSkin(_skin);
            _skeleton.skeleton.SetSlotsToSetupPose();
            _skeleton.Update(0);
        }

        /// <summary>
        /// For each gear slot, an empty slot gets the mapping's default skin for its slot type, and
        /// an equipped slot gets the skin defined for the item's ID. Slots with neither add
        /// nothing.
        /// </summary>
        private void AddClothing(ref Spine.Skin skin, FacingDirection dir)
        {
            if (_runtimeTree.gear != null)
            {
                var slots = _runtimeTree.gear.clothingSlots;
                for (int i = 0; i < slots.Count; i++)
                {
                    if (slots[i].equippedItem == null)
                    {
                        if (_animationMapping.TryGetDefaultClothingDef(slots[i].SlotType, out DirectionalSkin s))
                        {
                            skin.AddSkin(s.GetSkin(dir));
                        }
                    }
                    else
                    {
                        if (_animationMapping.TryGetClothingDef(slots[i].equippedItem.ItemID, out ClothingDefinition def))
                        {
                            skin.AddSkin(def.Skin.GetSkin(dir));
                        }
                    }
                }
            }
        }
        #endregion


        #region MOVEMENT
        /// <summary>
        /// Call this when the animation tree is bound to the animator.
        /// </summary>
        protected void UpdateTree(bool fastForward = false) { if (hasAnimationTree) _runtimeTree.UpdateTree(fastForward); }

        /// <summary>
        /// Empty hook for subclasses.
        /// </summary>
        public virtual void SetMovementState(MovementState s) { }
        #endregion
    }
}
