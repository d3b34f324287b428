/*
 * Keeps the project's list of Conversation assets and fans calls out to each of them:
 * initialization, lookup by name or ID, resetting progress, editor searches that only log their
 * results, and saving or loading which nodes have been displayed. There are two parallel save
 * tracks. The session track uses conversationStarted and each node's nodeDisplayed. The permanent
 * track uses conversationEverStarted and nodeEverDisplayed. Saving builds one ConversationSaveData
 * per qualifying conversation. Loading matches each entry back to a conversation through
 * GetConversationByID.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

using ObvoLin.Audio;

namespace ObvoLin.DialogSystem {
    [CreateAssetMenu(menuName = "ObvoLin/DialogSystem/ConversationDatabase")]
    public class ConversationDatabase : ScriptableObject {
        [HideInInspector, SerializeField] private int m_currentConversationID = -1;

        public List<Conversation> Conversations;

        /// <summary>
        /// Run this before saving. Conversation.Initialize calls Validate, which recomputes the
        /// unserialized highest node ID. Until that happens the ID stays at -1, so
        /// Conversation.SaveSimStatus returns early and the entry keeps an empty S array.
        /// </summary>
        public void Initialize() {
            for(int i = 0; i < Conversations.Count; i++) {
                Conversations[i].Initialize();
            }
        }

        /// <summary>
        /// Check if a conversation exists.
        /// </summary>
        /// <param name="conversationName">Conversation name.</param>
        /// <returns>Conversation exists.</returns>
        public bool HasConversation(string conversationName) {
            for(int i = 0; i < Conversations.Count; i++) {
                // Names are compared exactly with ==, so matching is case-sensitive.
                if(Conversations[i].conversationName == conversationName)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Get a conversation with a given ID.
        /// </summary>
        /// <param name="id">ID of the conversation.</param>
        /// <returns>Conversation.</returns>
        public Conversation GetConversationByID(int id) {
            // Returns the first conversation with that ID, so a later duplicate ID can never be
            // reached. Returns null when no conversation matches.
            for(int i = 0; i < Conversations.Count; i++) {
                if(Conversations[i].conversationID == id)
                    return Conversations[i];
            }
            return null;
        }

        public void ResetSimStatus(bool all) {
            for(int i = 0; i < Conversations.Count; i++) {
                Conversations[i].ResetSimStatus(all);
            }
        }

        /// <summary>
        /// Only session status is cleared, so permanent status survives. A null list leaves every
        /// conversation in the reset state.
        /// </summary>
        public void ResetSimStatus(ref List<ConversationSaveData> d) {
            ResetSimStatus(false);
            if(d != null) {
                LoadSimStatus(ref d);
            }
        }

        public void FindConditions(string typeName) {
            Assembly assembly = typeof(Condition).Assembly;
            // The name is resolved inside the assembly that defines Condition, with the namespace
            // prefixed. For example "Foo" becomes "ObvoLin.DialogSystem.Foo".
            Type t = assembly.GetType("ObvoLin.DialogSystem." + typeName);
            if(t == null) {
                Debug.LogError("Type not found.");
                return;
            }
            for(int i = 0; i < Conversations.Count; i++) {
                Conversations[i].FindConditionOfType(t);
            }
        }

        public void FixConditions() {
        }

        public void FindSequences(string typeName) {
            Assembly assembly = typeof(NodeSequence).Assembly;
            Type t = assembly.GetType("ObvoLin.DialogSystem." + typeName);
            if(t == null) {
                Debug.LogError("Type not found.");
                return;
            }
            for(int i = 0; i < Conversations.Count; i++) {
                Conversations[i].FindSequencesOfType(t);
            }
        }

        /// <summary>
        /// The total is only logged and not returned.
        /// </summary>
        public void DoWordCount() {
            int count = 0;
            for(int i = 0; i < Conversations.Count; ++i) {
                count += Conversations[i].DoWordCount();
            }
            Debug.Log("Total words: " + count);
        }

        /// <summary>
        /// Save the simulation status of conversation nodes in the database.
        /// This does cause extra garbage collection on save, so use wisely!
        /// </summary>
        /// <returns>SimStatuse data.</returns>
        public List<ConversationSaveData> SaveSimStatus() {
            List<ConversationSaveData> d = new List<ConversationSaveData>();
            for(int i = 0; i < Conversations.Count; i++) {
                // Conversations are skipped if they opted out of saving or have not started since
                // the last reset. A started conversation whose highest node ID is negative still
                // gets an entry, with an empty S array.
                if(!Conversations[i].saveSimStatus)
                    continue;
                if(!Conversations[i].conversationStarted)
                    continue;
                ConversationSaveData data = new ConversationSaveData();
                data.I = Conversations[i].conversationID;
                data.ST = true;
                // Packs each node's nodeDisplayed flag at the bit index equal to its NodeID, using
                // 32 bits per int. For example, a highest NodeID of 40 gives 41 bits, which rounds
                // up to 2 ints.
                Conversations[i].SaveSimStatus(ref data);
                d.Add(data);
            }
            return d;
        }

        /// <summary>
        /// Load the simulation status of conversation nodes in the database.
        /// </summary>
        /// <param name="d">SimStatus data.</param>
        public void LoadSimStatus(ref List<ConversationSaveData> d) {
            if(d is null)
                return;
            for(int i = 0; i < d.Count; i++) {
                // Entries whose ID matches no conversation are ignored. Loading a matched entry
                // marks that conversation as started and as ever started.
                Conversation c = GetConversationByID(d[i].I);
                if(c != null)
                    c.LoadSimStatus(ref d[i].S);
            }
        }

        /// <summary>
        /// Mirrors SaveSimStatus but filters on conversationEverStarted and packs
        /// nodeEverDisplayed. Loading this data sets only conversationEverStarted.
        /// </summary>
        public List<ConversationSaveData> SavePermanentSimStatus() {
            List<ConversationSaveData> d = new List<ConversationSaveData>();
            for(int i = 0; i < Conversations.Count; i++) {
                if(!Conversations[i].saveSimStatus)
                    continue;
                if(!Conversations[i].conversationEverStarted)
                    continue;
                ConversationSaveData data = new ConversationSaveData();
                data.ST = true;
                data.I = Conversations[i].conversationID;
                Conversations[i].SavePermanentSimStatus(ref data);
                d.Add(data);
            }
            return d;
        }

        /// <summary>
        /// Load the simulation status of conversation nodes in the database.
        /// </summary>
        /// <param name="d">SimStatus data.</param>
        public void LoadPermanentSimStatus(ref List<ConversationSaveData> d) {
            if(d is null)
                return;
            for(int i = 0; i < d.Count; i++) {
                Conversation c = GetConversationByID(d[i].I);
                if(c != null)
                    c.LoadPermanentSimStatus(ref d[i].S);
            }
        }

        public bool IsUsingDialogReference(DialogReference a) {
            // Stops at the first conversation that uses the reference.
            for(int i = 0; i < Conversations.Count; i++) {
                if(Conversations[i].IsUsingDialogReference(a))
                    return true;
            }
            return false;
        }
    }
}
