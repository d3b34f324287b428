/*
 * Base class for the timed steps inside a dialog node. The node calls NodeEntered to reset
 * per-entry state and resolve the chained step, then calls Update each frame with node-local time.
 * Update waits for the start time, or for the chained step to start or finish plus an offset. It
 * then calls Start once, which decides whether the step really runs and drives the subclass hooks
 * OnStart, OnUpdate and OnFinished. NodeSkipped and NodeScrubbedPast route skips and scrubs to
 * their own hooks. CopyValues copies the base settings before calling OnCopyValues.
 */
using System;
using UnityEngine;
using ObvoLin.Audio;
using ObvoLin.Lipsync;
using ObvoLin.TimeManagement;
using ObvoLin.Skipping;
using ObvoLin.Localization;
using UnityEngine.UIElements;
namespace ObvoLin.DialogSystem
{
    [Serializable]
    public abstract class NodeSequence
    {
        [SerializeField]
        private int m_sequenceID = -1;
        public int sequenceID => m_sequenceID;

        [NonSerialized]
        private NodeSequence m_chainAfter;//the sequence this sequence must wait for before triggering

        [SerializeField]////The time to wait before starting this sequence
        [Min(0)]
        private float m_startTime = 0;
        public void SetID(int id)
        {
            m_sequenceID = id;
        }
        public float startTime => m_startTime;
        public virtual float length => 0;

        /// <summary>
        /// The ID of the step to chain after; any negative value means the step starts from
        /// startTime instead.
        /// </summary>
        public int ChainAfter = -1;
        public bool Chain => ChainAfter >= 0;
        [SerializeField] private bool _triggerOnScrubbed = true;
        public bool triggerOnScrubbed => _triggerOnScrubbed;
        [SerializeField] private bool _triggerWhenNotDisplayed = true;
        public bool triggerWhenNotDisplayed => _triggerWhenNotDisplayed;
        [SerializeField] private bool _chainOnStart = false;
        public bool chainOnStart => _chainOnStart;
        /// <summary>
        /// Seconds to wait after the chained step starts (chainOnStart) or finishes.
        /// </summary>
        [SerializeField][Min(0)]private float _chainOffset = 0;
        public float chainOffset => _chainOffset;

        /// <summary>
        /// Time gathered from per-frame deltas while waiting on the chained step; it is reset on
        /// each node entry.
        /// </summary>
        [NonSerialized] float _currentChainOffset = 0;

        public bool started { get; private set; } = false;
        public bool isActive => started && !isFinished;
        public bool isFinished { get; protected set; } = false;

        public virtual string displayTitle { get { return ""; } }
        public virtual string displayInfo { get { return ""; } }
        public virtual bool autoFinishOnSkip { get { return true; } }

        public virtual bool hasAudioClip => false;
        public virtual string audioPath => "";

        protected float sequenceCurrentTime { get; private set; } = 0f;
        /// <summary>
        /// A step with no length counts as complete. For example, length 4 with a current time of 1
        /// gives 0.25, and values past the length clamp to 1.
        /// </summary>
        protected float sequenceNormalizedTime
        {
            get
            {
                if (length <= 0) return 1f;

                return Mathf.Clamp01(sequenceCurrentTime / length);
            }
        }

        [NonSerialized]protected bool _nodeScrubbed = false;
        [NonSerialized]protected bool _sequenceScrubbed = false;
        [NonSerialized] protected bool _startedCalled = false;
        [NonSerialized]protected bool _startSuccess = false;
        [NonSerialized]protected bool _scrubbingThisFrame = false;

        //Properties / Variables that will be filled before the normal updates.
        public ISequenceNode owner { get; private set; } = null;
        public INodeController nodeController { get; private set; } = null;
        /// <summary>
        /// The node-local time the step counts as starting, set in Start.
        /// </summary>
        [NonSerialized]protected float _sequenceStartTime;
        /// <summary>
        /// How far past its start the node time already was when Start ran.
        /// </summary>
        [NonSerialized]protected float _sequenceStartOffset;
        [NonSerialized]protected GameTimeContainer _timeActivated;
        protected float realTimeSequenceStart => _timeActivated.timeSinceGameStartReal + _sequenceStartTime;
        /// <summary>
        /// The activation time advanced by the step's start time in real time.
        /// </summary>
        protected GameTimeContainer sequenceStart
        {
            get
            {
                GameTimeContainer c = _timeActivated;
                c.AddRealtime(_sequenceStartTime);
                return c;
            }
        }
        protected GameTime gameTimeSequenceStart => _timeActivated.gameTime + TimeManager.RealtimeToGameTime(_sequenceStartTime);
        [NonSerialized]SkipTypeInternal _skipType;
        public SkipTypeInternal skipType => _skipType;

        public void Validate(ISequenceNode owner)
        {
            this.owner = owner;
            OnValidate();
        }

        protected virtual void OnValidate() { }


        public virtual bool IsUsingDialogReference(DialogReference d) { return false; }


        /// <summary>
        /// Resets all per-entry state, so it must run before Update on each entry into the node.
        /// Without it a finished step would stay finished and a chained step would have no target.
        /// </summary>
        public void NodeEntered(ISequenceNode owner, INodeController nodeController, ISequenceController controller, bool scrubbed, in GameTimeContainer timeActivated)
        {
            _currentChainOffset = 0;
            isFinished = false;
            _startedCalled = false;
            _startSuccess = false;
            started = false;
            _nodeScrubbed = scrubbed;
            _timeActivated = timeActivated;
            this.nodeController = nodeController;
            if (Chain)
                m_chainAfter = owner.GetSequenceByID(ChainAfter);
            OnNodeEntered(owner, controller);
        }

        protected virtual void OnNodeEntered(ISequenceNode owner, ISequenceController controller) { }


        /// <summary>
        /// OnSequenceSkipped runs only while the step is running (started and not finished);
        /// OnNodeSkipped runs on every skip.
        /// </summary>
        public void NodeSkipped(ISequenceNode owner, ISequenceController controller, SkipTypeInternal t)
        {
            _skipType = t;
            if(isActive)
            {
                OnSequenceSkipped(owner, controller);
            }

            OnNodeSkipped(owner, controller);
            // Subclasses that return false from autoFinishOnSkip keep running after a skip; one
            // already finished stays finished.
            isFinished |= autoFinishOnSkip;
        }

        protected virtual void OnNodeSkipped(ISequenceNode owner, ISequenceController controller) { }
        protected virtual void OnSequenceSkipped(ISequenceNode owner, ISequenceController controller) { }



        /// <summary>
        /// The activation time is stored even when scrub triggering is off.
        /// </summary>
        public void NodeScrubbedPast(ISequenceNode owner, ISequenceController controller, in GameTimeContainer timeActivated)
        {
            _timeActivated = timeActivated;
            if (_triggerOnScrubbed)
            {
                OnNodeScrubbedPast(owner, controller);
            }
        }

        protected virtual void OnNodeScrubbedPast(ISequenceNode owner, ISequenceController controller) { }

        /// <summary>
        /// Subclasses that act instantly override this; the base version only logs an error.
        /// </summary>
        public virtual void TriggerInstant()
        {
            Debug.LogError("Method not implemented");
        }



        /// <summary>
        /// Guarded by _startedCalled, so it runs at most once per node entry.
        /// </summary>
        private void Start(float sequenceStartTime, float nodeLocalTime, float prevTime, ISequenceController controller)
        {
            if (_startedCalled)
                return;

            _startedCalled = true;
            // The start counts as scrubbed when this frame is a scrub, or when the node was
            // entered by scrubbing and its time was already past the start before this frame.
            _sequenceScrubbed = _scrubbingThisFrame || (_nodeScrubbed && prevTime > sequenceStartTime);

            // Unless the step may trigger when not displayed, it only runs if the controller
            // reports the owner's actor as present.
            _startSuccess = _triggerWhenNotDisplayed || controller.IsActorPresent(owner.Actor);

            if (_sequenceScrubbed && !_triggerOnScrubbed)
                _startSuccess = false;

            _sequenceStartTime = sequenceStartTime;

            // For example, a start of 2 and a node time of 2.3 give an offset of 0.3, and the
            // current time starts at the same 0.3.
            _sequenceStartOffset = nodeLocalTime - sequenceStartTime;

            sequenceCurrentTime = nodeLocalTime - _sequenceStartTime;
            if(_startSuccess)
            {
                // OnStart runs before started is set, and OnUpdate runs in the same frame. A
                // zero-length step can therefore finish, and get OnFinished, in its first frame.
                OnStart(controller, nodeLocalTime);
                started = true;
                OnUpdate(nodeLocalTime, prevTime, controller);

                if (isFinished)
                {
                    OnFinished(controller);
                }
            }
            else
            {
                // A step that fails to start is marked started and finished without calling any
                // hooks.
                started = true;
                isFinished = true;
            }
        }
        protected virtual void OnStart(ISequenceController controller, float nodeLocalTime) { }
        protected virtual void OnFinished(ISequenceController controller) { }

        /// <summary>
        /// Returns the part of this frame's delta that passed before the step started; it returns 0
        /// on frames where no start happens.
        /// </summary>
        public float Update(float nodeLocalTime,float prevTime, float delta, bool scrubbing, ISequenceController controller)
        {
            // Finished steps, including ones that failed to start, do nothing more.
            if (isFinished)
                return 0;

            _scrubbingThisFrame = scrubbing;

            float returnDelta = 0;

            if (!started)
            {
                if (nodeLocalTime >= startTime)
                {

                    if (Chain)
                    {
                        // With chainOnStart the step waits for the chained step to start;
                        // otherwise it waits for it to finish.
                        if (_chainOnStart && m_chainAfter.started)
                        {
                            // When the node was entered by scrubbing, the delta is added before
                            // the check, and otherwise after it. With an offset of 0.5 and deltas
                            // of 0.2, a scrubbed entry starts on the third waiting frame (0.6) and
                            // a normal one on the fourth.
                            if(_nodeScrubbed)
                                _currentChainOffset += delta;

                            if (_currentChainOffset >= _chainOffset)
                            {
                                // Removes the overshoot past the offset. For example, a delta of
                                // 0.2 with 0.6 gathered against 0.5 returns 0.1.
                                returnDelta = delta - (_currentChainOffset - _chainOffset);
                                // The start time is pinned to the chained step's start plus the
                                // offset, not to the current node time.
                                Start(m_chainAfter._sequenceStartTime +  _chainOffset,nodeLocalTime,prevTime,controller);
                            }

                            if(!_nodeScrubbed)
                                _currentChainOffset += delta;
                        }
                        else if (m_chainAfter.isFinished)
                        {
                            if(_nodeScrubbed)
                                _currentChainOffset += delta;

                            if (_currentChainOffset >= _chainOffset)
                            {
                                returnDelta = delta - (_currentChainOffset - _chainOffset);
                                // Pinned to the chained step's end plus the offset.
                                Start(m_chainAfter._sequenceStartTime + m_chainAfter.length + _chainOffset, nodeLocalTime, prevTime, controller);
                            }
                            if(!_nodeScrubbed)
                                _currentChainOffset += delta;
                        }
                        // The chained path returns here whether or not Start ran this frame.
                        return returnDelta;
                    }
                    else
                    {
                        // For example, a delta of 0.1 with a node time of 2.03 and a start time of
                        // 2 returns 0.07.
                        returnDelta = delta - (nodeLocalTime - startTime);
                        Start(startTime, nodeLocalTime,prevTime,controller);
                        return returnDelta;
                    }
                }
                return 0;
            }

            if (_startSuccess)
            {

                // Advances by the frame delta after the start frame; Start set the first value
                // from node time.
                sequenceCurrentTime += delta;

                OnUpdate(nodeLocalTime, prevTime, controller);

                if (isFinished)
                {
                    OnFinished(controller);
                }
            }

            return 0;
        }

        protected virtual void OnUpdate(float nodeLocalTime,float prevTime, ISequenceController controller) { }

        /// <summary>
        /// For example, a start time of 1.5 and a length of 2 give 3.5.
        /// </summary>
        public float GetTotalTime() => m_startTime + length;

        public bool TryTravelingToTime(GameTime currentTime, GameTime delta, out GameTime adjustedDelta, ISequenceController controller)
        {
            // Steps that are chained or already started pass the delta through unchanged.
            if(Chain || started)
            {
                adjustedDelta = delta;
                return true;
            }

            //we are before the start time
            var start = currentTime + TimeManager.RealtimeToGameTime(startTime);
            // The part of the delta that falls after this step's start.
            var timePassed = delta - TimeManager.RealtimeToGameTime(startTime);
            //timePassed = (gametime changed)
            //If we exit before the start, we do not care about next node!                
            if (currentTime + delta < start)
            {
                adjustedDelta = delta;
                return true;
            }

            Debug.Log("WTF !! ");

            if (!TryTravelToTime(start, timePassed, out adjustedDelta, controller))
            {
                // When the hook asks to hand time on, the start time it skipped is added back onto
                // the adjusted delta it returned.
                adjustedDelta = adjustedDelta + TimeManager.RealtimeToGameTime(startTime);
                return false;
            }

            adjustedDelta = delta;
            return true;
        }

        /// <summary>
        /// Return false if you need to pass on the time to next sequence for continued update
        /// </summary>
        protected virtual bool TryTravelToTime(GameTime currentTime, GameTime delta, out GameTime adjustedDelta, ISequenceController controller)
        {
            adjustedDelta = delta;
            return true;
        }



        public virtual bool SequenceHasError(NodeErrorType e) => false;

        /// <summary>
        /// Copies settings, the sequence ID and the resolved chain reference, but no run state such
        /// as started or finished.
        /// </summary>
        public void CopyValues(NodeSequence copyFrom)
        {
            m_startTime = copyFrom.m_startTime;
            m_chainAfter = copyFrom.m_chainAfter;
            ChainAfter = copyFrom.ChainAfter;
            _chainOnStart = copyFrom._chainOnStart;
            _chainOffset = copyFrom._chainOffset;
            m_sequenceID = copyFrom.m_sequenceID;
            _triggerOnScrubbed = copyFrom.triggerOnScrubbed;
            _triggerWhenNotDisplayed = copyFrom.triggerWhenNotDisplayed;
            OnCopyValues(copyFrom);
        }

        protected virtual void OnCopyValues(NodeSequence copyFrom) { }
        public virtual void DrawConnectionData(IConversationEditor editor,MeshGenerationContext cxt,int nodeOwner)
        {

        }
    }
}
