/*
 * One node of a dialog graph: its text or dialog reference and timing, choice add and remove
 * settings, entry conditions, timed sequences and outgoing connections. Validate binds the owner,
 * snapshots the connection and sequence counts that the loops rely on, and caches the connection
 * targets; at play time it also validates and sorts the sequences and seeds the selection state.
 * GetNext then picks the following node from the connections, and in some modes the controller's
 * dynamic target, filtering each candidate through canEnter. Timing helpers resolve chained
 * sequence start times into a node length, which TryTravelingToTime uses when fast-forwarding.
 */
using ObvoLin.TimeManagement;
using ObvoLin.Audio;
using ObvoLin.Localization;
using System.Collections.Generic;
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using System.Linq;

namespace ObvoLin.DialogSystem
{
    // Nodes of the conversation
    [Serializable]
    public class ConversationNode : ISequenceNode
    {
        public int NodeID = -1;
        public Vector2 CanvasPosition;
        /// <summary>
        /// Snapshot of Connections.Count taken in Validate. GetNext loops over this count, so
        /// connections added later are not seen until Validate runs again.
        /// </summary>
        public int numConnections { get; private set; }
        public List<Connection> Connections = new List<Connection>();
        [SerializeField] private bool _randomizeConnection = false;
        public bool randomizeConnection => _randomizeConnection;
        public bool Checked;

        [SerializeField] private ConnectionSelectionType _connectionSelection;
        public ConnectionSelectionType connectionSelection => _connectionSelection;
        [SerializeField] private bool _useDynamicTransition;
        public bool useDynamicTransition => _useDynamicTransition;
        [SerializeField] private uint _dynamicTransitionPriority = 10;
        public uint dynamicTransitionPriority => _dynamicTransitionPriority;
        /// <summary>
        /// Position of the connection last chosen in the Sequence and SequenceLoop modes; -1 means
        /// none has been chosen yet.
        /// </summary>
        [NonSerialized] private int _lastConnectionIndex = -1;
        /// <summary>
        /// Created only in Validate during play when the mode is RandomNoRepeat, and filled with
        /// the connection indices 0 to numConnections-1.
        /// </summary>
        [NonSerialized] private ShuffleBag<int> _shufflebagConnections;

        [SerializeField] private bool m_alwaysUpdate;
        [SerializeField] private DialogActor m_actor = null;


        [SerializeField] private bool m_canInterrupt;
        [SerializeField] private bool _abortFastForward;

        [SerializeField] private ChoiceSelectionBehaviour m_choiceSelectionBehaviour;
        [SerializeField] private bool m_waitForChoice;


        public Conversation conversation => m_conversation;
        private Conversation m_conversation;

        public string Description;
        [HideInInspector]
        public int CurrentSequenceID = -1;

        [SerializeReference]
        public List<NodeSequence> Sequences = new List<NodeSequence>();
        /// <summary>
        /// Snapshot of Sequences.Count taken in Validate, used by ScrubPast and TryTravelingToTime.
        /// </summary>
        public int numSequences { get; private set; }

        [SerializeField] private ConditionTree m_conditions = new ConditionTree();
        public ConditionTree Conditions => m_conditions;

        [SerializeField, SkipConfigProperty("")] private int m_skipPreset = -1;
        public int skipPreset => m_skipPreset;



        [SerializeField] private AddChoiceSetting m_addChoice = AddChoiceSetting.Default;
        [SerializeField] private RemoveChoiceSetting m_removeChoice = RemoveChoiceSetting.Default;

        [SerializeField] private int _rewindReplacementNode = -1;
        [SerializeField] private int _abortNode = -1;

        public bool alwaysUpdate => m_alwaysUpdate;
        public bool canInterrupt => m_canInterrupt;
        public bool abortFastForward => _abortFastForward;

        [HideNodeProperty(Hide = false)] public AddChoiceSetting addChoice => m_addChoice;
        [HideNodeProperty(Hide = false)] public RemoveChoiceSetting removeChoice => m_removeChoice;
        [HideNodeProperty(Hide = false)]
        public ChoiceSelectionBehaviour choiceSelectionBehaviour => m_choiceSelectionBehaviour;
        [HideNodeProperty(Hide = false)]
        public bool waitForChoice => m_waitForChoice;
        /// <summary>
        /// A node offers choices only when its add-choice preset is non-negative; the default of -1
        /// means none.
        /// </summary>
        public bool hasChoices => m_addChoice.choicePreset >= 0;

        public bool removeChoices => m_removeChoice.removeChoice;
        public int choicePreset => m_addChoice.choicePreset;

        public int rewindReplacementNode => _rewindReplacementNode;
        public int abortNode => _abortNode;

        public bool forceChoiceDisplay => m_addChoice.forceChoiceDisplay;
        public float choiceDisplayStartTime => m_addChoice.choiceDisplayStartTime;

        public float removeChoiceTime => m_removeChoice.removeChoiceTime;

        public ChoiceDisplayStyle choiceDisplayStyle => m_addChoice.choiceDisplayStyle;
        public ChoiceDisplayStyle choiceRemoveStyle => m_removeChoice.choiceDisplayStyle;

        [NonSerialized] private bool m_nodeDisplayed = false;
        [NonSerialized] private bool m_nodeEverDisplayed = false;
        [NonSerialized] private float _lastDisplayTime = 0;

        public bool nodeDisplayed { get => m_nodeDisplayed; set => m_nodeDisplayed = value; }
        public bool nodeEverDisplayed { get => m_nodeEverDisplayed; set => m_nodeEverDisplayed = value; }
        public float lastDisplayTime { get => _lastDisplayTime; set => _lastDisplayTime = value; }

        public void SetNodeDisplayed()
        {
            // Sets both flags and stamps Time.time. ResetSimStatus(false) clears only
            // nodeDisplayed, while nodeEverDisplayed survives until ResetSimStatus(true); the two
            // Sequence_Displayed modes of GetNext read these flags.
            m_nodeDisplayed = true;
            m_nodeEverDisplayed = true;
            _lastDisplayTime = Time.time;
        }

        public void ScrubPast(ConversationController controller, GameTimeContainer currentTime)
        {
            for (int i = 0; i < numSequences; i++)
            {
                // Tells each sequence that playback passed over this node, using the count from
                // the last Validate.
                Sequences[i].NodeScrubbedPast(this, controller, in currentTime);
            }
        }

        public void ResetSimStatus(bool all)
        {
            m_nodeDisplayed = false;

            if (all)
            {
                m_nodeEverDisplayed = false;
            }
        }

        int ISequenceNode.nodeID => NodeID;

        public bool canEnter(ConversationController controller)
        {
            // Entry is decided by this node's own conditions, evaluated with its own ID.
            return m_conditions.Evaluate(NodeID, controller);
        }

        public ConversationNode GetNode(int nodeID)
        {
            return m_conversation.GetNode(nodeID);
        }

        public DialogActor Actor => m_actor;

        [MinAttribute(0f), HideNodeProperty(Hide = true)]
        public bool TextDisplayForDurationOfNode = true;
        /// <summary>
        /// A dialog reference forces duration-of-node display off whatever the flag says, so
        /// textStartTime then uses TextStartTime.
        /// </summary>
        public bool textDisplayForDurationOfNode => hasDialogReference ? false : TextDisplayForDurationOfNode;
        [HideNodeProperty(Hide = true)]
        public float TextStartTime = 0;
        [HideNodeProperty(Hide = true), SerializeField] private float _textEndDelay = 0;
        public float textEndDelay => _textEndDelay;
        public float textStartTime => textDisplayForDurationOfNode ? 0 : TextStartTime;
        [HideNodeProperty(Hide = true)]
        public float TextDisplayTime = 2f;

        /// <summary>
        /// Example: with duration-of-node off, TextStartTime 1, TextDisplayTime 2 and no dialog
        /// reference, the text ends at 3. With duration-of-node on, the start is 0 and the end is
        /// 2.
        /// </summary>
        public float textEndTime => textStartTime + (DialogReference != null ? DialogReference.length : TextDisplayTime);
        public float textEndTimeAndDelay => textEndTime + textEndDelay;

        [SerializeField, HideNodeProperty(Hide = true)] private SubtitleType _subtitleType;
        public SubtitleType subtitleType => _subtitleType;
        [HideNodeProperty(Hide = true), SerializeField] private LocalizedTextObject _text;
        public LocalizedTextObject text => _text;
        [HideNodeProperty]
        public DialogReference DialogReference;


        /// <summary>
        /// Text counts only when the text object has text and it is either shown for the whole node
        /// or has a positive display time.
        /// </summary>
        public bool hasText => _text.hasText && (TextDisplayForDurationOfNode || TextDisplayTime > 0);
        public string dialogText => _text.text;
        public string dialogTextSourceLanguage => _text.textSourceLanguage;

        public bool hasDialogReference => DialogReference != null;
        [HideNodeProperty(Hide = true), SerializeField] private SubtitleColorScheme _overrideSubtitleColors;
        public SubtitleColorScheme overrideSubtitleColors => _overrideSubtitleColors;

        [SerializeField, HideNodeProperty(Hide = true)] private bool _is2D;
        public bool is2D => _is2D;

        // constructor for the node class
        public ConversationNode(int id, Vector2 position, Conversation nodeOwner)
        {
            NodeID = id;
            CanvasPosition = position;
            m_conversation = nodeOwner;
            _text = new LocalizedTextObject();
        }

        // call this to add new connection
        public void AddConnection(int nodeID)
        {
            // Self-links and duplicate targets are ignored without error. A new connection has no
            // cached target, and numConnections is unchanged, until Validate runs again.
            if (nodeID == NodeID)
                return;

            if (HasConnection(nodeID))
                return;
           
            Connection newConnection = new Connection(nodeID, m_conversation);
            Connections.Add(newConnection);
        }

        // call this to remove a connection
        public void RemoveConnection(int nodeID)
        {
            // Removes only the first match; AddConnection never adds a second connection to the
            // same ID.
            for (int i = 0; i < Connections.Count; i++)
            {
                if (Connections[i].NodeID == nodeID)
                {
                    Connections.RemoveAt(i);
                    return;
                }
            }

        }

        // returns true if connection with NodeID was found
        public bool HasConnection(int nodeID)
        {
            for (int i = 0; i < Connections.Count; i++)
            {
                if (Connections[i].NodeID == nodeID)
                    return true;
            }

            return false;
        }

        public void Validate(Conversation owner, bool cache)
        {
            if (m_conversation != owner)
            {
                m_conversation = owner;
            }

            // The counts are taken first because every loop below, and GetNext later, runs over
            // them.
            numConnections = this.Connections.Count;
            numSequences = this.Sequences.Count;

            for (int i = 0; i < numConnections; i++)
            {
                this.Connections[i].Validate(owner, cache);
            }

            if (m_conditions != null)
                m_conditions.Validate(owner);

            // Sequence validation, sorting and selection state are set up only during play; editor
            // calls stop after the conditions.
            if (Application.isPlaying)
            {

                for (int i = 0; i < numSequences; i++)
                {
                    Sequences[i].Validate(this);
                }

                // Sequences are validated with this node, then ordered by resolved start time; the
                // comparer reaches GetSequenceStartTime through each sequence's owner.
                Sequences.Sort(new NodeSequenceSorted());
                // Restarts Sequence and SequenceLoop progress from the first connection.
                _lastConnectionIndex = -1;

                if (_connectionSelection == ConnectionSelectionType.RandomNoRepeat)
                {
                    _shufflebagConnections = new ShuffleBag<int>(numConnections);
                    for (int i = 0; i < numConnections; i++)
                    {
                        _shufflebagConnections.Add(i);
                    }
                }
            }
        }

        public bool HasConditionOfType(Type t)
        {
            if (m_conditions != null)
                return m_conditions.HasConditionOfType(t);
            else return false;
        }

        public void FixConditions()
        {
            if (m_conditions != null)
                m_conditions.Fix();
        }

        public bool HasSequenceOfType(Type t)
        {
            for (int i = 0; i < Sequences.Count; i++)
            {
                if (Sequences[i].GetType() == t)
                    return true;
            }

            return false;
        }

        public int DoWordCount()
        {
            return Wordcount(text.text);
        }

        private static int Wordcount(string text)
        {
            // Counts runs of non-whitespace and skips leading and trailing whitespace. Example: "
            // hi  there " gives 2, and an empty or all-whitespace string gives 0.
            int numWords = 0;
            int index = 0;

            while (index < text.Length && char.IsWhiteSpace(text[index]))
                index++;

            while (index < text.Length)
            {
                while (index < text.Length && !char.IsWhiteSpace(text[index]))
                    index++;

                numWords++;

                while (index < text.Length && char.IsWhiteSpace(text[index]))
                    index++;
            }

            return numWords;
        }

        public int GetIndexOfConnection(ConversationNode c)
        {
            // Returns -1 when no connection points at c; otherwise the list position of the
            // connection with its ID.
            if (!HasConnection(c.NodeID))
                return -1;

            return Connections.IndexOf(GetConnection(c.NodeID));
        }

        public Connection GetConnection(int id)
        {
            for (int i = 0; i < Connections.Count; i++)
            {
                if (Connections[i].NodeID == id)
                    return Connections[i];
            }

            return null;
        }

        public float CalculateNodeTotalTime()
        {
            return GetSequencesTotalTime();
        }

        public List<int> GetPossibleSequenceChains(int fromId, out int index)
        {
            // Builds the list of sequences that fromId may chain after without forming a cycle. It
            // starts with -1 for no chain, then adds each other sequence whose ChainAfter links
            // end at a negative value before reaching fromId. index receives the list position of
            // fromId's current ChainAfter, or 0 if none matches. Example: A(id 1, after -1), B(id
            // 2, after 1), C(id 3, after 2); from 3 this gives [-1, 1, 2] with index 2, and from 1
            // it gives [-1].
            List<int> chains = new List<int>();
            chains.Add(-1);
            index = 0;

            int sequenceAfter = GetSequenceByID(fromId).ChainAfter;

            for (int i = 0; i < Sequences.Count; i++)
            {
                if (Sequences[i].sequenceID == fromId)
                    continue;

                int other_next = Sequences[i].ChainAfter;
                bool foundEndChain = false;

                while (!foundEndChain)
                {
                    if (other_next < 0)
                    {
                        chains.Add(Sequences[i].sequenceID);

                        if (sequenceAfter == Sequences[i].sequenceID)
                            index = chains.Count - 1;

                        foundEndChain = true;
                    }
                    else if (other_next == fromId)
                    {
                        foundEndChain = true;
                    }
                    else
                    {
                        other_next = GetSequenceByID(other_next).ChainAfter;
                    }
                }

            }

            return chains;
        }

        public NodeSequence GetSequenceByID(int id)
        {
            for (int i = 0; i < Sequences.Count; i++)
            {
                if (Sequences[i].sequenceID == id)
                    return Sequences[i];
            }

            return null;
        }

        public T GetSequenceByID<T>(int id) where T : NodeSequence
        {
            for (int i = 0; i < Sequences.Count; i++)
            {
                if (Sequences[i].sequenceID == id && Sequences[i] is T)
                    return Sequences[i] as T;
            }

            return null;
        }

        public float GetSequenceStartTime(int id)
        {
            return GetSequenceStartTime(GetSequenceByID(id));
        }

        public float GetSequenceStartTime(NodeSequence node)
        {
            if (!node.Chain)
                return node.startTime;

            // Walks back through the predecessors, adding each non-negative chain offset. It adds
            // a predecessor's length unless the link is chain-on-start, and stops at the first
            // unchained predecessor's startTime or at a missing ID. Example: B chains on end after
            // A with offset 0.5, and A starts at 1 with length 2, so B starts at 0.5+2+1 = 3.5;
            // chained on start instead, it is 1.5. The result is never below the sequence's own
            // startTime.
            float start = node.startTime;
            float chain = Mathf.Max(node.chainOffset, 0f);

            while (node.Chain)
            {
                bool atEnd = node.chainOnStart;
                node = GetSequenceByID(node.ChainAfter);

                if (node == null)
                {
                    break;
                }

                // For a chain on end, wait for the whole predecessor; for a chain on start, only
                // its start counts, which the lines below add.
                if (!atEnd)
                    chain += node.length;

                if (!node.Chain)
                    chain += node.startTime;
                else
                {
                    chain += Mathf.Max(node.chainOffset, 0f);
                }

            }

            return Mathf.Max(start, chain);
        }

        public float GetSequencesTotalTime()
        {

            // The node length is the largest of the text or dialog end and every sequence's
            // resolved end. Example: TextStartTime 1, delay 0.5 and a dialog of length 3 give 4.5,
            // but a sequence starting at 2 with length 4 raises this to 6.
            float total = 0f;

            if (DialogReference != null)
            {
                total = Mathf.Max(TextStartTime + _textEndDelay, 0f) + DialogReference.length;
            }
            else if (hasText)
            {
                total = TextDisplayForDurationOfNode ? TextDisplayTime : Mathf.Max(TextStartTime + TextDisplayTime + _textEndDelay, 0f);
            }

            for (int i = 0; i < Sequences.Count; i++)
            {
                float seqEnd = GetSequenceStartTime(Sequences[i].sequenceID) + Sequences[i].length;
                total = Mathf.Max(total, seqEnd);
            }

            return total;
        }

        public ConversationNode GetNext(ConversationController controller)
        {
            // Returns null whenever no candidate can be entered.
            if (Connections == null && !_useDynamicTransition)
                return null;

            ConversationNode nextNode = null;

            if (_connectionSelection == ConnectionSelectionType.Priority)
            {
                // The dynamic target, if it can be entered, sets the starting bar at its priority.
                // Any enterable connection with an equal or higher priority replaces it, so ties
                // go to the later entry. Example: with a dynamic priority of 10 and connections of
                // 10 and 5, the first connection wins.
                uint currentP = 0;

                if (_useDynamicTransition)
                {
                    var n = GetNode(controller.dynamicTransitionTarget);

                    if (n != null && n.canEnter(controller))
                    {
                        nextNode = n;
                        currentP = _dynamicTransitionPriority;
                    }
                }

                for (int i = 0; i < numConnections; i++)
                {
                    ConversationNode targetNode = Connections[i].GetTarget();

                    if (Connections[i].Priority >= currentP && targetNode.canEnter(controller))
                    {
                        nextNode = targetNode;
                        currentP = Connections[i].Priority;
                    }
                }
            }
            else if (_connectionSelection == ConnectionSelectionType.Random)
            {
                List<ConversationNode> choices = new List<ConversationNode>();

                if (_useDynamicTransition)
                {
                    var n = GetNode(controller.dynamicTransitionTarget);
                    if(n != null && n.canEnter(controller))
                    {
                        choices.Add(n);
                    }
                }
                
                for (int i = 0; i < numConnections; i++)
                {
                    ConversationNode targetNode = Connections[i].GetTarget();

                    if (targetNode.canEnter(controller))
                    {
                        choices.Add(targetNode);
                    }
                }

                if (choices.Count > 0)
                {
                    // Picks uniformly among the enterable candidates, including the dynamic
                    // target; Random.Range excludes its upper bound for ints.
                    nextNode = choices[Random.Range(0, choices.Count)];
                }

            }
            else if (_connectionSelection == ConnectionSelectionType.Sequence_Displayed || _connectionSelection == ConnectionSelectionType.Sequence_Ever_Displayed)
            {
                // Takes the first of all but the last connection whose target is not yet
                // displayed, or never displayed, and can be entered. The last connection is a
                // fallback regardless of display flags. This mode, like the remaining ones,
                // ignores the dynamic target.
                bool ever = _connectionSelection == ConnectionSelectionType.Sequence_Ever_Displayed;

                for (int i = 0; i < numConnections - 1; i++)
                {
                    ConversationNode targetNode = Connections[i].GetTarget();

                    if (!(ever ? targetNode.nodeEverDisplayed : targetNode.nodeDisplayed) && targetNode.canEnter(controller))
                    {
                        return targetNode;
                    }
                }

                if (numConnections > 0)
                {
                    ConversationNode targetNode = Connections[numConnections - 1].GetTarget();

                    if(targetNode.canEnter(controller))
                        return targetNode;
                }

                return null;
            }
            else if ((_connectionSelection == ConnectionSelectionType.Sequence || _connectionSelection == ConnectionSelectionType.SequenceLoop))
            {
                bool loop = _connectionSelection == ConnectionSelectionType.SequenceLoop;
                int next = _lastConnectionIndex;

                // Resumes one past the last chosen connection, or from 0 if none has been chosen.
                if (_lastConnectionIndex >= 0) next++;
                else next = 0;

                bool found = false;
                int nc = numConnections;

                if (!loop)
                {
                    for (; next < nc; next++)
                    {
                        ConversationNode targetNode = Connections[next].GetTarget();

                        if (targetNode.canEnter(controller))
                        {
                            found = true;
                            _lastConnectionIndex = next;
                            nextNode = targetNode;
                            break;
                        }
                    }
                }
                else
                {
                    if (!(next < nc))
                        next = 0;

                    // Looping checks at most nc-1 other connections after a pick, or all nc the
                    // first time, wrapping to 0. Example: with 3 connections and 2 last chosen, it
                    // checks 0 and 1.
                    int remaining = _lastConnectionIndex >= 0 ? nc - 1 : nc;

                    for (; remaining > 0; remaining--, next++)
                    {
                        if (!(next < nc))
                            next = 0;

                        ConversationNode targetNode = Connections[next].GetTarget();

                        if (targetNode.canEnter(controller))
                        {
                            found = true;
                            _lastConnectionIndex = next;
                            nextNode = targetNode;
                            break;
                        }
                    }
                }

                // If nothing new is enterable, the last chosen connection is reused when it can
                // still be entered, and the index stays unchanged.
                if (!found && _lastConnectionIndex >= 0)
                {
                    ConversationNode targetNode = Connections[_lastConnectionIndex].GetTarget();

                    if (targetNode.canEnter(controller))
                    {
                        nextNode = targetNode;
                    }
                }
            }
            else if (_connectionSelection == ConnectionSelectionType.RandomNoRepeat)
            {
                // Draws from the shuffle bag until a target can be entered. It gives up, returning
                // null, when the draw comes back to the first index drawn.
                int i = _shufflebagConnections.Next();

                bool found = false;
                int first = i;

                while (!found)
                {
                    ConversationNode targetNode = Connections[i].GetTarget();

                    if (targetNode.canEnter(controller))
                    {
                        found = true;
                        nextNode = targetNode;
                        break;
                    }
                    else
                    {
                        i = _shufflebagConnections.Next();

                        if(i == first)
                        {
                            found = true;
                            break;
                        }
                    }
                }
            }

            return nextNode;
        }
        public bool TryTravelingToTime(GameTime currentTime, GameTime delta, out GameTime adjustedDelta, ConversationController controller)
        {
            adjustedDelta = delta;

            // Refuses the jump when abortFastForward is set and the controller says this actor's
            // node should be marked displayed.
            if (abortFastForward && controller.ShouldSetNodeDisplayed(Actor))
            {
                return false;
            }

            bool valid = true;


            for (int i = 0; i < numSequences; i++)
            {
                // Every sequence is asked, even after one refuses, and each receives the delta
                // adjusted by the one before.
                if (!Sequences[i].TryTravelingToTime(currentTime, adjustedDelta, out adjustedDelta, controller))
                {
                    valid = false;
                }
            }

            if (!valid)
                return false;

            // On success the delta is replaced by the node's total time converted to game time,
            // whatever the sequences adjusted.
            adjustedDelta = TimeManager.RealtimeToGameTime(CalculateNodeTotalTime());

            return true;
        }


        public void CopyValues(ConversationNode copyFrom)
        {
            // Copies content, timing and choice settings, with the text copied through Copy.
            // NodeID, position, connections and conditions are not copied, and connection
            // selection resets to Priority with dynamic transitions off at priority 0.
            Description = copyFrom.Description;
            TextDisplayForDurationOfNode = copyFrom.TextDisplayForDurationOfNode;
            TextDisplayTime = copyFrom.TextDisplayTime;
            TextStartTime = copyFrom.TextStartTime;

            DialogReference = copyFrom.DialogReference;
            _text = copyFrom._text.Copy();
            m_actor = copyFrom.Actor;
            m_skipPreset = copyFrom.skipPreset;
            m_addChoice = copyFrom.m_addChoice;
            m_removeChoice = copyFrom.m_removeChoice;
            m_waitForChoice = copyFrom.waitForChoice;
            m_choiceSelectionBehaviour = copyFrom.choiceSelectionBehaviour;

            _connectionSelection = ConnectionSelectionType.Priority;
            _useDynamicTransition = false;
            _dynamicTransitionPriority = 0;


            for (int i = 0; i < copyFrom.Sequences.Count; i++)
            {
                // Each sequence is re-created as a new instance of the same runtime type, which
                // needs a parameterless constructor. The copies are appended to any existing
                // sequences, and CurrentSequenceID rises to the largest copied ID.
                NodeSequence seq = Activator.CreateInstance(copyFrom.Sequences[i].GetType()) as NodeSequence;

                seq.CopyValues(copyFrom.Sequences[i]);

                CurrentSequenceID = Mathf.Max(CurrentSequenceID, seq.sequenceID);
                Sequences.Add(seq);
            }

        }

        private class NodeSequenceSorted : IComparer<NodeSequence>
        {
            /// <summary>
            /// Orders sequences by their resolved start times, chains included.
            /// </summary>
            int IComparer<NodeSequence>.Compare(NodeSequence x, NodeSequence y)
            {
                float a = x.owner.GetSequenceStartTime(x);
                float b = y.owner.GetSequenceStartTime(y);

                return a.CompareTo(b);
            }
        }
    }
}
