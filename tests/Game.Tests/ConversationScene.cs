using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ObvoLin.DialogSystem;
using ObvoLin.TimeManagement;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// What the conversation tests build their scenes from: the player, a log of what conversations and the
    /// response menu tell, timed nodes, conversations and the dialog system. No conversation of one test runs
    /// on into the next.
    /// </summary>
    public abstract class ConversationScene : HostTest, IDisposable
    {
        /// <summary>Writes what a conversation or the response menu tells its listeners, with the time it was told.</summary>
        protected class Log : IConversationListener, IResponseMenuListener
        {
            public readonly List<string> Lines = new List<string>();
            void Add(string s) => Lines.Add(s + " @" + Time.time.ToString(CultureInfo.InvariantCulture));
            public void OnConversationEvent(Conversation c, Conversation.ConversationEventData e) => Add($"{e.EventType} {e.NodeID}");
            public void OnNodeEntered(int id) => Add($"enter {id}");
            public void OnNodeFinished(int id) => Add($"finish {id}");
            public void OnBranchFinished(string name) => Add($"branch {name}");
            public void OnDisplayChoicesEvent(int id, ChoiceDisplayData d) => Add($"choices {id}");
            public void ResponseSelected(DialogChoice c) => Add($"selected {c.TargetNodeID}");
            public void DialogSkipped(SkipType t) => Add("skipped");
            public IEnumerable<int> Entered => Lines.Where(l => l.StartsWith("enter")).Select(l => int.Parse(l.Split(' ')[1]));
            public IEnumerable<string> Nodes => Lines.Where(l => !l.StartsWith("Started"));
        }

        protected readonly DialogActor _player;
        protected readonly Log _log = new Log();

        protected ConversationScene()
        {
            // The running conversations and the queue are static: a new run starts with none.
            DialogSystemInternal.StopAllConversations(true);
            DialogSystemInternal.queuedConversations.Clear();
            DialogSystemInternal.RegisterResponseMenu(null);
            TimeManager.currentUpdateMode = UpdateMode.MainLoop;
            _player = ScriptableObject.CreateInstance<DialogActor>();
            Host.SetField(_player, "_isPlayer", true);
        }

        public new void Dispose()
        {
            DialogSystemInternal.StopAllConversations(true);
            DialogSystemInternal.queuedConversations.Clear();
            base.Dispose();
        }

        /// <summary>A node that lasts delay seconds (a Delay step) and leads to the given nodes.</summary>
        protected static ConversationNode Node(int id, float delay, params int[] next)
        {
            var n = new ConversationNode(id, Vector2.zero, null);
            var seq = new General_DelaySequence { Delay = delay };
            seq.SetID(0);
            n.Sequences.Add(seq);
            foreach (int t in next)
                n.AddConnection(t);
            return n;
        }

        /// <summary>A conversation of the given participants that starts at the first node and tells the log.</summary>
        protected Conversation Convo(int id, DialogActor[] participants, params ConversationNode[] nodes)
        {
            var c = ScriptableObject.CreateInstance<Conversation>();
            Host.SetField(c, "m_conversationID", id);
            Host.SetField(c, "m_initNode", nodes[0].NodeID);
            Host.SetField(c, "_allParticipants", participants.Select(a => new Conversation.Participant(a)).ToList());
            Host.SetField(c, "m_skipConfigs", new List<SkipConfigurations>());
            Host.SetField(c, "m_choiceConfigurations", new List<DialogChoiceConfiguration>());
            c.Nodes = nodes.ToList();
            c.AddListener(_log);
            return c;
        }

        /// <summary>The scene's dialog system with its database and actor lookup, awake before the first frame.</summary>
        protected static void Dialog(DialogSystemInternal.DialogSystemSettings settings, ActorLookup actors, params Conversation[] conversations)
        {
            var db = ScriptableObject.CreateInstance<ConversationDatabase>();
            db.Conversations = conversations.ToList();
            var go = new GameObject("DialogSystem");
            go.SetActive(false);
            var system = go.AddComponent<DialogSystem>();
            system.Database = db;
            system.Actors = actors;
            system.InitSettings = settings;
            go.SetActive(true);
        }
    }
}
