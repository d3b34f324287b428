using UnityEngine;
using System.Collections.Generic;
using System;
using ObvoLin.TimeManagement;
using ObvoLin.Quests;
namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// Static hub holding the database, lookups, UI views and every running conversation keyed by
    /// conversation ID; at most one controller per ID.
    /// </summary>
    public static class DialogSystemInternal
    {
        [Serializable]
        public struct DialogSystemSettings
        {
            public bool SkipEnabled;
            public float SkipTime;
            public DialogActor Player;
        }

        public static DialogSystemSettings  settings { get; private set; }

        public static ConversationDatabase  database
        {
            get {return m_database;}
        }

        public static VariableLookup        variables
        {
            get {return _variables;}
        }

        public static ActorLookup           actors
        {
            get {return _actors;}
        }

        public static QuestLookup     quests
        {
            get {return _quests;}
        }

        public static Dictionary<int, ConversationController>   activeConversations {get {return m_activeConversations;}}
        public static List<QueuedConversationData> queuedConversations { get { return _queuedConversations; } }

        // Events
        public delegate void DialogSystemEvent(int conversationID);
        public static event DialogSystemEvent onConversationStarted;
        public static event DialogSystemEvent onConversationFinished;
        public static event DialogSystemEvent onConversationStopped;

        public static void RegisterResponseMenu(ResponseMenu r)
        {
            m_responseMenu = r;
        }
        public static void RegisterSubtitleView(SubtitleView r)
        {
            m_subtitles = r;
        }
        public static void RegisterInventoryUI(IInventoryUI r)
        {
            _inventoryUI = r;
        }
        public static void RegisterInventoryUIItemSelect(IInventoryUIItemSelect r)
        {
            _inventoryUIItemSelect = r;
        }

        /// <summary>
        /// Real time from the time manager, not game time, so conversations use the clock the time
        /// manager exposes.
        /// </summary>
        public static float                     currentTime { 
            get {return TimeManager.currentTimeReal;} }
        public static GameTimeContainer         currentTimeContainer { 
            get {return TimeManager.currentTimeContainer;} }
        public static bool ShouldUpdateNodes {
            get {return TimeManager.ShouldUpdate(UpdateMode.MainLoop);}
        }

        /// <summary>
        /// The database is required here, while variables and actors may be missing and are then
        /// skipped.
        /// </summary>
        public static void Init(ConversationDatabase db, VariableLookup v, ActorLookup a, DialogSystemSettings initSettings)
        {
            settings = initSettings;

            m_database = db;
            m_database.Initialize();

            _variables = v;
            // Unity objects use the implicit bool test, which also treats a destroyed object as
            // missing.
            if(_variables)
            {
                _variables.Initialize();
            }

            _actors = a;
            if(_actors)
            {
                _actors.Init();
            }
        }

        public static void InitQuests(QuestLookup q, TaskLookup t)
        {
            _quests = q;
            if(_quests != null)
                _quests.Init();
        }

        public static void ResetSimStatus(bool all)
        {
            if(m_database == null)
                return;

            m_database.ResetSimStatus(all);
        }

        public static void ResetSimStatus(ref List<ConversationSaveData> d)
        {
            if(m_database == null)
                return;
            
            m_database.ResetSimStatus(ref d);
        }

        public static void ResetVariables(bool all)
        {
            if(!_variables) return;
            _variables.ResetVariables(all);
        }

        public static void ResetActors(bool all)
        {
            if(!_actors) return;
            _actors.ResetActors();
        }

        public static void ResetActors(ref List<ActorSaveData> d)
        {
            if(!_actors) return;
            _actors.Load(ref d);
        }

        public static void ResetActorsPost(ref List<ActorSaveData> d)
        {
            if(!_actors) return;
            _actors.LoadPost(ref d);
        }

        public static void ResetVariables(ref List<VariableSaveData> d, bool willReset)
        {
            if(!_variables) return;
            _variables.ResetVariables(ref d, willReset);
        }

        public static void StopAllConversations(bool silently)
        {
            // Stop and FinishConversation must not change m_activeConversations while the keys are
            // being enumerated, or the loop throws.
            foreach(int key in m_activeConversations.Keys)
            {
                m_activeConversations[key].Stop(false);
                if(!silently)
                    m_activeConversations[key].FinishConversation();
            }
            // With silently set, FinishConversation is never called, so finish events are not
            // raised.
            m_activeConversations.Clear();
            m_conversationsToRemove.Clear();
        }

        public static void StopAllConversationsExcept(Conversation exeption, bool silently)
        {
            m_conversationsToRemove.Clear();
            // Keys are collected first and removed after the loop, because removing during
            // enumeration throws.
            foreach(int key in m_activeConversations.Keys)
            {
                if(m_activeConversations[key].conversation == exeption) continue;

                m_activeConversations[key].Stop(false);
                if(!silently)
                    m_activeConversations[key].FinishConversation();

                m_conversationsToRemove.Add(key);
            }

            for(int x = 0; x < m_conversationsToRemove.Count; ++x)
            {
                m_activeConversations.Remove(m_conversationsToRemove[x]);
            }
            m_conversationsToRemove.Clear();
        }

        /// <summary>
        /// Finished conversations are not removed from the dictionary here, so the caller or the
        /// next Update has to clear them.
        /// </summary>
        public static void StopConversationsWithActor(DialogActor a)
        {
            List<int> Stop = new List<int>();

            foreach(int key in m_activeConversations.Keys)
            {
                if(m_activeConversations[key].conversation.currentParticipants.Contains(a))
                {
                    Stop.Add(key);
                }
            }

            for(int x = 0; x < Stop.Count; ++x)
            {
                m_activeConversations[Stop[x]].Stop(false);
                m_activeConversations[Stop[x]].FinishConversation();
            }
        }

        /// <summary>
        /// All or nothing: if any matching conversation outranks priority, it returns false before
        /// stopping any of them.
        /// </summary>
        public static bool StopConversationsWithActor(ConversationController ignore, List<DialogActor> a, int priority)
        {
            List<int> Stop = new List<int>();

            foreach(int key in m_activeConversations.Keys)
            {
                if(m_activeConversations[key] == ignore)
                    continue;

                for(int i = 0; i < a.Count; ++i)
                {
                    if(m_activeConversations[key].conversation.currentParticipants.Contains(a[i]))
                    {
                        // Equal priority does not block, so a new conversation displaces one of
                        // the same rank.
                        if(m_activeConversations[key].conversationPriority > priority)
                        {
                            return false;
                        }
                        Stop.Add(key);
                        break;
                    }
                }
            }
            
            
            for(int x = 0; x < Stop.Count; ++x)
            {
                m_activeConversations[Stop[x]].Stop(false);
                m_activeConversations[Stop[x]].FinishConversation();
            }

            return true;
        }

        public static void StopConversationsWithActor(ConversationController ignore, DialogActor a)
        {
            List<int> Stop = new List<int>();

            foreach(int key in m_activeConversations.Keys)
            {
                if(m_activeConversations[key] == ignore)
                    continue;

                if(m_activeConversations[key].conversation.currentParticipants.Contains(a))
                {
                    Stop.Add(key);
                }
            }

            for(int x = 0; x < Stop.Count; ++x)
            {
                m_activeConversations[Stop[x]].Stop(false);
                m_activeConversations[Stop[x]].FinishConversation();
            }
        }

        public static void StopConversation(int id, bool instant = true)
        {
            ConversationController controller;
            if(m_activeConversations.TryGetValue(id, out controller))
            {
                controller.Stop(false);
                controller.FinishConversation();
                m_activeConversations.Remove(id);
            }
        }

        /// <summary>
        /// Unlike the ID overload, Stop is not called first; only FinishConversation runs.
        /// </summary>
        public static void StopConversation(ConversationController controller, bool instant = true)
        {
            controller.FinishConversation();
            m_activeConversations.Remove(controller.conversation.conversationID);
        }

        public static void Update(float delta)
        {
            // Update may remove or add controllers; if the count changes, enumeration stops at
            // once to avoid the invalidated-enumerator exception.
            int count = m_activeConversations.Count;
            foreach(int convoID in m_activeConversations.Keys)
            {
                m_activeConversations[convoID].Update(delta);

                if(count != m_activeConversations.Count)
                    break;

                // Finished conversations are only marked here and are finished and removed after
                // the loop.
                if(m_activeConversations[convoID].IsFinished)
                {
                    m_conversationsToRemove.Add(convoID);
                }
            }

            for(int x = 0; x < m_conversationsToRemove.Count; ++x)
            {
                m_activeConversations[m_conversationsToRemove[x]].FinishConversation();
                m_activeConversations.Remove(m_conversationsToRemove[x]);
            }
            m_conversationsToRemove.Clear();
            
            // Queued conversations start only after finished ones are removed, so the one just
            // ended no longer blocks them.
            TryStartQueuedConversations();
        }

        public static void TryFinishConversations()
        {
            m_conversationsToRemove.Clear();
            foreach(int convoID in m_activeConversations.Keys)
            {
                if(m_activeConversations[convoID].IsFinished)
                {
                    m_conversationsToRemove.Add(convoID);
                }
            }

            for(int x = 0; x < m_conversationsToRemove.Count; ++x)
            {
                m_activeConversations[m_conversationsToRemove[x]].FinishConversation();
                m_activeConversations.Remove(m_conversationsToRemove[x]);
            }

            m_conversationsToRemove.Clear();
        }

        static List<QueuedConversationData> _queuedConversations = new List<QueuedConversationData>();

        /// <summary>
        /// A conversation is queued at most once; a second request for the same conversation is
        /// dropped, even if its entry or priority differs.
        /// </summary>
        public static void QueueConversation(QueuedConversationData d)
        {
            if(_queuedConversations.Find(item => item.Conversation == d.Conversation) != null)
                return;

            _queuedConversations.Add(d);
        }

        public static void UnqueueConversation(Conversation d)
        {
            QueuedConversationData data = _queuedConversations.Find(item => item.Conversation == d);
            if(data != null)
                _queuedConversations.Remove(data);
        }

        /// <summary>
        /// At most one queued conversation starts per call, and none while the player is in a
        /// conversation.
        /// </summary>
        public static void TryStartQueuedConversations()
        {
            if(IsPlayerInConversation()) return;

            foreach(QueuedConversationData conversation in _queuedConversations)
            {
                if(IsConversationActive(conversation.Conversation)) continue;

                ConversationController controller = CreateConversation(conversation.Conversation);
                if(controller != null)
                {
                    controller.Start(0f, conversation.Entry, conversation.Priority);
                    // Removing inside the foreach is only allowed because the break follows at
                    // once.
                    _queuedConversations.Remove(conversation);
                    break;
                }
            }
        }

        public static ConversationStartData StartConversation(Conversation convo,
            List<DialogActor> actors,
            Conversation.StartType startType,
            float startTime = 0f,
            int startEntry = -1,
            InterruptionData interruptionData = default(InterruptionData),
            bool force = false,
            string branch = null,
            int convoPri = 0)
        {
            return StartConversation(convo, actors, startType, currentTimeContainer, startTime, startEntry, interruptionData, force, branch, convoPri);
        }

        public static ConversationStartData StartConversation(Conversation convo,
            List<DialogActor> actors,
            Conversation.StartType startType,
            GameTimeContainer curTime,
            float startTime = 0f,
            int startEntry = -1,
            InterruptionData interruptionData = default(InterruptionData),
            bool force = false,
            string branch = null,
            int convoPri = 0)
        {
            if(IsConversationActive(convo.conversationID))
            {
                var controller = GetConversationController(convo);

                // A null, empty or "main" branch means the main branch, whose active state is
                // tracked under the name "init".
                bool convoIsMainBranch = string.IsNullOrEmpty(branch) || branch == "main";
                // A plain Start on a running branch fails unless force is set.
                if(startType == Conversation.StartType.Start
                && controller.IsBranchActive(convoIsMainBranch ? "init": branch) && !force)
                {
                    return new ConversationStartData(){Result = ConversationStartResult.Failed};
                }

                // Joining always adds the player to the conversation, whichever actors were
                // passed.
                if(startType == Conversation.StartType.Join || startType == Conversation.StartType.StartOrJoin)
                {
                    controller.JoinConversation(settings.Player);
                    if(interruptionData.Enabled)
                    {
                        controller.Interrupt(interruptionData);
                    }

                    return new ConversationStartData(){Result = ConversationStartResult.Success, Joined = true};
                }
                else
                {
                    if(startType == Conversation.StartType.StartOrGotoEntry)
                    {
                        controller.StartBranchOrSkipToNode(startEntry,branch, convoIsMainBranch);
                    }
                    else if(startType == Conversation.StartType.StartOrGotoAbort)
                    {
                        controller.StartBranchOrSkipToAbortNode(startEntry, branch, convoIsMainBranch);
                    }
                    else if(startType == Conversation.StartType.Start)
                    {
                        // If a branch 'init' was started, we switch to it here. No need for a gotoEntry then.
                        if(controller.IsBranchActive(convoIsMainBranch ? "init": branch))
                        {
                            // Force-recreating stops and finishes the old controller, so its
                            // branch restarts from scratch.
                            controller = CreateConversation(convo, true);
                            if(controller == null)
                                return new ConversationStartData(){Result = ConversationStartResult.Failed};

                            return (actors == null || actors.Count == 0)
                                ? controller.Start(curTime, startTime, startEntry, convoPri, branch)
                                : controller.Start(curTime, startTime, startEntry, actors, convoPri, branch);
                        }
                        else
                        {
                            controller.StartBranch(startEntry, branch, curTime, convoIsMainBranch);
                        }
                    }

                    return new ConversationStartData(){Result = ConversationStartResult.Success};
                }
            }
            else if(startType == Conversation.StartType.Start
            || startType == Conversation.StartType.StartOrGotoEntry
            || startType == Conversation.StartType.StartOrJoin
            || startType == Conversation.StartType.StartOrGotoAbort)
            {
                var controller = CreateConversation(convo, force);
                if(controller == null)
                    return new ConversationStartData(){Result = ConversationStartResult.Failed};

                ConversationStartData r = (actors == null || actors.Count == 0)
                    ? controller.Start(curTime, startTime, startEntry, convoPri, branch)
                    : controller.Start(curTime, startTime, startEntry, actors, convoPri, branch);
                
                // Joined marks a StartOrJoin that had to start a new conversation.
                r.Joined = startType == Conversation.StartType.StartOrJoin;

                return r;
            }

            // A Join request for a conversation that is not running fails.
            return new ConversationStartData(){Result = ConversationStartResult.Failed};
        }
        
        /// <summary>
        /// This overload always starts at entry -1 with priority 0 and does not take the player's
        /// time container.
        /// </summary>
        public static bool StartConversation(Conversation c, out ConversationController controller, float startTime = 0f)
        {
            if(IsConversationActive(c.conversationID))
            {
                Debug.LogWarning(string.Format("Conversation {0} is already active.", c.conversationName));
                controller = null;
                return false;
            }
            else
            {
                controller = new ConversationController(c, -1);
                controller.Start(startTime, -1, 0);
                m_activeConversations.Add(c.conversationID, controller);
                return true;
            }
        }

        public static ConversationController GetOrCreateConversation(Conversation c)
        {
            var o = GetConversationController(c);
            if(o == null)
                o = CreateConversation(c);

            return o;
        }

        /// <summary>
        /// Returns null when the conversation is already running and force is false; with force,
        /// the running one is stopped and finished first.
        /// </summary>
        public static ConversationController CreateConversation(Conversation c, bool force = false)
        {
            if(IsConversationActive(c.conversationID))
            {
                if(!force)
                    return null;
                
                StopConversation(c.conversationID, true);
            }

            var controller = new ConversationController(c, -1);
            
            m_activeConversations.Add(c.conversationID, controller);
            
            return controller;
        }

        public static ConversationController GetConversationController(Conversation c)
        {
            ConversationController controller = null;
            m_activeConversations.TryGetValue(c.conversationID, out controller);
            return controller;
        }

        public static bool IsConversationActive(Conversation c)
        {
            return IsConversationActive(c.conversationID);
        }

        public static bool IsConversationActive(int id)
        {
            return m_activeConversations.ContainsKey(id);
        }

        /// <summary>
        /// Finished controllers still in the dictionary are ignored until Update removes them.
        /// </summary>
        public static bool IsActorInConversation(DialogActor a)
        {
            foreach(ConversationController c in m_activeConversations.Values)
            {
                if(c.IsFinished)
                    continue;
                
                if(c.conversation.currentParticipants.Contains(a))
                    return true;
            }
            return false;
        }

        public static bool IsPlayerInConversation()
        {
            foreach(ConversationController c in m_activeConversations.Values)
            {
                if(c.IsFinished)
                    continue;

                if(c.conversation.playerInConversation)
                    return true;
            }
            return false;
        }

        public static bool IsPlayerInConversationWithHigherPriority(int pri)
        {
            foreach(ConversationController c in m_activeConversations.Values)
            {
                if(c.IsFinished)
                    continue;

                if(c.conversation.playerInConversation && c.conversationPriority > pri)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike the overloads above, a finished but not yet removed conversation still counts as
        /// active here.
        /// </summary>
        public static bool IsActorInConversation(Conversation conversation, DialogActor a)
        {
            if(IsConversationActive(conversation.conversationID))
            {
                return conversation.currentParticipants.Contains(a);
            }
            return false;
        }

        /// <summary>
        /// Returns 0 when no subtitle view is registered.
        /// </summary>
        public static int DisplaySubtitle(Subtitle s)
        {
            if(m_subtitles)
            {
                return m_subtitles.DisplaySubtitle(s);
            }
            return 0;
        }

        public static void HideSubtitle(int id, bool skipped = false)
        {
            if(m_subtitles)
            {
                m_subtitles.HideSubtitle(id, skipped);
            }
        }

        public static void DisplayResponses(
            List<RuntimeDialogChoice> choices,
            ConversationController controller,
            int branchID,
            ChoiceDisplayData data)
        {
            if(m_responseMenu)
            {
                m_responseMenu.DisplayResponses(choices, controller, branchID, data);
            }
        }

        public static void CloseResponses()
        {
            if(m_responseMenu)
            {
                m_responseMenu.Close();
            }
        }

        /// <summary>
        /// Unlike the other UI wrappers, this does not check that a response menu is registered.
        /// </summary>
        public static bool isResponsesVisible { get { return m_responseMenu.isResponsesVisible; } }

        public static void SetSubtitlesVisible(bool subsVisible, bool responsesVisible)
        {
            if(m_subtitles)
            {
                m_subtitles.SetVisible(subsVisible);
            }
            if(m_responseMenu)
            {
                m_responseMenu.SetVisible(responsesVisible);
            }
        }

        public static void StartSkip()
        {
            foreach(var c in m_activeConversations.Values)
            {
                if(c.conversation.playerInConversation) c.StartSkip();
            }
        }

        public static void SkipHeld(float delta)
        {
            // A skip may start another conversation, so the loop runs over a copy.
            foreach(var c in new List<ConversationController>(m_activeConversations.Values))
            {
                // Time.deltaTime is passed rather than the delta argument.
                if(c.conversation.playerInConversation) c.SkipHeld(Time.deltaTime);
            }
        }

        public static void EndSkip()
        {
            foreach(var c in m_activeConversations.Values)
            {
                if(c.conversation.playerInConversation) c.EndSkip();
            }
        }

        public static void SkipInstant()
        {
            foreach(var c in new List<ConversationController>(m_activeConversations.Values))
            {
                if(c.conversation.playerInConversation) c.SkipInstant();
            }
        }

        public static void SkipToNextNode()
        {
            foreach(var c in new List<ConversationController>(m_activeConversations.Values))
            {
                if(c.conversation.playerInConversation) c.SkipToNextNode();
            }
        }

        public static void WaitForInventoryOpened(InventoryOpenData d)
        {
            if(_inventoryUI != null)
            {
                _inventoryUI.WaitForInventoryOpened(d);
            }
        }

        public static void AbortWaitForInventoryOpened()
        {
            if(_inventoryUI != null)
            {
                _inventoryUI.AbortWaitForInventoryOpened();
            }
        }

        public static void WaitForItems(WaitForItemsData d)
        {
            if(_inventoryUIItemSelect != null)
            {
                _inventoryUIItemSelect.WaitForItem(d);
            }
        }

        public static void AbortWaitForItems()
        {
            if(_inventoryUIItemSelect != null)
            {
                _inventoryUIItemSelect.AbortWaitForItem();
            }
        }

        public static void WaitForWatchFilled(WaitForItemsData d)
        {
            if(_inventoryUI != null)
            {
                _inventoryUI.WaitForWatchFilled(d);
            }
        }

        public static void AbortWaitForWatchFilled()
        {
            if(_inventoryUI != null)
            {
                _inventoryUI.AbortWaitForWatchFilled();
            }
        }

        public static void ConversationStarted(Conversation c)
        {
            if(onConversationStarted != null)
                onConversationStarted(c.conversationID);
        }

        public static void ConversationStopped(Conversation c)
        {
            if(onConversationStopped != null)
                onConversationStopped(c.conversationID);
        }

        public static void ConversationFinished(Conversation c)
        {
            if(onConversationFinished != null)
                onConversationFinished(c.conversationID);
        }

        /// <summary>
        /// Each controller can shorten the jump; the shortened amount feeds into the next
        /// controller, so the result is the tightest limit. Example: a 10 h jump cut to 4 h gives
        /// currentTime + 4 h. Always returns true.
        /// </summary>
        public static bool TryTravelingToTime(GameTime currentTime, GameTime targetTime, out GameTime adjustedTime)
        {
            GameTime timeToTarget = targetTime - currentTime;
            GameTime adjustedByAmount = timeToTarget;

            adjustedTime = targetTime;

            foreach(ConversationController c in m_activeConversations.Values)
            {
                if(!c.TryTravelingToTime(adjustedByAmount, out adjustedByAmount))
                {
                    adjustedTime = currentTime + adjustedByAmount;
                }
            }
            return true;
        }

        public static void DisableAllSubtitlesAndDialogue()
        {
            foreach(ConversationController c in m_activeConversations.Values)
            {
                c.DisableAllSubtitlesAndDialogue();
            }
        }

        public static void RebindAllSubtitlesAndDialogue()
        {
            foreach(ConversationController c in m_activeConversations.Values)
            {
                c.RebindAllSubtitlesAndDialogue();
            }
        }

        public static void FastForwardAllConversations(float from, float delta)
        {
            // Steps passed may start another conversation, so the loop runs over a copy.
            foreach(ConversationController c in new List<ConversationController>(m_activeConversations.Values))
            {
                c.FastForward(from, delta);
            }

            // Fast-forwarding can end conversations, so they are finished and removed at once,
            // without waiting for Update.
            TryFinishConversations();
        }

        public static List<ActiveConversationSaveData> SaveActiveConversations()
        {
            List<ActiveConversationSaveData> data = new List<ActiveConversationSaveData>();
            foreach(ConversationController c in m_activeConversations.Values)
            {
                var dat = new ActiveConversationSaveData();
                // The conversation ID is stored so loading can look the conversation up in the
                // database again.
                dat.I = c.conversation.conversationID;
                c.Save(ref dat);
                data.Add(dat);
            }
            return data;
        }

        public enum LoadType
        {
            TravelForward,
            TravelBackward,
            EnterArea,
            LoadGame
        }

        public static void LoadActiveConversations(ref List<ActiveConversationSaveData> data, float scrubForward, LoadType loadType)
        {
            // Existing conversations are cleared without finish events before the saved ones are
            // rebuilt.
            StopAllConversations(true);
            for(int x = 0; x < data.Count; ++x)
            {
                var controller = CreateConversation(database.GetConversationByID(data[x].I));
                // Only backward travel is flagged to the controller; the other load types all
                // start the same way.
                controller.Start(data[x], scrubForward, loadType == LoadType.TravelBackward);
            }
        }

        static ConversationDatabase m_database;

        static VariableLookup       _variables;

        static ActorLookup          _actors;

        static QuestLookup    _quests;

        static Dictionary<int, ConversationController>  m_activeConversations = new Dictionary<int, ConversationController>();
        static ResponseMenu                             m_responseMenu;
        static SubtitleView                             m_subtitles;
        static IInventoryUI                    _inventoryUI;
        static IInventoryUIItemSelect                   _inventoryUIItemSelect;

        static List<int>    m_conversationsToRemove = new List<int>();
    }
}
