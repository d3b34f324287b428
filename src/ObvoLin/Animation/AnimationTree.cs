/*
 * Runs a layered animation state machine stored as an asset, with one base layer plus any number
 * of extra layers, each tracking its current state and any transition in progress. SetState finds
 * the target state, routes it to the layer named by the state, takes blend data from that layer's
 * current state, enters the state, notifies bindings and stamps the update clock. UpdateTree turns
 * the time since that stamp into a delta and gives it to every layer, and each layer follows
 * eligible transitions while time remains. Initialize must run first, because layers need their
 * back reference to the tree. Save and Load persist layer states, the clock and gear slots,
 * through ISaveReference keys or ActorSaveData.
 */
using System;
using System.Collections.Generic;
using ObvoLin.DialogSystem;
using ObvoLin.TimeManagement;
using UnityEngine;
using MelvaTor.Save;
namespace ObvoLin.Animation {
    [CreateAssetMenu(menuName = "ObvoLin/Animation/AnimationTree")]
    public class AnimationTree : ScriptableObject, ISaveReference, DialogSystem.IClothingListener {
        [Serializable]
        public class AnimationRef {
            public string Name;
            public int ID;
        }
        [Serializable]
        public class AudioRef {
            public string Name;
            public int ID;
        }
        [Serializable]
        public class AnimationLayer {
            public string            Name;
            public int               ID;

            [SerializeField]
            [TreeStateProperty()]
            private int              _initState;
            
            [NonSerialized]
            private AnimationTree   _tree;
            [NonSerialized]
            private AnimationState  _currentState;
            [NonSerialized]
            private TransitionData  _currentTransition;
            [NonSerialized]
            private int             _currentStateID = -1;

            public AnimationLayer(string n, int id) {
                Name = n;
                ID = id;
            }
            public int initState {
                get { return _initState; }
            }
            public int currentStateID {
                get { return _currentStateID; }
            }
            public AnimationState currentState {
                get { return _currentState; }
            }
            public TransitionData currentTransition {
                get { return _currentTransition; }
            }
            /// <summary>
            /// Sets the back reference used by EnterState and UpdateTree and resets the ID to -1.
            /// The previous _currentState object is left in place.
            /// </summary>
            public void Init(AnimationTree t) {
                _tree               = t;
                _currentStateID     = -1;
            }
            /// <summary>
            /// s must not be null, because its NodeID is read at once. A null d means the state is
            /// entered with no blend.
            /// </summary>
            public void SetState(AnimationState s, TransitionData d) {
                _currentState       = s;
                _currentStateID     = s.NodeID;
                _currentTransition  = d;
            }
            /// <summary>
            /// Needs a current state and throws otherwise. The tree-level IsInState calls this on
            /// every layer, so every layer must have entered a state first.
            /// </summary>
            public bool     IsInState(int id) {
                return _currentState.NodeID == id;
            }
            /// <summary>
            /// Counts as active only while progress is below the duration. For example, with
            /// Duration 0.3 and CurrentDuration 0.25 this is true; after UpdateTree adds 0.1 the
            /// progress is 0.35 and the transition is cleared.
            /// </summary>
            public bool     IsInTransition() {
                return _currentTransition               != null && 
                    _currentTransition.CurrentDuration  <   _currentTransition.Duration;
            }
            public bool     IsInTransition(int toState) {
                return _currentTransition                   != null &&
                    _currentTransition.ToState              ==  toState && 
                    _currentTransition.CurrentDuration      <   _currentTransition.Duration;
            }
            public bool     IsInTransition(int toState, int fromState) {
                return _currentTransition                   != null     && 
                    _currentTransition.ToState              ==  toState && 
                    _currentTransition.FromState            ==  fromState &&
                    _currentTransition.CurrentDuration      <   _currentTransition.Duration;
            }
            /// <summary>
            /// Runs the state's own entry logic first and then informs bindings. Fast-forward and
            /// silent entries skip the bindings, and null entries in the binding list are passed
            /// over.
            /// </summary>
            public void     EnterState(bool instant, bool fastForward, bool setSilently) {
                if(_tree.DebugTrace)
                    Debug.Log(_currentState.Description);
                _currentState.EnterState();
                if(!setSilently && !fastForward)
                    for(int i =0;i < _tree._currentBindings.Count; i ++) {
                        if(_tree._currentBindings[i] != null) {
                            _tree._currentBindings[i].StateEntered(_currentState, _currentTransition, instant);
                        }
                    }
                // A transition with zero or negative duration is reported to bindings once and
                // then dropped, so it never shows up as in progress.
                if(_currentTransition != null && _currentTransition.Duration <= 0f)
                    _currentTransition = null;
            }

            #region UpdateState

            /// <summary>
            /// Spends delta in a loop. Each pass advances the transition, lets the state consume
            /// time, and may follow a transition. The leftover time then goes to the next state, so
            /// one large delta can chain through several states.
            /// </summary>
            public void     UpdateTree(bool fastForward, float delta, bool bound) {
                if(currentState == null)
                    return;
                while(true) {
                    // Also ends the loop when UpdateState has used up all the time passed on after
                    // a transition.
                    if(delta <= 0f)
                        return;
                    if(_currentTransition != null) {
                        // The transition advances by the full delta, before the state has consumed
                        // any of it.
                        _currentTransition.CurrentDuration          +=  delta;
                        if(_currentTransition.CurrentDuration       >=  _currentTransition.Duration) {
                            _currentTransition                      =   null;
                        }
                    }
                    bool transitioned = false;
                    // UpdateState writes the unused time back into delta. When it returns true,
                    // any transition whose check type is not Never is eligible.
                    if(currentState.UpdateState(delta, out delta, bound)) {
                        // A self-transition with a matching check type takes precedence. If it is
                        // set but its type does not match, the ordinary transition list is scanned
                        // instead.
                        if(currentState.transitionToSelf && 
                            currentState.selfTransition.conditionCheckType != AnimationTransition.ConditionCheckType.Never) {
                            if(currentState.selfTransition.canEnter()) {
                                _tree.SetState(currentState.NodeID, false, fastForward);
                                transitioned = true;
                            }
                        }
                        else
                            for(int i = 0;i < currentState.Transitions.Count; i ++) {
                                if(currentState.Transitions[i].conditionCheckType == AnimationTransition.ConditionCheckType.Never)
                                    continue;
                                if(currentState.Transitions[i].canEnter()) {
                                    // SetState works on the layer that owns the target state and
                                    // restamps the tree's _lastUpdated.
                                    _tree.SetState(currentState.Transitions[i].NodeID, false, fastForward);
                                    transitioned = true;
                                    break;
                                }
                            }
                    }
                    else {
                        // When UpdateState returns false, only transitions marked Always are
                        // considered.
                        if(currentState.transitionToSelf && 
                            currentState.selfTransition.conditionCheckType == AnimationTransition.ConditionCheckType.Always) {
                            if(currentState.selfTransition.canEnter()) {
                                _tree.SetState(currentState.NodeID, false, fastForward);
                                transitioned = true;
                            }
                        }
                        else
                            for(int i = 0;i < currentState.Transitions.Count; i ++) {
                                if(currentState.Transitions[i].conditionCheckType != AnimationTransition.ConditionCheckType.Always)
                                    continue;
                                if(currentState.Transitions[i].canEnter()) {
                                    _tree.SetState(currentState.Transitions[i].NodeID, false, fastForward);
                                    transitioned = true;
                                    break;
                                }
                            }
                    }
                    // Without a transition there is no new state to spend the remaining delta on.
                    if(!transitioned)
                        break;
                }
            }

            #endregion
        }
        [SerializeField]
        protected SerializedGUID _GUID = new SerializedGUID();

        public SerializedGUID guid { get { return _GUID; } }

        /// <summary>
        /// A ScriptableObject has no GameObject, so the save reference reports none.
        /// </summary>
        GameObject MelvaTor.Save.ISaveReference.gameObject { get { return null; } }

        [SerializeField]
        private bool _saveSelf = false;
        [NonSerialized]
        private bool _hasChanged = false;

        public List<AnimationState> States;

        [NonSerialized]
        private float _lastUpdated = 0f;

        public float lastUpdated { get { return _lastUpdated; } }

        [NonSerialized]
        private AnimationState      _lastActiveState = null;
        [SerializeField]
        private AnimationRef[]      _animations = new AnimationRef[0];

        public AnimationRef[]   animations { get { return _animations; } }

        [SerializeField]
        private AudioRef[]      _audio = new AudioRef[0];

        public AudioRef[]   audio { get { return _audio; } }

        [NonSerialized]
        private AnimationLayer  _baseLayer = new AnimationLayer("Base", 0);

        public AnimationLayer   baseLayer { get { return _baseLayer; } }

        [SerializeField]
        private AnimationLayer[] _animationLayers = new AnimationLayer[0];

        public AnimationLayer[]  animationLayers { get { return _animationLayers; } }

        /// <summary>
        /// When set, each state entry logs the state's Description.
        /// </summary>
        public bool DebugTrace;

        [SerializeField]
        [TreeStateProperty()]
        private int             _initState;

        //Movement collections - different groups of movements that can be applied to any one character
        [SerializeField]
        private List<AnimationTreeMovementCollection> _movementMaps = new List<AnimationTreeMovementCollection>();
        [SerializeField]
        private AnimationTreeMovementCollection _defaultMovement;

        public AnimationTreeMovementCollection defaultMovement {
            get { return _defaultMovement; }
        }
        /// <summary>
        /// An empty hint returns the default collection, as does a name with no match. For example,
        /// a hint absent from _movementMaps returns _defaultMovement. If names repeat, the first
        /// match in the list wins.
        /// </summary>
        public AnimationTreeMovementCollection GetMovementMap(string hint) {
            if(string.IsNullOrEmpty(hint))
                return _defaultMovement;
            AnimationTreeMovementCollection c = _movementMaps.Find((AnimationTreeMovementCollection item) => {
                return item.collectionName == hint;
            });
            return c != null ? c : _defaultMovement;
        }
        [NonSerialized]
        private bool    _initialized;

        [NonSerialized]
        private List<IAnimationTreeBinding>     _currentBindings = new List<IAnimationTreeBinding>();

        public List<IAnimationTreeBinding>  currentBinding { get { return _currentBindings; } }

        [SerializeField]
        private Gear _gear;
        public Gear gear { get { return _gear; } }

        private void OnEnable() {
            // Registers the asset's GUID each time Unity enables the asset.
            _GUID.AddGUID(this);
        }
        /// <summary>
        /// The base layer is checked first, then each extra layer. It is true if any layer's
        /// current state has the ID.
        /// </summary>
        public bool     IsInState(int state) {
            if(_baseLayer.IsInState(state))
                return true;
            for(int i = 0;i < _animationLayers.Length; i ++) {
                if(_animationLayers[i].IsInState(state))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// True if any layer has a transition whose progress is still below its duration.
        /// </summary>
        public bool     IsInTransition() {
            if(_baseLayer.IsInTransition())
                return true;
            for(int i = 0;i < _animationLayers.Length; i ++) {
                if(_animationLayers[i].IsInTransition()) {
                    return true;
                }
            }
            return false;
        }
        public bool     IsInTransition(int toState) {
            if(_baseLayer.IsInTransition(toState))
                return true;
            for(int i = 0;i < _animationLayers.Length; i ++) {
                if(_animationLayers[i].IsInTransition(toState)) {
                    return true;
                }
            }
            return false;
        }
        public bool IsInTransition(int toState, int fromState) {
            if(_baseLayer.IsInTransition(toState, fromState))
                return true;
            for(int i = 0;i < _animationLayers.Length; i ++) {
                if(_animationLayers[i].IsInTransition(toState, fromState)) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns null for an unknown ID. SetState then fails at l.currentStateID, so each state's
        /// animationLayer must name an existing layer.
        /// </summary>
        private AnimationLayer GetAnimationLayer(int id) {
            if(id == 0)
                return baseLayer;
            for(int i = 0;i < animationLayers.Length; i ++) {
                if(animationLayers[i].ID == id)
                    return animationLayers[i];
            }
            return null;
        }
        /// <summary>
        /// instant is passed to bindings. fastForward and setSilently both suppress binding
        /// notification, and so does setUpdateTime. updateTime is a TimeManager.currentTimeReal
        /// stamp used to backdate the clock.
        /// </summary>
        public void SetState(int id, bool instant = false, bool fastForward = false, bool setSilently = false, bool setUpdateTime = false, float updateTime = 0f) {
            if(!_initialized)
                Initialize();
            // An ID with no matching state is ignored.
            AnimationState s = GetStateRuntime(id);
            if(s == null)
                return;
            AnimationLayer l = GetAnimationLayer(s.animationLayer);

            bool    isCurrent = l.currentStateID == id;
            TransitionData d = null;
            // When the layer has no current state, d stays null, so the first entry has no blend.
            if(l.currentState != null) {
                d = l.currentState.GetTransitionData(s);
            }
            // Asking again for the current state does nothing, unless that state supplies
            // transition data toward itself.
            if(isCurrent && d == null)
                return;
            l.SetState(s, d);
            // The base layer compares against the tree's _initState. Other layers compare against
            // their own.
            if(id != (l == _baseLayer ? _initState : l.initState))
                _hasChanged                     =   true;
            // Saves before entering the state, so the new state ID is what gets written.
            SaveSelf();
            l.EnterState(instant, fastForward, setSilently || setUpdateTime);
            if(setUpdateTime) {
                // Backdates the clock by the real time since updateTime. For example, with
                // timeSinceLevelLoad 50, currentTimeReal 1000 and updateTime 990, _lastUpdated
                // becomes 40, and the next UpdateTree at 50 passes a delta of 10.
                _lastUpdated = TimeManager.timeSinceLevelLoad - (TimeManager.currentTimeReal - updateTime);
            }
            else
                _lastUpdated = TimeManager.timeSinceLevelLoad;
        }

        public void UpdateTree(bool fastForward = false) {
            // Computed once, so every layer gets the same delta even though SetState calls inside
            // the layers restamp _lastUpdated.
            float d = TimeManager.timeSinceLevelLoad - _lastUpdated;
            bool    bound = HasAnyBindings();
            _baseLayer.UpdateTree(fastForward, d, bound);
            for(int i = 0;i < _animationLayers.Length; i ++)
                _animationLayers[i].UpdateTree(fastForward, d, bound);
            // Overwrites any stamp set by transitions during this update.
            _lastUpdated = TimeManager.timeSinceLevelLoad;
        }
        /// <summary>
        /// Removing before adding moves an existing binding to the end, so it is never held twice.
        /// </summary>
        public void Bind(IAnimationTreeBinding b) {
            _currentBindings.Remove(b);
            _currentBindings.Add(b);
        }
        public void Unbind(IAnimationTreeBinding b) {
            _currentBindings.Remove(b);
        }
        public bool     HasAnyBindings() {
            return _currentBindings.Count > 0;
        }
        /// <summary>
        /// GetState returns null for an unknown ID, so the state must exist in States.
        /// </summary>
        public void     OnBindingAnimationComplete(IAnimationTreeBinding b, int state) {
            GetState(state).MarkFinished();
        }

        /// <summary>
        /// Linear search that returns the first state with the ID, or null.
        /// </summary>
        public AnimationState       GetStateRuntime(int id) {
            for(int i = 0; i < States.Count; i ++) {
                if(States[i].NodeID == id)
                    return States[i];
            }
            return null;
        }

        /// <summary>
        /// The order matters. Validate guarantees a non-null States list before the states are
        /// initialized, and the layers get their tree reference before anything can enter a state.
        /// force runs it all again, including gear.AddListener.
        /// </summary>
        public void     Initialize(bool force = false) {
            if(_initialized && !force)
                return;
            _hasChanged         =   false;
            Validate();
            _baseLayer.Init(this);
            for(int i = 0;i < _animationLayers.Length; i ++) {
                _animationLayers[i].Init(this);
            }
            for(int i = 0; i < States.Count; i ++) {
                States[i].Init(this);
            }
            if(gear)
                gear.AddListener(this);
            _initialized        =   true;
        }
        /// <summary>
        /// Enters the base initial state and then each layer's initial state, all instantly. Each
        /// SetState routes to the layer that owns the state, not to the loop's layer.
        /// </summary>
        public void     ResetTree() {
            _hasChanged         =   false;
            Initialize();
            SetState(_initState, true);
            for(int i = 0;i < _animationLayers.Length; i ++) {
                SetState(_animationLayers[i].initState, true);
            }
        }
        #region Generated State Management
        private bool    IsStateIDReserved(int id) {
            for(int i = 0; i < States.Count; i ++) {
                if(States[i].NodeID == id)
                    return true;
            }
            return false;
        }
        public void OnCreated(int id) {
        }
        /// <summary>
        /// Returns the lowest non-negative ID not yet used, so gaps are reused. For example, with
        /// IDs 0, 1 and 3 in use it returns 2.
        /// </summary>
        public int      GetNextAvailableStateID() {
            int id = 0;
            while(IsStateIDReserved(id)) {
                id ++;
            }
            return id;
        }
        #endregion
        #region Generated Animation Map
        public bool     IsAnimationIDReserved(int id) {
            for(int i = 0; i < _animations.Length; i ++) {
                if(_animations[i].ID == id)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Lowest unused non-negative animation ID, found the same way as state IDs.
        /// </summary>
        public int      GetNextAvailableAnimationID() {
            int id = 0;
            while(IsAnimationIDReserved(id)) {
                id ++;
            }
            return id;
        }
        #endregion
        #region Generated Audio Map
        public bool     IsAudioIDReserved(int id) {
            for(int i = 0; i < _audio.Length; i ++) {
                if(_audio[i].ID == id)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Lowest unused non-negative audio ID, found the same way as state IDs.
        /// </summary>
        public int      GetNextAvailableAudioID() {
            int id = 0;
            while(IsAudioIDReserved(id)) {
                id ++;
            }
            return id;
        }
        #endregion
        #region Animation Layer Functions

        private bool    IsAnimationLayerIDReserved(int id) {
            for(int i = 0; i < _animationLayers.Length; i ++) {
                if(_animationLayers[i].ID == id)
                    return true;
            }
            return false;
        }
        public int      GetNextAvailableAnimationLayerID() {
            // Searches upward from 1 for the lowest unused layer ID.
            int id = 1; //Note, 0 is reserved for base layer
            while(IsAnimationLayerIDReserved(id)) {
                id ++;
            }
            return id;
        }

        #endregion

        public int      GetLastActiveStateID() {
            return _lastActiveState != null ? _lastActiveState.NodeID : -1;
        }

        private bool GetNextState(AnimationState e, out AnimationState ne) {
            if(e.Transitions.Count <= 0) {
                ne = null;
                return false;
            }
            uint p = 0;
            ne = null;
            for(int i = 0; i < e.Transitions.Count; i ++) {
                if(e.Transitions[i].Priority >= p && e.Transitions[i].canEnter()) {
                    ne = e.Transitions[i].GetTarget();
                    p = e.Transitions[i].Priority;
                }
            }
            return ne != null;
        }
        /// <summary>
        /// Forwards to gear and does nothing when none is assigned.
        /// </summary>
        public void ApplyClothing(ObvoLin.DialogSystem.Clothing c, int slotID, bool doEvent) {
            if(!gear) {
                return;
            }
            gear.ApplyClothing(c, slotID, doEvent);
        }
        /// <summary>
        /// Relays a gear change to every binding in list order. Unlike EnterState, this loop does
        /// not skip null entries.
        /// </summary>
        void ObvoLin.DialogSystem.IClothingListener.OnClothingApplied(InventoryClothingSlot slot, ObvoLin.DialogSystem.Clothing d, ClothingSlotAction action) {
            for(int i = 0; i < _currentBindings.Count; i ++) {
                _currentBindings[i].ClothingWasApplied(slot, d, action);
            }
        }
        
        public bool IsWearingClothing(ObvoLin.DialogSystem.Clothing c) {
            if(!gear)
                return false;
            return gear.IsWearingClothing(c);
        }

        public void ClearClothing(bool doEvent) {
            if(!gear) {
                return;
            }
            gear.ClearClothing(doEvent);
        }
        /// <summary>
        /// Returns -1 when the state is not in States.
        /// </summary>
        public int      GetStateIndex(AnimationState n) {
            return States.IndexOf(n);
        }
        public AnimationState   GetState(int nodeID) {
            for(int i = 0; i < States.Count; i ++) {
                if(States[i].NodeID == nodeID)
                    return States[i];
            }
            return null;
        }
        /// <summary>
        /// Find gives null when no state matches, and IndexOf then returns -1 unless States holds
        /// null entries.
        /// </summary>
        public int GetStateIndexByID(int nodeId) {
            return States.IndexOf(States.Find((AnimationState item) => { return item.NodeID == nodeId; }));
        }
        /// <summary>
        /// Returns "&lt;None&gt;" when States is null or no state has the ID.
        /// </summary>
        public string   GetStateName(int nodeID) {
            if(States == null)
                return "<None>";
            for(int i = 0; i < States.Count; i ++) {
                if(States[i].NodeID == nodeID)
                    return States[i].Description;
            }
            return "<None>";
        }
        /// <summary>
        /// ID 0 always gives the base layer's name, "Base". Unknown IDs give "&lt;None&gt;".
        /// </summary>
        public string   GetLayerName(int layerID) {
            if(layerID == 0)
                return baseLayer.Name;
            if(_animationLayers == null)
                return "<None>";
            for(int i = 0;i < _animationLayers.Length; i ++) {
                if(_animationLayers[i].ID == layerID)
                    return _animationLayers[i].Name;
            }
            return "<None>";
        }

        public string   GetAnimationName(int anim) {
            if(_animations == null)
                return "<None>";
            for(int i = 0; i < _animations.Length; i ++) {
                if(_animations[i].ID == anim)
                    return _animations[i].Name;
            }
            return "<None>";
        }
        public string GetAudioName(int anim) {
            if(_audio == null)
                return "<None>";
            for(int i = 0; i < _audio.Length; i ++) {
                if(_audio[i].ID == anim)
                    return _audio[i].Name;
            }
            return "<None>";
        }

        /// <summary>
        /// Replaces a null States with an empty list, so the loops elsewhere can rely on it being
        /// present, then lets each state check itself against this tree.
        /// </summary>
        public void Validate() {
            if(States == null) {
                States = new List<AnimationState>();
            }
            for(int i = 0; i < States.Count;i ++) {
                States[i].Validate(this);
            }
        }

        /// <summary>
        /// Writes only when self-saving is enabled and a layer has left its initial state.
        /// </summary>
        private void SaveSelf() {
            if(!_saveSelf)
                return;
            if(!_hasChanged)
                return;
            this.Save(this);
        }
        /// <summary>
        /// Key layout: int 0 holds the base state, ints 1..n the extra layers, and float 0 the real
        /// time. Int n + 1 holds the gear slot count, followed by slot/item pairs. For example,
        /// with two extra layers the count is at 3 and the pairs at 4,5 then 6,7.
        /// </summary>
        public void     Save(ISaveReference r) {
            r.SetIntValue(0, _baseLayer.currentStateID);
            for(int i = 0;i < _animationLayers.Length;i ++) {
                r.SetIntValue(i + 1, _animationLayers[i].currentStateID);
            }
            r.SetFloatValue(0, TimeManager.currentTimeReal);
            int key = _animationLayers.Length + 1;
            List<ObvoLin.DialogSystem.ClothingSlotSaveData> gearData = gear ? gear.Save() : null;
            r.SetIntValue(key, gearData != null ? gearData.Count : 0);
            if(gearData != null) {
                for(int i = 0;i < gearData.Count; i ++) {
                    r.SetIntValue(key + 1, gearData[i].SlotType);
                    r.SetIntValue(key + 2, gearData[i].ItemID);
                    // Moves the base key past the pair just written, so the next pair lands at the
                    // next two keys.
                    key += 2;
                }
            }
        }
        public void     SaveToOther(ISaveReference other) {

        }
        /// <summary>
        /// Does nothing unless self-saving is enabled.
        /// </summary>
        public void     LoadSelf() {
            if(!_saveSelf)
                return;
            Load(this);
        }
        /// <summary>
        /// Missing keys fall back to the initial states. States are entered instantly and silently
        /// with no transition, so bindings are not told. Initialize must have run, and every saved
        /// ID must still exist, because GetState's null would throw in the layer's SetState.
        /// </summary>
        public void     Load(ISaveReference r) {
            int     state   = r.GetIntValue(0, _initState);
            _baseLayer.SetState(GetState(state), null);
            _baseLayer.EnterState(true, false, true);
            for(int i = 0;i < _animationLayers.Length;i ++) {
                state                                   = r.GetIntValue(i + 1, _animationLayers[i].initState);
                _animationLayers[i].SetState(GetState(state), null);
                _animationLayers[i].EnterState(true, false, true);
            }
            // The stored float is the real time written by Save. As with SetState's updateTime, the
            // update clock is backdated by the real time elapsed since then; a missing value adds none.
            _lastUpdated            =   TimeManager.timeSinceLevelLoad - (TimeManager.currentTimeReal - r.GetFloatValue(0, TimeManager.currentTimeReal));
            
            if(gear) {
                // Mirrors Save's layout: count at n + 1, then pairs. A missing pair value becomes
                // -1.
                int key = _animationLayers.Length + 1;
                int count = r.GetIntValue(key, 0);
                List<ObvoLin.DialogSystem.ClothingSlotSaveData> data = new List<ObvoLin.DialogSystem.ClothingSlotSaveData>();
                for(int i = 0;i < count; i ++) {
                    ObvoLin.DialogSystem.ClothingSlotSaveData d = new ObvoLin.DialogSystem.ClothingSlotSaveData();
                    d.SlotType = r.GetIntValue(key + 1, -1);
                    d.ItemID = r.GetIntValue(key + 2, -1);
                    data.Add(d);
                    key += 2;
                }
                gear.Load(data);
            }
        }
        public void LoadFromOther(ISaveReference other) {

        }

        /// <summary>
        /// Adds one entry per layer, base first with ID 0. Each entry records the layer ID, its
        /// state ID and the state's local playback time, or 0 when the layer has no state.
        /// </summary>
        public void Save(ref ObvoLin.DialogSystem.ActorSaveData d) {
            d.T.Add(new AnimationTreeSaveData() {
                I = 0, S = _baseLayer.currentStateID, D = _baseLayer.currentState != null ? _baseLayer.currentState.currentLocalTime : 0f
            });
            for(int i = 0;i < _animationLayers.Length; i ++) {
                d.T.Add(new AnimationTreeSaveData() {
                    I = _animationLayers[i].ID, S = _animationLayers[i].currentStateID, D = _animationLayers[i].currentState != null ? _animationLayers[i].currentState.currentLocalTime : 0f
                });
            }
            if(gear)
                d.C = gear.Save();
        }

        /// <summary>
        /// Re-enters each saved state instantly and silently. It then advances the state by its
        /// saved local time, without bindings, to restore the playback position. The entry's layer
        /// ID is used only to read the state back, and it must name an existing layer.
        /// </summary>
        public void Load(ref ObvoLin.DialogSystem.ActorSaveData d) {
            for(int i = 0;i < d.T.Count; i ++) {
                AnimationLayer layer = GetAnimationLayer(d.T[i].I);
                SetState(d.T[i].S, true, false, true);
                if(layer.currentState != null) {
                    layer.currentState.UpdateState(d.T[i].D, out float _, false);
                }
            }
            if(gear != null)
                gear.Load(d.C);
        }
    }
    [System.Serializable]
    public class AnimationTreeSaveData {
        public int I;
        public int S;
        public float D;
    }
    [Serializable]
    public class AnimationTreeMovementCollection {
        [SerializeField]
        private string _collectionName;
        public string collectionName { get { return _collectionName; } }
        [SerializeField]
        [TreeStateProperty()]
        private int _idle;
        public int idle { get { return _idle; } }
        [SerializeField]
        [TreeStateProperty()]
        private int _walk;
        public int walk { get { return _walk; } }
        [SerializeField]
        [TreeStateProperty()]
        private int _run;
        public int run { get { return _run; } }
        [SerializeField]
        [TreeStateProperty()]
        private int _sprint;
        public int sprint { get { return _sprint; } }
        [SerializeField]
        [TreeStateProperty()]
        private int _sliding;
        public int sliding { get { return _sliding; } }
        [SerializeField]
        [TreeStateProperty()]
        private int _jumpUp;
        public int jumpUp { get { return _jumpUp; } }
        [SerializeField]
        [TreeStateProperty()]
        private int _doubleJump;
        public int doubleJump { get { return _doubleJump; } }
        [SerializeField]
        [TreeStateProperty()]
        private int _falling;
        public int falling { get { return _falling; } }
        [SerializeField]
        [TreeStateProperty()]
        private int _firstStep;
        public int firstStep { get { return _firstStep; } }
        [SerializeField]
        [TreeStateProperty()]
        private int _land;
        public int land { get { return _land; } }
        [SerializeField]
        [TreeStateProperty()]
        private int _dash;
        public int dash { get { return _dash; } }
    }
}
