using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

using ObvoLin.Audio;

namespace ObvoLin.DialogSystem {

    /// <summary>
    /// Dialog data asset holding nodes, choices, skip presets and participants, plus runtime state
    /// fields that are never serialized and live only for the session.
    /// </summary>
    public class Conversation : ScriptableObject {

        [SerializeField] private string m_conversationName = default;
        [SerializeField] private bool _instantiate = default;
        [SerializeField] private bool _saveSimStatus = true;

        [SerializeField] private int m_conversationID;

        /// <summary>
        /// The display nodes that make up this conversation.
        /// </summary>
        public List<ConversationNode> Nodes;

        /// <summary>
        /// The configurations available for skipping parts of this conversation.
        /// </summary>
        [SerializeField, HideInInspector] private List<SkipConfigurations> m_skipConfigs;

        /// <summary>
        /// The playback configurations available for a choice.
        /// </summary>
        [SerializeField] private List<DialogChoiceConfiguration> m_choiceConfigurations;

        [NonSerialized] private bool _conversationStarted = false;
        [NonSerialized] private bool _conversationEverStarted = false;

        /// <summary>
        /// Recomputed by Validate as the largest NodeID, or -1 when there are no nodes; the save
        /// methods size their bit arrays from it and skip saving while it is negative.
        /// </summary>
        private int _highestNodeID = -1;

        /// <summary>
        /// The node to jump to when the conversation is first started.
        /// </summary>
        [HideInInspector, SerializeField] private int m_initNode = -1;

        /// <summary>
        /// The node to jump to when the conversation is aborted.
        /// </summary>
        [HideInInspector, SerializeField] private int _abortNode = -1;

        /// <summary>
        /// Actors who are listed as participants in this conversation.
        /// </summary>
        [SerializeField] private List<Participant> _allParticipants = null;

        /// <summary>
        /// Actors who are currently in the conversation.
        /// </summary>
        [NonSerialized] private List<DialogActor> m_currentParticipants = new List<DialogActor>();

        [NonSerialized] private DialogChoiceConfiguration m_defaultChoiceConfig;

        /// <summary>
        /// The available dialog choices for this conversation.
        /// </summary>
        [SerializeField] private List<DialogChoice> _dialogChoices = new List<DialogChoice>();

        /// <summary>
        /// If the player is currently in this conversation.
        /// </summary>
        [NonSerialized] private bool m_playerInConversation = false;

        /// <summary>
        /// Listeners removed during event dispatch go into _listenersToRemove and are dropped only
        /// after the loop ends, so the list is never shrunk while it is being indexed.
        /// </summary>
        [NonSerialized] private List<IConversationListener> m_listeners = new List<IConversationListener>();
        [NonSerialized] private List<IConversationListener> _listenersToRemove = new List<IConversationListener>();
        [NonSerialized] private bool _sendingEvents = false;

        /// <summary>
        /// The name of this conversation.
        /// </summary>
        public string conversationName {
            get { return m_conversationName; }
        }

        /// <summary>
        /// If a copy of this convesrsation should be created when initialized.
        /// </summary>
        public bool instantiate {
            get { return _instantiate; }
        }

        /// <summary>
        /// If this conversation should have the simulaiton status of its nodes saved.
        /// </summary>
        public bool saveSimStatus {
            get { return _saveSimStatus; }
        }

        /// <summary>
        /// If the conversation is currently running.
        /// </summary>
        public bool conversationStarted {
            get { return _conversationStarted; }
        }
        public bool conversationEverStarted {
            get { return _conversationEverStarted; }
        }

        /// <summary>
        /// Get the unique ID of the conversation.
        /// </summary>
        public int conversationID {
            get { return m_conversationID; }
        }

        /// <summary>
        /// Get the initial node.
        /// </summary>
        public int initNode {
            get { return m_initNode; }
        }

        /// <summary>
        /// Get the abort node.
        /// </summary>
        public int abortNode {
            get { return _abortNode; }
        }

        /// <summary>
        /// Get all the participants of this conversation.
        /// </summary>
        public List<Participant> allParticipants {
            get { return _allParticipants; }
        }

        /// <summary>
        /// Get which actors are currently participating in this conversation.
        /// </summary>
        public List<DialogActor> currentParticipants {
            get { return m_currentParticipants; }
        }

        /// <summary>
        /// Get the configurations available for skipping parts of this conversation.
        /// </summary>
        public List<SkipConfigurations> skipConfigs {
            get { return m_skipConfigs; }
        }

        /// <summary>
        /// Get the choice playback configurations.
        /// </summary>
        public List<DialogChoiceConfiguration> choiceConfigurations {
            get { return m_choiceConfigurations; }
        }

        public List<DialogChoice> dialogChoices {
            get { return _dialogChoices; }
        }

        /// <summary>
        /// If the player is participating in this conversation.
        /// </summary>
        public bool playerInConversation {
            get { return m_playerInConversation; }
        }

        [Serializable]
        public class Participant {
            public DialogActor Actor;
            public bool AutoJoin;

            public Participant(DialogActor actor = null, bool autoJoin = true) {
                Actor = actor;
                AutoJoin = autoJoin;
            }
        }


        /// <summary>
        /// Check is a player is going to join the conversation.
        /// </summary>
        /// <param name="a">Extra actors being added to the conversation.</param>
        /// <returns>Player will join.</returns>
        public bool WillPlayerJoin(ref List<DialogActor> a) {
            // A null or empty list means no extra actors, so the answer depends only on
            // auto-joining participants marked as player; otherwise only the given list is
            // checked.
            if(a is null || a.Count == 0)
                return allParticipants.Find(item => item.Actor.isPlayer && item.AutoJoin) != null;
            return a.Find(item => item.isPlayer) != null;
        }

        /// <summary>
        /// Get a list of all the participants that are going to automatically join the conversation.
        /// </summary>
        /// <returns>Participants.</returns>
        public List<DialogActor> GetParticipantsAutoJoin() {
            List<DialogActor> actors = new List<DialogActor>();
            // Only participants with AutoJoin set are returned; the list stays in the same order
            // as allParticipants.
            List<Participant> participantsList = allParticipants.FindAll(item => item.AutoJoin);
            for(int i = 0; i < participantsList.Count; i++)
                actors.Add(participantsList[i].Actor);
            return actors;
        }

        /// <summary>
        /// Clear the list of who is currently in the conversation.
        /// </summary>
        public void ClearParticipants() {
            m_currentParticipants.Clear();
            m_playerInConversation = false;
        }

        /// <summary>
        /// Add actors to the current participants list.
        /// </summary>
        /// <param name="p">Actors to add.</param>
        public void AddParticipants(List<DialogActor> p) {
            if(p != null) {
                for(int i = 0; i < p.Count; i++)
                    AddParticipant(p[i]);
            }
        }

        /// <summary>
        /// Add an actor to the current participants list.
        /// </summary>
        /// <param name="p">Actor to add.</param>
        public void AddParticipant(DialogActor p) {
            // Removing before adding keeps each actor at most once and moves a re-added actor to
            // the end of the list.
            m_currentParticipants.Remove(p);
            m_currentParticipants.Add(p);
            if(p.isPlayer)
                m_playerInConversation = true;
        }

        /// <summary>
        /// Remove an actor from the current participants list.
        /// </summary>
        /// <param name="p">Actor to remove.</param>
        public void RemoveParticipant(DialogActor p) {
            // Removing any player actor clears the flag even if another player actor is still
            // listed.
            m_currentParticipants.Remove(p);
            if(p.isPlayer)
                m_playerInConversation = false;
        }

        /// <summary>
        /// Get the entry in the skip configurations that is associated with a given ID.
        /// </summary>
        /// <param name="id">An ID associated with an entry.</param>
        /// <returns>Entry exists.</returns>
        public bool IsSkipPresetValid(int id) {
            // Unlike IsChoiceSettingPresetValid, this has no null check, so m_skipConfigs must
            // already exist.
            return m_skipConfigs.Find(item => item.configID == id) != null;
        }

        /// <summary>
        /// Get the skip configuration preset associated with a given ID.
        /// </summary>
        /// <param name="id">An ID associated with an entry.</param>
        /// <returns>Skip configuration.</returns>
        public SkipConfigurations GetSkipPreset(int id) {
            return m_skipConfigs.Find(item => item.configID == id);
        }

        /// <summary>
        /// Check if a choice setting exists with a given ID.
        /// </summary>
        /// <param name="choiceID">Choice settigs ID.</param>
        /// <returns>Preset exists.</returns>
        public bool IsChoiceSettingPresetValid(int choiceID) {
            // A missing configuration list counts as no preset rather than an error.
            if(m_choiceConfigurations is null)
                return false;
            for(int i = 0; i < m_choiceConfigurations.Count; i++) {
                if(m_choiceConfigurations[i].configID == choiceID)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Get a chocie settings preset associated with a given ID.
        /// </summary>
        /// <param name="choiceID">Choice setting ID.</param>
        /// <returns>Choice setting.</returns>
        public DialogChoiceConfiguration GetChoiceSettingPreset(int choiceID) {
            return m_choiceConfigurations.Find(item => item.configID == choiceID);
        }

        public DialogChoice GetChoicePreset(int choiceID) {
            return _dialogChoices.Find(item => item.configID == choiceID);
        }

        /// <summary>
        /// The type of conversation event that is being sent.
        /// </summary>
        public enum ConversationEventType {
            /// <summary>
            /// A conversation is starting.
            /// </summary>
            Started,
            /// <summary>
            /// A conversation is stopping.
            /// </summary>
            Stopped,
            /// <summary>
            /// A conversation reached an end node.
            /// </summary>
            Finished,
            /// <summary>
            /// A custom event is being sent.
            /// </summary>
            CustomEvent,

            Interact,
            InteractItem,
            LeaveConversation,
            GiveItem,
            RemoveItem
        }

        /// <summary>
        /// The start options available for a conversation.
        /// </summary>
        public enum StartType {
            /// <summary>
            /// Start the conversation.
            /// </summary>
            Start,
            /// <summary>
            /// Join an already running conversation.
            /// </summary>
            Join,
            /// <summary>
            /// If conversation is not running start it, otherwise goto its entry node.
            /// </summary>
            StartOrGotoEntry,
            /// <summary>
            /// If conversation is not running start it, otherwise join.
            /// </summary>
            StartOrJoin,
            /// <summary>
            /// If the conversation is not running start, otherwise goto it abort node.
            /// </summary>
            StartOrGotoAbort
        }

        /// <summary>
        /// Data to send when a conversation event is sent.
        /// </summary>
        [Serializable]
        public struct ConversationEventData {
            public int NodeID;
            public ConversationEventType EventType;
            public string StringData;
            public bool BoolData;
        }

        /// <summary>
        /// If the conversation should skip to a node or go to a branch.
        /// </summary>
        public enum NodeSkipType {
            SkipToNode,
            SkipOrStartBranch,
        }

        public enum TextReplacementResult {
            AudioFileNotFound,
            TextIsEqual,
            Success,
        }

        /// <summary>
        /// Add a listener to receive conversation events.
        /// </summary>
        /// <param name="l">Conversation listener.</param>
        public void AddListener(IConversationListener l) {
            // Remove then Add keeps a listener from being registered twice, so it gets each event
            // once.
            m_listeners.Remove(l);
            m_listeners.Add(l);
        }

        /// <summary>
        /// Remove a conversation listener.
        /// </summary>
        /// <param name="l">Conversation listener.</param>
        public void RemoveListener(IConversationListener l) {
            // During dispatch the removal is deferred, because removing from m_listeners would
            // shift indices and skip the next listener.
            if(_sendingEvents) {
                _listenersToRemove.Add(l);
            }
            else {
                m_listeners.Remove(l);
            }
        }

        public void OnConversationStart() {
            // Sets both flags: the current-run flag and the ever-started flag that decides whether
            // permanent status is saved.
            _conversationStarted = _conversationEverStarted = true;
        }

        /// <summary>
        /// Send a conversation event to all conversation listeners.
        /// </summary>
        /// <param name="eventData">Conversation event data.</param>
        public void SendConversationEvent(ConversationEventData eventData) {
            // While this flag is set, RemoveListener only queues removals; they are applied after
            // every listener has been called.
            _sendingEvents = true;
            for(int i = 0; i < m_listeners.Count; i++) {
                m_listeners[i].OnConversationEvent(this, eventData);
            }
            for(int i = 0; i < _listenersToRemove.Count; i++) {
                m_listeners.Remove(_listenersToRemove[i]);
            }

            _listenersToRemove.Clear();
            _sendingEvents = false;
        }

        /// <summary>
        /// Send a node enetered event to all conversation listeners.
        /// </summary>
        /// <param name="nodeID">ID of the node that was entered.</param>
        public void SendNodeEnteredEvent(int nodeID) {
            _sendingEvents = true;
            for(int i = 0; i < m_listeners.Count; i++) {
                m_listeners[i].OnNodeEntered(nodeID);
            }
            for(int i = 0; i < _listenersToRemove.Count; i++) {
                m_listeners.Remove(_listenersToRemove[i]);
            }
            _listenersToRemove.Clear();
            _sendingEvents = false;
        }

        /// <summary>
        /// Send a node finished event to all conversation listeners.
        /// </summary>
        /// <param name="nodeID">ID of the node that was finished.</param>
        public void SendNodeFinishedEvent(int nodeID) {
            _sendingEvents = true;
            for(int i = 0; i < m_listeners.Count; i++) {
                m_listeners[i].OnNodeFinished(nodeID);
            }
            for(int i = 0; i < _listenersToRemove.Count; i++) {
                m_listeners.Remove(_listenersToRemove[i]);
            }
            _listenersToRemove.Clear();
            _sendingEvents = false;
        }

        /// <summary>
        /// Send a branch finished event to all conversation listeners.
        /// </summary>
        /// <param name="branchName">The name of the branch that has finished.</param>
        public void SendBranchFinishedEvent(string branchName) {
            _sendingEvents = true;
            for(int i = 0; i < m_listeners.Count; i++) {
                m_listeners[i].OnBranchFinished(branchName);
            }
            for(int i = 0; i < _listenersToRemove.Count; i++) {
                m_listeners.Remove(_listenersToRemove[i]);
            }
            _listenersToRemove.Clear();
            _sendingEvents = false;
        }

        /// <summary>
        /// Send a display choices eevnt to all conversation listeners.
        /// </summary>
        public void SendDisplayChoicesEvent(int nodeID, ChoiceDisplayData d) {
            _sendingEvents = true;
            for(int i = 0; i < m_listeners.Count; i++) {
                m_listeners[i].OnDisplayChoicesEvent(nodeID, d);
            }
            for(int i = 0; i < _listenersToRemove.Count; i++) {
                m_listeners.Remove(_listenersToRemove[i]);
            }
            _listenersToRemove.Clear();
            _sendingEvents = false;
        }


        /// <summary>
        /// Validate reads Nodes and both choice lists, so it must run before node IDs or saves are
        /// used.
        /// </summary>
        public void Initialize() {
            Validate();
        }
        #region Editor

        /// <summary>
        /// Gets an instance of this conversation to use in play mode.
        /// </summary>
        public Conversation GetInstance() {

            // With instantiate set, each caller gets its own validated copy and runtime state
            // stays off the shared asset; otherwise the asset itself is returned without being
            // validated here.
            if(instantiate) {
                Conversation clone = Instantiate(this);
                clone.Initialize();
                return clone;
            }
            return this;
        }

        /// <summary>
        /// Called when this conversation is created in the database.
        /// </summary>
        /// <param name="id">The unique identifier assigned to this conversation.</param>
        public void OnCreated(int id) {
            m_conversationID = id;
            // Example: id 7 gives the default name "Conversation 7".
            m_conversationName = "Conversation " + id.ToString();
        }

        public void SetID(int id) {
            m_conversationID = id;
        }

        private bool IsNodeIDReserved(int id) {
            for(int i = 0; i < Nodes.Count; i++) {
                if(Nodes[i].NodeID == id)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the lowest free ID, so gaps left by deleted nodes are reused. Example: IDs
        /// {0,1,3} give 2. Each probe scans every node.
        /// </summary>
        public int GetNextAvailableNodeID() {
            int id = 0;
            while(IsNodeIDReserved(id))
                id++;
            return id;
        }

        /// <summary>
        /// Check if a skip preset id is in use.
        /// </summary>
        /// <param name="id">The id to check.</param>
        /// <returns>Id is reserved.</returns>
        private bool IsSkipIDReserved(int id) {
            for(int i = 0; i < m_skipConfigs.Count; i++) {
                if(m_skipConfigs[i].configID == id)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Get the next available id for a skip preset.
        /// </summary>
        /// <returns>next id.</returns>
        public int GetNextAvailableSkipID() {
            // Same lowest-free-ID search as for nodes, run over the skip presets.
            int id = 0;
            while(IsSkipIDReserved(id))
                id++;
            return id;
        }

        /// <summary>
        /// Check if a choice setting preset id is in use.
        /// </summary>
        /// <param name="id">Preset ID.</param>
        /// <returns>Id is reserved.</returns>
        private bool IsChoiceSettingIDReserved(int id) {
            for(int i = 0; i < m_choiceConfigurations.Count; i++) {
                if(m_choiceConfigurations[i].configID == id)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Get the next ID for a choice setting preset.
        /// </summary>
        /// <returns>Available ID.</returns>
        public int GetNextAvailableChoiceSettingID() {
            int id = 0;
            while(IsChoiceSettingIDReserved(id))
                id++;
            return id;
        }

        private bool IsChoiceIDReserved(int id) {
            for(int i = 0; i < _dialogChoices.Count; i++) {
                if(_dialogChoices[i].configID == id)
                    return true;
            }
            return false;
        }

        public int GetNextAvailableChoiceID() {
            int id = 0;
            while(IsChoiceIDReserved(id))
                id++;
            return id;
        }

        /// <summary>
        /// Get the index of a node in the conversation.
        /// </summary>
        /// <param name="n">Node.</param>
        /// <returns>Index.</returns>
        public int GetNodeIndex(ConversationNode n) {
            return Nodes.IndexOf(n);
        }

        /// <summary>
        /// Get the index of a node using its ID.
        /// </summary>
        /// <param name="nodeId">Node ID.</param>
        /// <returns>Index.</returns>
        public int GetNodeIndexByID(int nodeId) {
            // Returns -1 when no node has the ID, because IndexOf(null) finds no match in a list
            // of nodes.
            return Nodes.IndexOf(Nodes.Find(item => item.NodeID == nodeId));
        }


        /// <summary>
        /// Get the node with a given ID.
        /// </summary>
        /// <param name="nodeID">Node ID.</param>
        /// <returns>Node.</returns>
        public ConversationNode GetNode(int nodeID) {
            for(int i = 0; i < Nodes.Count; i++) {
                if(Nodes[i].NodeID == nodeID)
                    return Nodes[i];
            }
            return null;
        }
        /// <summary>
        /// Get the simulation status of any node in the conversation
        /// </summary>
        /// <param name="nodeID">ID of the node</param>
        /// <param name="ever">check if has ever played</param>
        /// <returns>simulation status</returns>
        public bool GetSimStatus(int nodeID, bool ever) {
            // An unknown node ID reads as never displayed instead of throwing.
            ConversationNode nd = GetNode(nodeID);
            if(nd != null) {
                return ever ? nd.nodeEverDisplayed : nd.nodeDisplayed;
            }
            return false;
        }
        /// <summary>
        /// Get the last display time of any node in the conversation
        /// </summary>
        /// <param name="nodeID">ID of the node</param>
        /// <returns>Last time time the node was displayed</returns>
        public float GetLastDisplayTime(int nodeID) {
            ConversationNode nd = GetNode(nodeID);
            if(nd != null) {
                return nd.lastDisplayTime;
            }
            // An unknown node ID gives 0, the same as a node last shown at time zero.
            return 0;
        }

        public void Validate() {

            if(Nodes == null) {
                Nodes = new List<ConversationNode>();
            }

            // Reset before the scan so the highest ID matches the current nodes after deletions.
            _highestNodeID = -1;
            for(int i = 0; i < Nodes.Count; i++) {
                // Nodes learn whether this is play mode, so they can act differently in the
                // editor.
                Nodes[i].Validate(this, Application.isPlaying);
                if(Nodes[i].NodeID > _highestNodeID)
                    _highestNodeID = Nodes[i].NodeID;
            }

            // No null check here: m_choiceConfigurations and _dialogChoices must exist when
            // Validate runs.
            for(int i = 0; i < m_choiceConfigurations.Count; i++) {
                m_choiceConfigurations[i].Validate(this);
            }

            for(int i = 0; i < _dialogChoices.Count; i++) {
                _dialogChoices[i].Validate(this);
            }

        }

        /// <summary>
        /// Find and log all the conditions of a certain type in this conversation.
        /// </summary>
        /// <param name="t">Condition type.</param>
        public void FindConditionOfType(System.Type t) {
            for(int i = 0; i < Nodes.Count; i++) {
                if(Nodes[i].HasConditionOfType(t)) {
                    Debug.Log(string.Format("{0} - NodeID: {1}", conversationName, Nodes[i].NodeID));
                }
            }
        }

        public void FixConditions() {
            for(int i = 0; i < Nodes.Count; i++) {
                Nodes[i].FixConditions();
            }
        }



        /// <summary>
        /// Find and log all the sequences of a certain type in this conversation.
        /// </summary>
        /// <param name="t">Sequence type.</param>
        public void FindSequencesOfType(System.Type t) {
            for(int i = 0; i < Nodes.Count; i++) {
                if(Nodes[i].HasSequenceOfType(t)) {
                    Debug.Log(string.Format("{0} - NodeID: {1}", conversationName, Nodes[i].NodeID));
                }
            }
        }

        /// <summary>
        /// Find and log all the places an actor is referenced in this conversation.
        /// </summary>
        /// <param name="a">Dialog Actor.</param>
        public void FindActorReferences(DialogActor a) {
            if(_allParticipants.Find(item => item.Actor == a) != null) {
                Debug.Log(string.Format("{0}", conversationName));
            }
            for(int i = 0; i < Nodes.Count; i++) {
                if(Nodes[i].Actor == a) {
                    Debug.Log(string.Format("{0} - NodeID: {1}", conversationName, Nodes[i].NodeID));
                    for(int j = 0; j < Nodes[i].Sequences.Count; j++) {
                        if(Nodes[i].Sequences[j] is PlayDialog) {
                            PlayDialog d = Nodes[i].Sequences[j] as PlayDialog;
                            if(d.Actor == a) {
                                Debug.Log(string.Format("{0} - NodeID: {1} - Sequence: {2}", conversationName, Nodes[i].NodeID, Nodes[i].Sequences[j].sequenceID));
                            }
                        }
                    }
                }
            }
        }

        public int DoWordCount() {
            int count = 0;
            for(int i = 0; i < Nodes.Count; i++) {
                count += Nodes[i].DoWordCount();
            }
            return count;
        }

        public void ResetSimStatus(bool all) {
            for(int i = 0; i < Nodes.Count; i++) {
                Nodes[i].ResetSimStatus(all);
            }
            // The current-run flag always clears; the ever-started flag clears only with all, just
            // as nodes reset either both statuses or only the per-run one.
            _conversationStarted = false;
            if(all)
                _conversationEverStarted = false;
        }

        /// <summary>
        /// Save the simulation status of this conversation's nodes.
        /// </summary>
        public void SaveSimStatus(ref ConversationSaveData data) {

            // A conversation with no validated nodes leaves data.S as it was, which is an empty
            // array by default.
            if(_highestNodeID < 0)
                return;

            // Bits are indexed by NodeID, not list position, rounded up to whole 32-bit ints.
            // Example: highest ID 40 means 41 bits, giving 2 ints, or 64 bits.
            float count = _highestNodeID + 1;
            int size = Mathf.CeilToInt(count / 32f);

            BitArray ba = new BitArray(size * 32);
            for(int i = 0; i < Nodes.Count; i++) {
                // A NodeID above _highestNodeID would be out of range, so Validate must run after
                // any node is added.
                ba.Set(Nodes[i].NodeID, Nodes[i].nodeDisplayed);
            }
            data.S = new int[size];
            ba.CopyTo(data.S, 0);
        }

        /// <summary>
        /// Load the simulation status of this conversation's nodes.
        /// </summary>
        public void LoadSimStatus(ref int[] data) {
            // Bit i belongs to the node with NodeID i; bits with no matching node, including
            // padding, are ignored.
            BitArray ba = new BitArray(data);
            for(int i = 0; i < ba.Count; i++) {
                ConversationNode node = GetNode(i);
                if(node != null)
                    node.nodeDisplayed = ba.Get(i);
            }
            // Loading marks the conversation as started, so it is written again on the next save.
            _conversationStarted = _conversationEverStarted = true;
        }


        public void SavePermanentSimStatus(ref ConversationSaveData data) {

            if(_highestNodeID < 0)
                return;

            // Same sizing as SaveSimStatus, but records nodeEverDisplayed instead.
            float count = _highestNodeID + 1;
            int size = Mathf.CeilToInt(count / 32f);

            BitArray ba = new BitArray(size * 32);
            for(int i = 0; i < Nodes.Count; i++) {
                ba.Set(Nodes[i].NodeID, Nodes[i].nodeEverDisplayed);
            }
            data.S = new int[size];
            ba.CopyTo(data.S, 0);
        }

        public void LoadPermanentSimStatus(ref int[] data) {
            BitArray ba = new BitArray(data);
            for(int i = 0; i < ba.Count; i++) {
                ConversationNode node = GetNode(i);
                if(node != null)
                    node.nodeEverDisplayed = ba.Get(i);
            }
            // Only the ever-started flag is set, because permanent data says nothing about a
            // current run.
            _conversationEverStarted = true;
        }


        /// <summary>
        /// Find whether this conversation is using a given dialog reference.
        /// </summary>
        /// <param name="d">Dialog reference.</param>
        /// <returns>Conversation is using the given dialog reference.</returns>
        public bool IsUsingDialogReference(DialogReference d) {
            for(int i = 0; i < Nodes.Count; i++) {
                if(Nodes[i].DialogReference == d)
                    return true;
                for(int j = 0; j < Nodes[i].Sequences.Count; j++) {
                    if(Nodes[i].Sequences[j].IsUsingDialogReference(d))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the number of times the specified node is connected to by other nodes in the conversations.
        /// </summary>
        /// <param name="nodeID">ID of the node</param>
        /// <param name="firstText">text of the line that precedes the specified node</param>
        /// <param name="prevActor">actor speaking the line that precedes the previous line</param>
        /// <returns>the number of times other node connects to the specified node</returns>
        public int GetNumConnectionsToNode(int nodeID, out string firstText, out string prevActor) {

            // first, see if we can get the line preceding this node
            List<int> visitedNodes = new List<int>();
            // A fresh visited list keeps the backward search from looping on cyclic connections.
            ConversationNode firstLine = GetPreviousLine(nodeID, ref visitedNodes);

            if (firstLine != null) {
                firstText = firstLine.text.rawText;
                prevActor = (firstLine.Actor) ? firstLine.Actor.name : "Missing";
            }
            else {
                firstText = "";
                prevActor = "";
            }

            int count = 0;
            for(int i = 0; i < Nodes.Count; i++) {
                // Self-links are excluded, so a node looping to itself adds nothing to the count.
                if(Nodes[i].NodeID == nodeID) // Can't connect to self
                    continue;
                if(Nodes[i].HasConnection(nodeID))
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Find the first line of a conversation that is connected to the given nodeID.
        /// </summary>
        /// <param name="nodeID">Node ID.</param>
        /// <param name="visitedNodes">Visited nodes.</param>
        /// <returns>First line of conversation.</returns>
        public ConversationNode GetPreviousLine(int nodeID, ref List<int> visitedNodes) {
            // Each node is expanded at most once per search; a node seen before gives null, which
            // ends cycles.
            if(visitedNodes.Contains(nodeID))
                return null;

            visitedNodes.Add(nodeID);

            // The first node that connects here and has a dialog reference wins; otherwise its own
            // predecessors are searched depth-first.
            for(int i = 0; i < Nodes.Count; i++) {
                if(Nodes[i].NodeID == nodeID) // Can't connect to self
                    continue;
                if(Nodes[i].HasConnection(nodeID)) {
                    // valid line is the first one to actually have a dialog reference
                    if(Nodes[i].hasDialogReference) {
                        return Nodes[i];
                    }
                    // there was no valid line in this branch, this means we should search deeper.
                    ConversationNode preceding = GetPreviousLine(Nodes[i].NodeID, ref visitedNodes);
                    if(preceding != null)
                        return preceding;
                }
            }

            // if we have made it here, it means that a choice defined branch brought us here and we're missing the
            // initial node.

            int selChoiceReference = -1;
            bool foundChoiceReference = false;

            // get choice ID of node we came from
            for(int i = 0; i < dialogChoices.Count; i++) {
                // The first choice targeting this node and the first configuration listing that
                // choice decide the result; any other matches are ignored.
                if(dialogChoices[i].TargetNodeID == nodeID) {    // for each choice targeting our node
                    for(int j = 0; j < choiceConfigurations.Count; j++) {
                        if(choiceConfigurations[j].choices.Contains(dialogChoices[i].configID)) {    // for each configuration
                            selChoiceReference = choiceConfigurations[j].configID;
                            foundChoiceReference = true;
                            break;
                        }
                    }
                    if(foundChoiceReference) {
                        break;
                    }
                }
            }

            if(foundChoiceReference) {
                // this means we actually used a reference the other way, lets find what node that points to
                for(int i = 0; i < Nodes.Count; i++) {
                    // Nodes whose addChoice uses the found configuration are treated as the ones
                    // showing the choice, and so as the previous line.
                    if(Nodes[i].addChoice.choicePreset == selChoiceReference) {
                        if(Nodes[i].hasDialogReference) {
                            return Nodes[i];
                        }
                        // there was no valid line in this branch, this means we should search deeper.
                        ConversationNode preceding = GetPreviousLine(Nodes[i].NodeID, ref visitedNodes);
                        if(preceding != null)
                            return preceding;
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Replace the text of all instances of the given audio file.
        /// </summary>
        /// <param name="audioName">Audio file name.</param>
        /// <param name="text">Text.</param>
        /// <returns>Whether the audio file was found and its text replaced.</returns>
        public TextReplacementResult ReplaceAllAudioFilesText(string audioName, string text) {

            // found means some matching audio name was seen, and replaced means some text actually
            // changed; the result comes from both, checked in that order.
            bool replaced = false;
            bool found = false;

            for(int i = 0; i < Nodes.Count; i++) {
                if(Nodes[i].DialogReference != null && Nodes[i].DialogReference.name == audioName) {
                    found = true;
                    if(Nodes[i].text.rawText != text) {
                        Nodes[i].text.SetText(text);
                        replaced = true;
                    }
                }
                // Sequences are checked for every node, even when the node's own reference did not
                // match.
                for(int j = 0; j < Nodes[i].Sequences.Count; j++) {
                    if(Nodes[i].Sequences[j] is PlayDialog) {
                        PlayDialog d = Nodes[i].Sequences[j] as PlayDialog;
                        if(d.Dialog != null && d.Dialog.name == audioName) {
                            found = true;
                            if(d.Text.rawText != text) {
                                d.Text.SetText(text);
                                replaced = true;
                            }
                        }
                    }
                }
            }

            if(!found)
                return TextReplacementResult.AudioFileNotFound;
            if(!replaced)
                return TextReplacementResult.TextIsEqual;
            return TextReplacementResult.Success;
        }

        public TextReplacementResult ReplaceChoiceText(int id, string text, bool failBranch) {
            for(int i = 0; i < _dialogChoices.Count; i++) {
                if(_dialogChoices[i].configID == id) {

                    if(failBranch) {
                        if(_dialogChoices[i].DisplayTextFail.rawText != text) {
                            _dialogChoices[i].DisplayTextFail.SetText(text);
                            return TextReplacementResult.Success;
                        }

                        return TextReplacementResult.TextIsEqual;
                    }

                    if(_dialogChoices[i].DisplayText.rawText != text) {
                        _dialogChoices[i].DisplayText.SetText(text);
                        return TextReplacementResult.Success;
                    }

                    return TextReplacementResult.TextIsEqual;
                }
            }
            // AudioFileNotFound here means only that no choice had this ID.
            return TextReplacementResult.AudioFileNotFound;
        }

        public TextReplacementResult ReplaceNodeText(int id, string text) {
            ConversationNode n = GetNode(id);
            if(n != null) {
                if(n.text.rawText != text) {
                    n.text.SetText(text);
                    return TextReplacementResult.Success;
                }

                return TextReplacementResult.TextIsEqual;
            }
            return TextReplacementResult.AudioFileNotFound;
        }

        public TextReplacementResult ReplaceSequenceText(int id, int seqID, string text) {
            ConversationNode n = GetNode(id);
            if(n != null) {
                // A node that exists but has no PlayDialog with this sequence ID also reports
                // AudioFileNotFound.
                PlayDialog seq = n.GetSequenceByID<PlayDialog>(seqID);
                if(seq != null) {
                    if(seq.Text.rawText != text) {
                        seq.Text.SetText(text);
                        return TextReplacementResult.Success;
                    }
                    return TextReplacementResult.TextIsEqual;
                }
            }
            return TextReplacementResult.AudioFileNotFound;
        }
        #endregion
    }
}
