/*
 * Runs a forest scene in which travelers spawn at random, walk along a spline and can be stopped
 * by the player to talk near a tree while inspiration is gathered. Update drives a small state
 * machine held in _travelerState. Interact and Cancel change that state from player input and jump
 * the shared conversation to fixed nodes. DoWalk moves the current traveler by distance along the
 * path until it reaches _currentTargetPosition, then either despawns it or hands it to the
 * tree-talking state. EnterArea and LeaveArea switch the focus flag, which controls whether the
 * player looks at the traveler and whether crossing _pointB skips to the umbrella node.
 */
using Cinemachine;
using ObvoLin.DialogSystem;
using ObvoLin.Animation;
using ObvoLin.Splines;
using UnityEngine;

namespace MelvaTor
{
    public class ForestArea : MonoBehaviour, IConversationListener
    {
        /// <summary>
        /// Node IDs in _convo's conversation that Interact, Cancel and DoWalk start or jump to.
        /// </summary>
        private const int NODE_PASSING = 37;
        private const int NODE_TALKING = 38;
        private const int NODE_LEAVING = 38;
        private const int NODE_CANCELLED = 39;
        private const int NODE_KO = 40;
        private const int NODE_UMBRELLA = 41;

        /// <summary>
        /// Animator state indices passed to the traveler's animator.SetState.
        /// </summary>
        private static class Anim
        {
            public const int IDLE = 0;
            public const int WALK = 1;
        }

        [SerializeField]
        private GameActor _player;

        [SerializeField]
        private GameCamera _cam;
        //camera to display this area on
        [SerializeField]
        private CinemachineVirtualCamera _camera;

        [SerializeField]
        private ConversationReference _convo;

        public bool isAreaFocused { get; private set; }

        [SerializeField]
        private TravelerPool _pool;
        [SerializeField]
        private PPSplineContainer _travelerPath;
        /// <summary>
        /// Null while no traveler is active; DoWalk clears it on despawn, and Update fetches a new
        /// one from _pool on the next spawn.
        /// </summary>
        private GameActor _currentTraveler;
        /// <summary>
        /// Measured as distance along _travelerPath from its start, in the same units as
        /// GetDistanceAlongPath, not as a 0–1 fraction.
        /// </summary>
        private float _currentTravelerPosition;
        [SerializeField]
        private float _travelerSpeed = 1f;

        /// <summary>
        /// Distance the traveler walks toward: the path end when passing or leaving, or _talkPoint
        /// after being stopped.
        /// </summary>
        private float _currentTargetPosition;

        /// <summary>
        /// Kept in the range 0 to 100; it is seeded from _inspirationAmount on each spawn and
        /// raised by Inspire and AddInspiration.
        /// </summary>
        private float _currentInspiration;
        /// <summary>
        /// Latch so that Interact returns true only the first time a given traveler is stopped; it
        /// is reset on each spawn.
        /// </summary>
        private bool _travelerInspired = false;

        /// <summary>
        /// Set by Cancel so that CanChangeScreen allows leaving while the cancelled conversation
        /// still runs; Interact clears it again.
        /// </summary>
        private bool _cancelled = false;

        public bool areaHasTraveler => _travelerState != TravelerState.None;


        public float currentInspiration => _currentInspiration;

        /// <summary>
        /// Path distances of the named points; a traveler past _pointB gets the umbrella node
        /// instead of being stopped.
        /// </summary>
        private float _pointA, _pointB;



        /// <summary>
        /// Shared timer: the spawn interval in None, the pause in Paused, and the idle time without
        /// a conversation in TalkingToTree.
        /// </summary>
        private float _currentWaitTime = 0;
        /// <summary>
        /// Countdown set on reaching the tree; once it hits zero during a conversation, the
        /// traveler leaves.
        /// </summary>
        private float _currentLeaveTime = 0;
        [SerializeField]
        private float _maximumWaitTime = 3f;
        [SerializeField]
        private float _pauseTime = 1f;
        [SerializeField]
        private float _minLeaveTime = 3f;
        [SerializeField]
        private float _maxLeaveTime = 10f;

        private float _talkPoint;

        /// <summary>
        /// Drawn from about once per second while no traveler is present, to decide whether one
        /// spawns.
        /// </summary>
        private ObvoLin.ShuffleBag<bool> _spawnChance;
        [SerializeField]
        private int _spawnChancePercent = 10;

        /// <summary>
        /// Usual cycle: None, WalkingPast, then Paused if stopped, WalkingToTree, TalkingToTree and
        /// LeavingTree, back to None at the path end.
        /// </summary>
        public enum TravelerState
        {
            None = 0,
            WalkingPast,
            Paused,
            WalkingToTree,
            TalkingToTree,
            LeavingTree,
        }

        /// <summary>
        /// States in which Update calls DoWalk to move the traveler each frame.
        /// </summary>
        private bool travelerIsWalking => _travelerState == TravelerState.WalkingPast || _travelerState == TravelerState.WalkingToTree || _travelerState == TravelerState.LeavingTree;

        /// <summary>
        /// States in which Inspire may add inspiration, provided a conversation is also active.
        /// </summary>
        public bool isInspiring => _travelerState == TravelerState.WalkingToTree || _travelerState == TravelerState.TalkingToTree;

        [SerializeField]
        private AnimationCurve _inspirationScaler;
        /// <summary>
        /// Pool of starting inspiration values; Awake fills it with 0, 10, …, 100.
        /// </summary>
        ObvoLin.ShuffleBag<float> _inspirationAmount = new ObvoLin.ShuffleBag<float>(100);


        [SerializeField]
        private ObvoLin.Animation.MixMatchSkin _skinMixer;

        TravelerState _travelerState;

        private void Awake()
        {
            // Holds 100 entries, of which _spawnChancePercent are true; with the default 10, that
            // is 90 false and 10 true.
            _spawnChance = new ObvoLin.ShuffleBag<bool>(100);
            _spawnChance.Add(false, 100 - _spawnChancePercent);
            _spawnChance.Add(true, _spawnChancePercent);
            _spawnChance.Shuffle();

            // Adds each of the eleven values 0 to 100 in steps of 10, ten times each, for 110
            // entries.
            for(int i = 0; i < 11; i++)
            {
                _inspirationAmount.Add(i * 10f, 10);
            }

            // Without a path the component disables itself, so Update never runs and no traveler
            // spawns.
            if (_travelerPath == null)
                enabled = false;
            else
            {
                // Converts the named points from normalized percentages to distances, the unit
                // DoWalk uses for positions.
                _pointA = _travelerPath.GetDistanceAlongPath(_travelerPath.namedPointsData.GetNormalizedPercentage("PointA", false));
                _pointB = _travelerPath.GetDistanceAlongPath(_travelerPath.namedPointsData.GetNormalizedPercentage("PointB", false));
                _talkPoint = _travelerPath.GetDistanceAlongPath(_travelerPath.namedPointsData.GetNormalizedPercentage("Talk", false));
            }

            // The listener is registered even when the component was disabled above.
            _convo.conversation.AddListener(this);
            _skinMixer.Init();
        }

        public void EnterArea()
        {
            _player.SetActorActive(true, true);
            // Cuts instantly to this area's virtual camera.
            _cam.SetGameplayCamera(_camera, CinemachineBlendDefinition.Style.Cut, 0f, true);
            isAreaFocused = true;
            // A traveler may already be on the path, so the player looks at them straight away.
            if (areaHasTraveler)
            {
                _player.actorRef.LookPrimary(_currentTraveler.primaryLipsyncActor.GetLookTarget());
            }
        }

        public bool CanChangeScreen()
        {
            // Screen changes are blocked during a conversation unless Cancel has already sent the
            // traveler away.
            return !_convo.IsConversationActive() || _cancelled;
        }

        

        public bool Interact()
        {
            // While talking, the only possible action is to call back a traveler who is leaving:
            // the conversation returns to the talking node and the traveler pauses, then walks
            // back to _talkPoint.
            if (_convo.IsConversationActive())
            {
                if (_travelerState == TravelerState.LeavingTree)
                {
                    _convo.SkipToNode(NODE_TALKING, "");
                    _currentTargetPosition = _talkPoint;
                    _travelerState = TravelerState.Paused;
                    _currentWaitTime = 0;
                    _cancelled = false;
                    _currentTraveler.animator.SetState(Anim.IDLE, false, false);
                }
                return false;
            }
            else
            {
                if (_travelerState == TravelerState.None)
                {
                }
                else if (travelerIsWalking && _travelerState != TravelerState.WalkingToTree)
                {
                    // Past _pointB the traveler is too far away to stop, so only the umbrella
                    // conversation starts and the state stays the same.
                    if (_currentTravelerPosition > _pointB)
                    {
                        _convo.StartConversation(NODE_UMBRELLA);
                    }
                    else
                    {
                        // Stopping a passing traveler: they idle for _pauseTime in Paused, then
                        // Update sends them to _talkPoint.
                        if (_travelerState == TravelerState.WalkingPast)
                        {
                            _convo.StartConversation(NODE_PASSING);
                            _currentTargetPosition = _talkPoint;
                            _travelerState = TravelerState.Paused;
                            _currentWaitTime = 0;
                            _currentTraveler.animator.SetState(Anim.IDLE, false, false);
                            _cancelled = false;
                            // Returns true only on the first stop of this traveler; later calls
                            // return false.
                            if (!_travelerInspired)
                            {
                                _travelerInspired = true;
                                return true;
                            }
                        }
                        else if (_travelerState == TravelerState.LeavingTree)
                        {
                            // Stopping a leaving traveler works like stopping a passing one but
                            // uses the leaving node and never returns true.
                            _convo.StartConversation(NODE_LEAVING);
                            _currentTargetPosition = _talkPoint;
                            _travelerState = TravelerState.Paused;
                            _currentWaitTime = 0;
                            _currentTraveler.animator.SetState(Anim.IDLE, false, false);
                            _cancelled = false;
                        }
                    }
                }
                else if (_travelerState == TravelerState.WalkingToTree || _travelerState == TravelerState.TalkingToTree)
                {
                    // Interacting with a traveler at the tree while no conversation is running
                    // starts the KO node.
                    _convo.StartConversation(NODE_KO);
                }
                return false;
            }
        }

        public void Cancel()
        {
            // Cancel has an effect only during a conversation with a traveler who is paused,
            // heading to the tree or talking there.
            if (!_convo.IsConversationActive())
                return;

            if (_travelerState == TravelerState.WalkingToTree || _travelerState == TravelerState.TalkingToTree || _travelerState == TravelerState.Paused)
            {
                _convo.SkipToNode(NODE_CANCELLED, "");
                // Sends the traveler to the path end, so DoWalk despawns them on arrival.
                _currentTargetPosition = _travelerPath.GetDistanceAlongPath(1f);
                _currentTraveler.animator.SetState(Anim.WALK, false, false);
                _travelerState = TravelerState.LeavingTree;
                _cancelled = true;
            }
        }

        public void LeaveArea()
        {
            // Any running conversation is stopped before the player and camera are turned off.
            if (_convo.IsConversationActive())
            {
                _convo.StopConversation();
            }
            _player.SetActorActive(false, true);
            _camera.enabled = false;
            isAreaFocused = false;
        }



        public float AddInspiration(float amount)
        {
            // Caps the total at 100 and returns the amount actually added; for example, at 95 a
            // request of 10 adds and returns 5.
            if (_currentInspiration + amount > 100f)
                amount = 100f - _currentInspiration;
            _currentInspiration += amount;
            return amount;
        }

        public bool Inspire(out float amount, float inspireSpeed)
        {
            bool inspiring = isInspiring && _convo.IsConversationActive();
            if (!inspiring)
            {
                amount = 0;
                return false;
            }
            else
            {
                // Growth slows as the curve rises; with speed 20, a curve value of 0.5 at 50
                // inspiration and a 0.02 s frame, amount is 20 × 0.5 × 0.02 = 0.2.
                amount = inspireSpeed * (1 - _inspirationScaler.Evaluate(_currentInspiration / 100f)) * Time.deltaTime;

                if (_currentInspiration + amount > 100)
                    amount = 100 - _currentInspiration;

                _currentInspiration += amount;
                // Once the total reaches 100 the clamp makes amount 0, so the call reports false.
                return amount > 0;
            }
        }

        private void Update()
        {
            // Spawn check: the timer counts to one second, then one bag draw is made; a false draw
            // resets the timer for another second.
            if (_travelerState == TravelerState.None)
            {
                _currentWaitTime += Time.deltaTime;
                if (_currentWaitTime >= 1f)
                {
                    if (_spawnChance.Next())
                    {
                        // An existing traveler object is reused; otherwise a new one is fetched
                        // from the pool.
                        if (_currentTraveler == null)
                        {
                            _currentTraveler = _pool.GetGameActor();
                        }
                        _currentTraveler.SetPosition(_travelerPath.Evaluate(0));
                        _currentTraveler.SetFacingDirection(FacingDirection.Left, true, true, false);
                        _currentTraveler.SetActorActive(true, true);
                        _currentTraveler.animator.SetSkin(_skinMixer);
                        
                        _currentTravelerPosition = 0;
                        // New travelers start at distance 0 and walk toward the full path length.
                        _currentTargetPosition = _travelerPath.GetDistanceAlongPath(1f);

                        _currentTraveler.animator.SetState(Anim.WALK, false, false);

                        _travelerState = TravelerState.WalkingPast;
                        _travelerInspired = false;
                        // Each traveler arrives with a starting inspiration drawn from the 0–100
                        // bag.
                        _currentInspiration = _inspirationAmount.Next();

                        if (isAreaFocused)
                        {
                            _player.actorRef.LookPrimary(_currentTraveler.primaryLipsyncActor.GetLookTarget());
                        }
                    }
                    else
                    {
                        _currentWaitTime = 0;
                    }
                }
            }
            else if (travelerIsWalking)
            {
                DoWalk();
            }
            else if (_travelerState == TravelerState.Paused)
            {
                _currentWaitTime += Time.deltaTime;
                if (_currentWaitTime >= _pauseTime)
                {
                    _travelerState = TravelerState.WalkingToTree;
                    _currentTraveler.animator.SetState(Anim.WALK, false, false);
                }
            }
            else if (_travelerState == TravelerState.TalkingToTree)
            {
                DoWait();
            }
        }

        private void DoWait()
        {
            if (_convo.IsConversationActive())
            {
                // The idle timer restarts while talking, so _maximumWaitTime counts only from the
                // end of the conversation.
                _currentWaitTime = 0;
                // A traveler who reached the tree stays between _minLeaveTime and _maxLeaveTime
                // seconds of conversation time.
                _currentLeaveTime -= Time.deltaTime;
                if (_currentLeaveTime <= 0)
                {
                    _currentTargetPosition = _travelerPath.GetDistanceAlongPath(1f);
                    _currentTraveler.animator.SetState(Anim.WALK, false, false);
                    _travelerState = TravelerState.LeavingTree;
                }
            }
            else
            {
                // Without a conversation the traveler leaves after _maximumWaitTime seconds.
                _currentWaitTime += Time.deltaTime;
                if (_currentWaitTime >= _maximumWaitTime)
                {
                    _currentTargetPosition = _travelerPath.GetDistanceAlongPath(1f);
                    _currentTraveler.animator.SetState(Anim.WALK, false, false);
                    _travelerState = TravelerState.LeavingTree;
                }
            }
        }

        private void OnReachedTree()
        {
            _travelerState = TravelerState.TalkingToTree;
            _currentTraveler.SetFacingDirection(FacingDirection.Left, false, true, false);
            _currentTraveler.animator.SetState(Anim.IDLE, false, false);
            _currentWaitTime = 0;
            // Picks a fresh random talk duration for each arrival at the tree.
            _currentLeaveTime = Random.Range(_minLeaveTime, _maxLeaveTime);
        }

        

        private void DoWalk()
        {
            float prevPos = _currentTravelerPosition;
            float distanceToTarget = _currentTargetPosition - _currentTravelerPosition;
            // Within 0.01 of the target counts as arrival; a step never passes the target, so a
            // large frame step lands on it instead of overshooting back and forth.
            if(Mathf.Abs(distanceToTarget) <= .01f)
            {
                // Reaching the path end despawns the traveler and returns the area to None, which
                // restarts the spawn checks.
                if (_travelerState == TravelerState.WalkingPast || _travelerState == TravelerState.LeavingTree)
                {
                    _travelerState = TravelerState.None;
                    _currentTraveler.SetActorActive(false, true);
                    _currentTraveler = null;
                    if (isAreaFocused)
                    {
                       _player.actorRef.ResetLookPrimary();
                    }
                    return;
                }
                else if (_travelerState == TravelerState.WalkingToTree)
                {
                    OnReachedTree();
                    return;
                }
            }
            // The sign lets the traveler walk back along the path; at 8 with _talkPoint at 5, dir
            // is −1 and the traveler turns left.
            float dir = Mathf.Sign(distanceToTarget);


            _currentTravelerPosition += dir * Mathf.Min(_travelerSpeed * Time.deltaTime, Mathf.Abs(distanceToTarget));

            _currentTraveler.SetPosition(_travelerPath.EvaluateAtDistance(_currentTravelerPosition));

            // Facing follows the actual step direction, compared with the position from the
            // previous frame.
            FacingDirection d = _currentTravelerPosition > prevPos ? FacingDirection.Right : FacingDirection.Left;
            if (d != _currentTraveler.facingDirection)
            {
                _currentTraveler.SetFacingDirection(d, false, true, false);
            }



            // Fires only on the frame the traveler crosses _pointB going forward, moving a
            // focused, running conversation to the umbrella node.
            if (prevPos < _pointB && _currentTravelerPosition >= _pointB)
            {
                if (isAreaFocused && _convo.IsConversationActive())
                {
                    _convo.SkipToNode(NODE_UMBRELLA, "");
                }
            }
        }

        void IConversationListener.OnConversationEvent(Conversation conversation, Conversation.ConversationEventData eventData)
        {
            // Conversation events are ignored while this area is not the focused screen.
            if (!isAreaFocused)
                return;

            if (eventData.EventType == Conversation.ConversationEventType.Finished)
            {
            }
        }

        void IConversationListener.OnNodeEntered(int nodeID)
        {
        }

        void IConversationListener.OnNodeFinished(int nodeID)
        {
        }

        void IConversationListener.OnBranchFinished(string branchName)
        {
        }
       


        void IConversationListener.OnDisplayChoicesEvent(int nodeID, ChoiceDisplayData d)
        {
        }
    }
}
