using System;
using System.Collections.Generic;
using System.Text;
using ObvoLin.TimeManagement;
using UnityEngine;

namespace ObvoLin.DialogSystem;

public class ConversationController : ISequenceController, IConversationController
{
    public Conversation conversation { get; private set; }

    public bool HasStarted { get; private set; }
    public bool IsFinished { get; private set; }
    public bool FinishSilently { get; private set; }
    public bool FinishedEventSent { get; private set; }

    public int conversationPriority { get; private set; }

    public enum ConversationMessageType
    {
        ConversationStarted,
        ConversationFinished
    }

    public int dynamicTransitionTarget => _dynamicTransitionTarget;
    private int _dynamicTransitionTarget = -1;
    private int _lastNodeEntered = -1;
    private int _finishedNode = -1;
    private Conversation.ConversationEventType m_finishType;

    private float _currentSkipTime = 0;
    float IConversationController.skipPercent => _currentSkipTime / DialogSystemInternal.settings.SkipTime;
    bool IConversationController.playerInConversation => conversation.playerInConversation;

    private List<NodeBranch> m_branchesToRemove = new List<NodeBranch>();
    private List<NodeBranch> m_branches = new List<NodeBranch>();

    private int m_initNode;
    private int _currentBranchID = 0;

    private int GetNextBranchID()
    {
        _currentBranchID++;
        return _currentBranchID;
    }

    private enum InventoryEvent
    {
        None,
        Opened,
        ItemSelect,
        WatchSlotInteract
    }

    private InventoryEvent _waitingForInventoryEvent = InventoryEvent.None;

    private ChoiceDisplayData _choiceDisplayData;
    private int _cachedChoiceBranch;
    private int _cachedChoiceNode;

    public List<RuntimeDialogChoice> currentlyDisplayedChoices => m_currentlyDisplayedChoices;
    public bool displayingChoices { get; private set; }
    public bool displayingSkips { get; private set; }

    private List<RuntimeDialogChoice> m_currentlyDisplayedChoices = new List<RuntimeDialogChoice>();

    private IConversationBinding _sceneBinding;
    public bool hasSceneBinding { get; private set; }

    private InventoryItem _interactedItem;
    private Inventory.ItemData _interactedItemData;

    public int SubtitlePriority = 0;

    public ConversationController(Conversation c, int initNode = -1)
    {
        conversation = c;
        m_initNode = initNode;

        if (m_initNode < 0)
            m_initNode = conversation.initNode;

        HasStarted = false;

        ClearChoicesToDisplay();
    }

    public void SetSceneBinding(IConversationBinding c)
    {
        _sceneBinding = c;
        hasSceneBinding = _sceneBinding != null;

        for (int i = 0; i < m_branches.Count; i++)
        {
            m_branches[i].OnDialogIsAudibleChanged();
        }
    }

    public void RefreshSubtitleDisplay()
    {
        for (int i = 0; i < m_branches.Count; i++)
        {
            m_branches[i].OnDialogIsAudibleChanged();
        }
    }

    public bool ShouldDisplaySubtitle(DialogActor a)
    {
        if (!a)
            return false;
        else if (a.alwaysDisplaySubtitle)
            return true;
        else if (!hasSceneBinding)
            return false;
        else return _sceneBinding.ShouldDisplaySubtitle(a);
    }
    
    public bool ShouldSetNodeDisplayed(DialogActor a)
    {
        if (!hasSceneBinding)
            return false;
        else if (!a)
            return true;
        else if (a.alwaysDisplaySubtitle)
            return true;  
        else return _sceneBinding.ShouldDisplaySubtitle(a);
    }

    public bool IsActorPresent(DialogActor a)
    {
        return ShouldSetNodeDisplayed(a);
    }

    public DialogAudioOverrideData GetAudioOverrideData(DialogActor a)
    {
        if (!a || !hasSceneBinding)
            return DialogAudioOverrideData.defaultData;
        else
            return _sceneBinding.GetAudioOverrideData(a);
    }

    public void Update(float delta)
    {
        if (IsFinished)
            return;

        if (!HasStarted)
            return;

        for (int i = 0; i < m_branches.Count; i++)
        {
            m_branches[i].Update(delta);

            if (m_branches[i].branchFinished)
            {
                m_branchesToRemove.Add(m_branches[i]);
            }
        }

        for (int i = 0; i < m_branchesToRemove.Count; i++)
        {
            FinishBranch(m_branchesToRemove[i]);
        }

        m_branchesToRemove.Clear();

        if (m_branches.Count <= 0)
        {
            SetFinished(Conversation.ConversationEventType.Finished, _lastNodeEntered);
        }
    }
    
    public void DisableAllSubtitlesAndDialogue()
    {
        for (int i = 0; i < m_branches.Count; i++)
        {
            m_branches[i].currentNode.DisableAllSubtitlesAndDialogue();
        }
    }

    public void RebindAllSubtitlesAndDialogue()
    {
        for (int i = 0; i < m_branches.Count; i++)
        {
            m_branches[i].currentNode.RebindAllSubtitlesAndDialogue();
        }
    }

    public void FastForward(float from, float delta)
    {
        if (IsFinished)
            return;

        m_branchesToRemove.Clear();
        
        for (int branchIdx = 0; branchIdx < m_branches.Count; branchIdx++)
        {
            var time = new GameTimeContainer
            {
                gameTimeReal = from,
                timeSinceGameStart = TimeManager.gameTimeSinceLevelLoad
            };
            
            if (m_branches[branchIdx].currentNode == null)
                continue;

            if (m_branches[branchIdx].branchFinished)
            {
                m_branchesToRemove.Add(m_branches[branchIdx]);
                continue;
            }
            
            if (m_branches[branchIdx].currentNode.waitingForChoices)
                continue;

            var node = m_branches[branchIdx].currentNode.node;

            var totalTime = node.CalculateNodeTotalTime();

            var remainingTime = totalTime - m_branches[branchIdx].currentNode.nodeLocalTime;
            var remainingDialogDelta = delta;

            while (true)
            {
                if (remainingTime <= remainingDialogDelta)
                {
                    remainingDialogDelta -= remainingTime;

                    //if the next node is a choice node... get choices and store them but dont display them yet.
                    if (node.hasChoices)
                    {
                        var choices = GetChoices(node);
                        SetChoicesToDisplay(choices, false, node.choicePreset);
                    }

                    if (node.waitForChoice)
                    {
                        m_branches[branchIdx].StartNode(node, time, remainingTime);
                        
                        //branch has started waiting for choice
                        //break so we stop moving forward in time
                        break;
                    }
                    else
                    {
                        //move to next node.
                        time.AddRealtime(remainingTime);
                        node.ScrubPast(this, time);
                        
                        var nextNode = node.GetNext(this);

                        if (nextNode != null)
                        {
                            remainingTime = totalTime = nextNode.CalculateNodeTotalTime();
                            node = nextNode;
                        }
                        else
                        {
                            m_branches[branchIdx].SetFinished();

                            break;
                        }
                    }
                }
                else
                {
                    var timeToSubFinish = (totalTime - remainingTime) + remainingDialogDelta;

                    //stop here, we only simulate up to the time to transition interval
                    m_branches[branchIdx].StartNode(node, time, timeToSubFinish);
                    break;
                }
            }

            if (m_branches[branchIdx].branchFinished)
            {
                m_branchesToRemove.Add(m_branches[branchIdx]);
            }
        }

        for (int i = 0; i < m_branchesToRemove.Count; i++)
        {
            FinishBranch(m_branchesToRemove[i]);
        }

        m_branchesToRemove.Clear();

        if (m_branches.Count <= 0)
        {
            SetFinished(Conversation.ConversationEventType.Finished, _lastNodeEntered);
        }
    }

    public bool TryTravelingToTime(GameTime delta, out GameTime adjustedDelta)
    {
        adjustedDelta = delta;
        var allCanTravel = true; 

        for (int i = 0; i < m_branches.Count; i++)
        {
            if (!m_branches[i].TryTravelingToTime(adjustedDelta, out adjustedDelta))
            {
                allCanTravel = false;
            }
        }
        
        return allCanTravel;
    }

    public bool GetRemainingDuration(float cutoff, out float remainingTime)
    {
        remainingTime = 0;

        for (var i = 0; i < m_branches.Count; i++)
        {
            if (m_branches[i].currentNode == null || m_branches[i].branchFinished)
                continue;

            var timeAddition = m_branches[i].currentNode.node.CalculateNodeTotalTime() - m_branches[i].currentNode.nodeLocalTime;
            var nextNode = m_branches[i].currentNode.node.GetNext(this);
            
            while (nextNode != null)
            {
                if (nextNode.abortFastForward && ShouldSetNodeDisplayed(nextNode.Actor))
                {
                    if (timeAddition > remainingTime)
                        remainingTime = timeAddition;
                    
                    return false;
                }
                
                timeAddition += nextNode.CalculateNodeTotalTime();

                if (timeAddition > cutoff)
                {
                    break;
                }
                
                nextNode = nextNode.GetNext(this);
            }

            if (timeAddition > remainingTime)
                remainingTime = timeAddition;
        }

        return true;
    }

    public static bool GetRemainingDurationInit(Conversation conversation, float cutoff, int fromNode, out float remainingTime)
    {
        remainingTime = 0;

        var startNode = fromNode >= 0 ? fromNode : conversation.initNode;
        var tempController = new ConversationController(conversation);

        var nextNode = conversation.GetNode(startNode);

        while (nextNode != null)
        {
            if (nextNode.abortFastForward)
            {
                return false;
            }
                
            remainingTime += nextNode.CalculateNodeTotalTime();

            if (remainingTime > cutoff)
            {
                break;
            }

            nextNode = nextNode.GetNext(tempController);
        }
        
        return true;
    }

    public ConversationStartData Start(float startTime, int startEntry, int priority, string branch = null)
    {
        return DoStart(DialogSystemInternal.currentTimeContainer, startTime, startEntry, conversation.GetParticipantsAutoJoin(), priority, branch);
    }
    
    public ConversationStartData Start(float startTime, int startEntry, List<DialogActor> participants, int priority, string branch = null)
    {
        return DoStart(DialogSystemInternal.currentTimeContainer, startTime, startEntry, participants, priority, branch);
    }

    public ConversationStartData Start(GameTimeContainer realTime, float startTime, int startEntry, int priority, string branch = null)
    {
        return DoStart(realTime, startTime, startEntry, conversation.GetParticipantsAutoJoin(), priority, branch);
    }
    
    public ConversationStartData Start(GameTimeContainer realTime, float startTime, int startEntry, List<DialogActor> participants, int priority, string branch = null)
    {
        return DoStart(realTime, startTime, startEntry, participants, priority, branch);
    }

    private ConversationStartData DoStart(GameTimeContainer realTime, float startTime, int startEntry, List<DialogActor> participants, int priority, string branch = null)
    {
        if(HasStarted)
            return new ConversationStartData {Result = ConversationStartResult.Failed_Allready_Started};

        conversationPriority = priority;

        HasStarted = true;

        var mainBranch = string.IsNullOrEmpty(branch) || branch == "main";

        conversation.ClearParticipants();
        conversation.AddParticipants(participants);

        if (!DialogSystemInternal.StopConversationsWithActor(this, participants, priority))
            return new ConversationStartData {Result = ConversationStartResult.Failed};

        var initNode = startEntry >= 0 ? startEntry : m_initNode;
        var node = conversation.GetNode(initNode);

        if(node == null)
        {
            Debug.LogWarning("Attempted to start conversation with no initial node.");
            
            SetFinishedSilently(_lastNodeEntered);

            return new ConversationStartData {Result = ConversationStartResult.Failed_No_Initial_Node};
        }

        if (startTime <= 0)
        {
            if (node.canEnter(this))
            {
                SendMessageToParticipants(Conversation.ConversationEventType.Started, node.NodeID);

                AddBranch(node, mainBranch ? "init" : branch, realTime, 0, mainBranch);

                return new ConversationStartData {Result = ConversationStartResult.Success};
            }
        }
        else
        {
            if (!node.canEnter(this))
            {
                SetFinishedSilently(_lastNodeEntered);
                return new ConversationStartData {Result = ConversationStartResult.Failed};
            }
            
            var timeToNode = 0f;

            while (true)
            {
                var nodeTotalTime = node.CalculateNodeTotalTime();

                if (timeToNode + nodeTotalTime > startTime)
                {
                    SendMessageToParticipants(Conversation.ConversationEventType.Started, node.NodeID);

                    AddBranch(node, mainBranch ? "init" : branch, realTime, startTime - timeToNode, mainBranch);

                    DisplayCachedChoices();

                    return new ConversationStartData {Result = ConversationStartResult.Success};
                }
                
                timeToNode += nodeTotalTime;
                node.ScrubPast(this, realTime);

                if (node.hasChoices)
                {
                    var choices = GetChoices(node);
                    SetChoicesToDisplay(choices, false, node.choicePreset);
                }
                
                var nextNode = node.GetNext(this);

                if (nextNode == null)
                {
                    SetFinishedSilently(_lastNodeEntered);
                    DialogSystemInternal.StopConversation(this, true);
                    
                    return new ConversationStartData
                    {
                        Result = ConversationStartResult.Success_And_Finished,
                        FinishedDuration = timeToNode
                    };
                }
                
                node = nextNode;
            }
        }
        
        SetFinishedSilently(_lastNodeEntered);

        return new ConversationStartData {Result = ConversationStartResult.Failed};
    }

    private (ConversationNode, float, float) SimulateTime(ConversationNode startNode, float realCurrentTime, float localStartTime, float startOffset)
    {
        startOffset += localStartTime;
        
        var localfinalTime = 0f;

        var dummyContainer = new GameTimeContainer
        {
            gameTimeReal = realCurrentTime,
            timeSinceGameStart = TimeManager.gameTimeSinceLevelLoad
        };

        var currentNode = startNode;

        while (true)
        {
            var nodeTotalTime = currentNode.CalculateNodeTotalTime();

            if (localfinalTime + nodeTotalTime > startOffset)
            {
                return (currentNode, startOffset - localfinalTime, localfinalTime);
            }

            dummyContainer.gameTimeReal = realCurrentTime + localfinalTime;
            currentNode.ScrubPast(this, dummyContainer);
            localfinalTime += nodeTotalTime;

            var nextNode = currentNode.GetNext(this);

            if (nextNode == null)
            {
                return (null, startOffset, localfinalTime);
            }
                
            currentNode = nextNode;
        }
    }
    
    public ConversationStartData Start(ActiveConversationSaveData data, float scrubForward = 0, bool traveledBack = false)
    {
        if(HasStarted)
            return new ConversationStartData {Result = ConversationStartResult.Failed_Allready_Started};

        HasStarted = true;
        conversationPriority = data.PR;
        _dynamicTransitionTarget = data.DT;
        
        var participants = DialogSystemInternal.actors.GetActors(data.P);
        
        conversation.ClearParticipants();
        conversation.AddParticipants(participants);
        
        if (!DialogSystemInternal.StopConversationsWithActor(this, participants, conversationPriority))
            return new ConversationStartData {Result = ConversationStartResult.Failed};

        Inventory.ItemData itemData = null;
        InventoryItem item = null;

        if (data.IT != null)
        {
            itemData = data.IT;

            if (itemData != null)
            {
                item = itemData.GetDefinition();
            }
        }

        SetInteractedItem(item, itemData);

        var mainBranch = false;
        var failed = false;
        var finalTime = 0f;

        for (int i = 0; i < data.N.Length; i++)
        {
            var n = data.N[i];

            var localStartTime = n.T;
            
            var node = conversation.GetNode(n.I);

            var nodeScrubForward = 0f;

            if (node != null && scrubForward > 0)
            {
                (node, localStartTime, nodeScrubForward) = SimulateTime(node, DialogSystemInternal.currentTime,
                    localStartTime, scrubForward);
            }

            if (node != null && traveledBack && n.M)
            {
                if (node.rewindReplacementNode > 0)
                {
                    var replacementNode = conversation.GetNode(node.rewindReplacementNode);

                    if (replacementNode != null && replacementNode.canEnter(this))
                    {
                        node = replacementNode;
                        localStartTime = 0;
                    }
                }
            }
            
            if (node != null)
            {
                SendMessageToParticipants(Conversation.ConversationEventType.Started, node.NodeID);

                AddBranch(node, n.B, DialogSystemInternal.currentTimeContainer, localStartTime, n.M, false, false);

                mainBranch = true;
            }
            else
            {
                failed = true;

                if (nodeScrubForward > finalTime)
                    finalTime = nodeScrubForward;
            }
        }
        
        for (int i = 0; i < m_branches.Count; i++)
        {
            m_branches[i].StartBranch();
        }

        // An interrupted branch is cut again and waits for its interruption as before the save.
        for (int i = 0; i < data.N.Length; i++)
        {
            var b = GetBranch(data.N[i].B);
            if (b != null && !string.IsNullOrEmpty(data.N[i].W))
                b.InterruptBranch(data.N[i].W);
        }

        //display choices if thers a branch thats waiting for choices
        if (mainBranch)
        {
            if (data.C >= 0)
            {
                var activeNode = GetFirstActiveNode();

                if (activeNode != null)
                {
                    var choices = GetChoices(data.C, GetMainBranch().currentNode.node);
                    SetChoicesToDisplay(choices, false, data.C);
                    DisplayChoices(activeNode.NodeID, GetMainBranch().branchID);
                }
            }
            
            return new ConversationStartData {Result = ConversationStartResult.Success};
        }
        else if (failed)
        {
            SetFinishedSilently(_lastNodeEntered);
            DialogSystemInternal.StopConversation(this, true);

            return new ConversationStartData
            {
                Result = ConversationStartResult.Success_And_Finished,
                FinishedDuration = finalTime
            };
        }

        SetFinishedSilently(_lastNodeEntered);

        return new ConversationStartData {Result = ConversationStartResult.Failed};
    }

    public void Stop(bool immediate = false)
    {
        bool abortNode = false;
        bool doneAbort = false;

        for (int i = 0; i < m_branches.Count; i++)
        {
            if (m_branches[i].currentNode != null)
            {
                doneAbort |= DoAbortNode(m_branches[i].currentNode.node.abortNode);
                abortNode = true;
            }

            m_branches[i].Stop();
        }

        if (abortNode && !doneAbort)
        {
            DoAbortNode(conversation.abortNode);
        }

        if (displayingChoices)
        {
            HideChoices(true);
        }

        SetFinished(Conversation.ConversationEventType.Stopped, _lastNodeEntered);

        if (immediate)
        {
            DialogSystemInternal.StopConversation(this, true);
        }
    }

    private bool DoAbortNode(int a)
    {
        if (a <= 0)
            return false;

        var node = conversation.GetNode(a);

        if (node != null)
        {
            var nextNode = node.GetNext(this);

            if (nextNode != null)
                node = nextNode;

            while (nextNode != null)
            {
                nextNode = node.GetNext(this);

                if (nextNode != null)
                    node = nextNode;
            }

            for (int i = 0; i < node.numSequences; i++)
            {
                var s = node.Sequences[i];
                s.NodeEntered(node, null, this, true, DialogSystemInternal.currentTimeContainer);
                s.NodeScrubbedPast(node, this, DialogSystemInternal.currentTimeContainer);
            }
                
            return true;
        }

        return false;
    }
    
    private NodeBranch GetMainBranch()
    {
        for (int i = 0; i < m_branches.Count; i++)
        {
            if (m_branches[i].isMainBranch)
                return m_branches[i];
        }

        return null;
    }
    
    private NodeBranch GetBranch(string branchname)
    {
        for (int i = 0; i < m_branches.Count; i++)
        {
            if (m_branches[i].branchName == branchname)
                return m_branches[i];
        }

        return null;
    }

    private ConversationNode GetFirstActiveNode()
    {
        var mainBranch = GetMainBranch();
        if (mainBranch != null)
        {
            return mainBranch.currentNode.node;
        }
        else if (m_branches.Count > 0)
            return m_branches[0].currentNode.node;
        else return null;
    }

    public void JoinConversation(DialogActor a)
    {
        DialogSystemInternal.StopConversationsWithActor(this, a);

        conversation.AddParticipant(a);
        a.ConversationStarted(this);

        if (a.isPlayer)
        {
            DisplayCachedChoices();
        }
    }

    public bool LeaveConversation(DialogActor a)
    {
        if (conversation.currentParticipants.Contains(a))
        {
            conversation.RemoveParticipant(a);
            a.ConversationFinished(this);

            if (a.isPlayer)
            {
                HideChoicesOnLeave();
            }

            return true;
        }

        return false;
    }

    public void Interrupt(InterruptionData data)
    {
        if (!HasStarted)
            return;
        
        //find main branch 
        //check if it can be interrupted
        NodeBranch mainBranch = GetMainBranch();

        if (mainBranch != null)
        {
            if (!data.MainBranch && data.WaitForInterruption && !mainBranch.CanBeInterrupted())
                return;
        }

        //get target node
        var targetNode = conversation.GetNode(data.Entry);

        if (targetNode == null)
        {
            Debug.LogWarning("Attempted to interrupt conversation with no initial node.");
            return;
        }

        if (targetNode.canEnter(this))
        {
            //skip main branch
            if (data.MainBranch)
            {
                if (mainBranch != null)
                {
                    mainBranch.SkipNode(new SkipResult {Node = targetNode, Configuration = new SkipConfiguration {SkipType = SkipType.Slow, TargetNodeID = data.Entry, StartNewBranch = false}}, SkipTypeInternal.Stop, true); 
                }
                else
                {
                    AddBranch(targetNode, "init", DialogSystemInternal.currentTimeContainer);
                }
            }
            //interrupting start new branch and start it, stopping main branch
            else if (data.WaitForInterruption)
            {
                if (mainBranch != null)
                {
                    mainBranch.InterruptBranch("interruption");
                }
                
                AddBranch(targetNode, "interruption", DialogSystemInternal.currentTimeContainer, 0, false);
            }
            else
            {
                AddBranch(targetNode, "joinconvo", DialogSystemInternal.currentTimeContainer, 0, false);   
            }
        }
    }

    public List<RuntimeDialogChoice> GetChoices(ConversationNode node)
    {
        var choices = new List<RuntimeDialogChoice>();

        if (conversation.IsChoiceSettingPresetValid(node.choicePreset))
        {
            var cfg = conversation.GetChoiceSettingPreset(node.choicePreset);

            for (int choiceNumber = 0; choiceNumber < cfg.choices.Count; choiceNumber++)
            {
                var c = conversation.GetChoicePreset(cfg.choices[choiceNumber]);

                if (c == null)
                    continue;

                var targetNode = node.GetNode(c.TargetNodeID);

                if (targetNode != null && targetNode != node && targetNode.canEnter(this))
                {
                    choices.Add(new RuntimeDialogChoice
                    {
                        Choice = c,
                        HasBeenSaid = targetNode.nodeEverDisplayed
                    });
                }
            }
        }

        return choices;
    }

    private List<RuntimeDialogChoice> GetChoices(int preset, ConversationNode activeNode)
    {
        var choices = new List<RuntimeDialogChoice>();

        if (conversation.IsChoiceSettingPresetValid(preset))
        {
            var cfg = conversation.GetChoiceSettingPreset(preset);

            for (int choiceNumber = 0; choiceNumber < cfg.choices.Count; choiceNumber++)
            {
                var c = conversation.GetChoicePreset(cfg.choices[choiceNumber]);

                if (c == null)
                    continue;
                
                var targetNode = activeNode.GetNode(c.TargetNodeID);

                if (targetNode != null && targetNode != activeNode && targetNode.canEnter(this))
                {

                    choices.Add(new RuntimeDialogChoice
                    {
                        Choice = c,
                        HasBeenSaid = targetNode.nodeEverDisplayed
                    });
                }
            }
        }

        return choices;
    }

    public void StartSkip()
    {
        _currentSkipTime = 0;
    }

    public void SkipHeld(float delta)
    {
        _currentSkipTime += delta;

        if (_currentSkipTime >= DialogSystemInternal.settings.SkipTime)
        {
            SkipInstant();
            _currentSkipTime = 0;
        }
    }

    public void EndSkip()
    {
        _currentSkipTime = 0;
    }

    public void SkipInstant()
    {
        SkipCurrentNode(SkipType.Fast);
    }

    public void SkipToNextNode()
    {
        SkipCurrentNode(SkipTypeInternal.FastForward);
    }
    
    public bool SkipCurrentNode(SkipType type)
    {
        return SkipCurrentNode(SkipTypeInternal.Stop);
    }
    
    public bool SkipCurrentNode(SkipTypeInternal type)
    {
        bool branchFound = false;

        for (int i = 0; i < m_branches.Count; i++)
        {
            branchFound |= m_branches[i].SkipCurrentNode(type);
        }

        return branchFound;
    }

    public void SkipToNode(int targetNode, string branchName, bool setDynamicTransition = false, int transitionTarget = -1, Conversation.NodeSkipType skipMode = Conversation.NodeSkipType.SkipToNode)
    {
        NodeBranch branch;
        bool mainBranch = string.IsNullOrEmpty(branchName);

        if (mainBranch)
            branch = GetMainBranch();
        else
            branch = GetBranch(branchName);

        if (branch != null)
        {
            var node = conversation.GetNode(targetNode < 0 ? conversation.initNode : targetNode);

            if (node != null)
            {
                if (setDynamicTransition)
                {
                    if (transitionTarget >= 0)
                        SetDynamicTransitionTarget(transitionTarget);
                    else if (branch.currentNode != null)
                        SetDynamicTransitionTarget(branch.currentNode.node.NodeID);
                }

                branch.SkipNode(new SkipResult {Node = node, Configuration = new SkipConfiguration {SkipType = SkipType.Slow, TargetNodeID = targetNode, StartNewBranch = false}}, SkipTypeInternal.Stop);
            }
        }
        else if (skipMode == Conversation.NodeSkipType.SkipOrStartBranch)
        {
            StartBranch(targetNode, branchName, mainBranch);
        }
    }
    
    public void SetChoicesToDisplay(List<RuntimeDialogChoice> choices, bool toPoint, int preset)
    {
        m_currentlyDisplayedChoices = choices;

        _choiceDisplayData.IsToPoint = toPoint;

        _choiceDisplayData.ChoicePreset = preset;

        _choiceDisplayData.PositionOverride = conversation.GetChoiceSettingPreset(preset).PositionOverride;
    }

    private void ClearChoicesToDisplay()
    {
        _choiceDisplayData.ChoicePreset = -1;
        _choiceDisplayData.IsToPoint = false;
        
        m_currentlyDisplayedChoices.Clear();
    }

    public void DisplayChoices(int nodeID, int branchID)
    {
        _cachedChoiceBranch = branchID;
        _cachedChoiceNode = nodeID;
        displayingChoices = true;

        if (!conversation.playerInConversation)
            return;

        DialogSystemInternal.DisplayResponses(m_currentlyDisplayedChoices, this, branchID, _choiceDisplayData);

        conversation.SendDisplayChoicesEvent(nodeID, _choiceDisplayData);
    }
    
    private void DisplayCachedChoices()
    {
        if (!displayingChoices)
            return;

        DisplayChoices(_cachedChoiceNode, _cachedChoiceBranch);
    }

    private void HideChoicesOnLeave()
    {
        if (!displayingChoices)
            return;

        DialogSystemInternal.CloseResponses();
    }

    public void HideChoices(bool clearChoices)
    {
        if (clearChoices)
            ClearChoicesToDisplay();

        if (!displayingChoices)
            return;

        DialogSystemInternal.CloseResponses();
        displayingChoices = false;
    }

    public void OnChoiceSelected(DialogChoice selection, int branchId)
    {
        ClearChoicesToDisplay();

        for (int i = 0; i < m_branches.Count; i++)
        {
            if (m_branches[i].branchID == branchId)
                continue;

            if (m_branches[i].branchFinished)
                continue;

            if (m_branches[i].currentNode != null && m_branches[i].currentNode.node.Actor != null && m_branches[i].currentNode.node.Actor.isPlayer)
            {
                m_branches[i].Stop();
            }
        }

        for (int i = 0; i < m_branches.Count; i++)
        {
            m_branches[i].OnChoiceSelected(selection, branchId);
        }

        displayingChoices = false;

        if (selection.StartNewBranch)
        {
            if (!m_branches.Exists(item =>item.branchName == selection.BranchName))
            {
                var node = conversation.GetNode(selection.GetTarget(this));

                AddBranch(node, selection.BranchName, DialogSystemInternal.currentTimeContainer, 0, false);
            }
        }
    }

    public bool IsBranchActive(string branchName)
    {
        if (string.IsNullOrEmpty(branchName))
            return GetMainBranch() != null;

        return m_branches.Exists(item =>item.branchName == branchName);
    }

    public void StartBranch(in SkipResult r)
    {
        if (!r.Configuration.StartNewBranch)
            return;
        
        string name = "Branch " + m_branches.Count;
        
        AddBranch(r.Node, name, DialogSystemInternal.currentTimeContainer, 0, false);
    }

    public void StartBranch(int nodeID, string name, bool main = false)
    {
        if (string.IsNullOrEmpty(name))
        {
            name = "Branch " + m_branches.Count;
        }

        AddBranch(nodeID, main ? "init" : name, DialogSystemInternal.currentTimeContainer, 0, main, true);
    }
    
    public void StartBranch(int nodeID, string name, GameTimeContainer realTime, bool main = false)
    {
        if (string.IsNullOrEmpty(name))
        {
            name = "Branch " + m_branches.Count;
        }

        AddBranch(nodeID, main ? "init" : name, realTime, 0, main);
    }

    public void StartBranchOrSkipToNode(int nodeID, string name, bool main = false)
    {
        if (IsBranchActive(name))
        {
            SkipToNode(nodeID, name);
        }
        else
        {
            StartBranch(nodeID, name, main);
        }
    }
    
    public void StartBranchOrSkipToAbortNode(int nodeID, string name, bool main = false)
    {
        if (IsBranchActive(name))
        {
            if (main)
                SkipToNode(GetMainBranch().currentNode.node.abortNode, name);
            else 
                SkipToNode(GetBranch(name).currentNode.node.abortNode, name);
        }
        else
        {
            StartBranch(nodeID, name, main);
        }
    }

    public void StopBranch(string name)
    {
        var b = GetBranch(name);
        
        if(b != null)
        {
            b.Stop();
        }
    }
    
    public void StopAllBranches(int mainBranchTargetID)
    {
        for (int i = 0; i < m_branches.Count; i++)
        {
            if (m_branches[i].isMainBranch)
                continue;
            
            m_branches[i].Stop();
        }

        if (mainBranchTargetID >= 0)
            SkipToNode(mainBranchTargetID, null);
    }

    private void AddBranch(int nodeID, string name, GameTimeContainer currentTime, float localStartTime = 0, bool main = true, bool checkConditions = true)
    {
        var node = conversation.GetNode(nodeID < 0 ? m_initNode : nodeID);

        if (node != null)
        {
            AddBranch(node, name, currentTime, localStartTime, main, checkConditions);
        }
    }
    
    private void AddBranch(ConversationNode node, string name, GameTimeContainer currentTime, float localStartTime = 0, bool main = true, bool checkConditions = true, bool start = true)
    {
        if (IsBranchActive(name))
        {
            return;
        }

        if (checkConditions && !node.canEnter(this))
            return;

        var branch = new NodeBranch(this, node, GetNextBranchID(), name, main, localStartTime);

        m_branches.Add(branch);
        
        if(start)
            branch.StartBranch(currentTime, localStartTime);
    }

    public void EnterNode(ActiveNode n, string branch, GameTimeContainer currentTime, float localStartTime = 0)
    {
        n.EnterNode(currentTime, localStartTime, GetSkipData(n.node));
        _lastNodeEntered = n.node.NodeID;
        conversation.SendNodeEnteredEvent(_lastNodeEntered);
    }

    public DialogSkipData GetSkipData(ConversationNode n)
    {
        var validSkip = new DialogSkipData();

        if (DialogSystemInternal.settings.SkipEnabled)
        {
            if (conversation.IsSkipPresetValid(n.skipPreset))
            {
                var cfg = conversation.GetSkipPreset(n.skipPreset);

                for (int i = 0; i < cfg.Skips.Length; i++)
                {
                    var node = n.GetNode(cfg.Skips[i].TargetNodeID);

                    if (node != null && node.canEnter(this))
                    {
                        validSkip.Type = cfg.Skips[i].SkipType;
                        validSkip.IsValid = true;

                        return validSkip;
                    }
                }

            }
        }

        validSkip.IsValid = false;
        return validSkip;
    }

    public void AbortWaitForInventoryEvent()
    {
        if (_waitingForInventoryEvent == InventoryEvent.Opened)
        {
            DialogSystemInternal.AbortWaitForInventoryOpened();
            _waitingForInventoryEvent = InventoryEvent.None;
        }
        else if (_waitingForInventoryEvent == InventoryEvent.ItemSelect)
        {
            DialogSystemInternal.AbortWaitForItems();
            _waitingForInventoryEvent = InventoryEvent.None;
        }
        else if (_waitingForInventoryEvent == InventoryEvent.WatchSlotInteract)
        {
            DialogSystemInternal.AbortWaitForWatchFilled();
            _waitingForInventoryEvent = InventoryEvent.None;
        }
    }

    public InventoryOpenData WaitForInventoryOpened(InventoryMode mode)
    {
        var d = new InventoryOpenData(this);

        d.OpenMode = mode;

        DialogSystemInternal.WaitForInventoryOpened(d);

        _waitingForInventoryEvent = InventoryEvent.Opened;

        return d;
    }
    
    public void InventoryWasOpened(InventoryOpenData d)
    {
        d.Finished = true;
        _waitingForInventoryEvent = InventoryEvent.None;
    }

    public WaitForItemsData WaitForItems(ItemDescriptor[] d, bool anyItem, int failNode)
    {
        var datum = new WaitForItemsData(this);

        datum.AnyItem = anyItem;
        datum.AcceptedItems = d;
        datum.FailNode = failNode;

        DialogSystemInternal.WaitForItems(datum);

        _waitingForInventoryEvent = InventoryEvent.ItemSelect;

        return datum;
    }

    public void OnItemsInteracted(WaitForItemsData d)
    {
        SetInteractedItem(d.InteractedItem, d.Item);

        d.Finished = true;
        _waitingForInventoryEvent = InventoryEvent.None;
    }

    public WaitForItemsData WaitForWatchFilled(ItemDescriptor[] d, int failNode)
    {
        var datum = new WaitForItemsData(this);

        datum.AcceptedItems = d;
        datum.FailNode = failNode;

        DialogSystemInternal.WaitForWatchFilled(datum);

        _waitingForInventoryEvent = InventoryEvent.WatchSlotInteract;

        return datum;
    }

    public void OnWatchFilled(WaitForItemsData d)
    {
        d.Finished = true;
        _waitingForInventoryEvent = InventoryEvent.None;
    }

    public InventoryItem interactedItem => _interactedItem;
    public Inventory.ItemData interactedItemData => _interactedItemData;

    public void SetInteractedItem(InventoryItem item, Inventory.ItemData data)
    {
        _interactedItem = item;
        _interactedItemData = data != null ? data.Copy() : null;
    }

    public bool OnItemFailInteract(WaitForItemsData d)
    {
        if (d.FailNode < 0)
        {
            return false;
        }

        if (IsBranchActive("ItemFail"))
            return true;

        var node = conversation.GetNode(d.FailNode);

        if (node != null)
        {
            AddBranch(node, "ItemFail", DialogSystemInternal.currentTimeContainer, 0, false);

            return true;
        }

        return false;
    }

    public void FinishNode(ActiveNode node, string branch, bool closeResponses = false)
    {
        node.FinishNode();

        if (closeResponses)
        {
            HideChoices(true);
        }

        conversation.SendNodeFinishedEvent(node.node.NodeID);
    }

    public void FinishBranch(NodeBranch b)
    {
        m_branches.Remove(b);

        for (int i = 0; i < m_branches.Count; i++)
        {
            m_branches[i].BranchFinished(b.branchName);
        }

        conversation.SendBranchFinishedEvent(b.branchName);
    }

    public void FinishConversation()
    {
        if (!FinishSilently && !FinishedEventSent)
        {
            FinishedEventSent = true;

            SendMessageToParticipants(m_finishType, _finishedNode);

            conversation.ClearParticipants();
        }
    }

    public void SendMessageToParticipants(Conversation.ConversationEventType t, int nodeID)
    {
        for (int i = 0; i < conversation.currentParticipants.Count; i++)
        {
            if (conversation.currentParticipants[i])
            {
                if (t == Conversation.ConversationEventType.Started)
                    conversation.currentParticipants[i].ConversationStarted(this);
                else if (t == Conversation.ConversationEventType.Finished)
                    conversation.currentParticipants[i].ConversationFinished(this);
            }
        }
        
        if (t == Conversation.ConversationEventType.Started)
        {
            conversation.OnConversationStart();
            DialogSystemInternal.ConversationStarted(conversation);
        }
        else if (t == Conversation.ConversationEventType.Finished)
            DialogSystemInternal.ConversationFinished(conversation);
        else if (t == Conversation.ConversationEventType.Stopped)
            DialogSystemInternal.ConversationStopped(conversation);

        conversation.SendConversationEvent(new Conversation.ConversationEventData
        {
            NodeID = nodeID,
            EventType = t,
            StringData = null
        });
    }

    private void SetFinished(Conversation.ConversationEventType finishType, int nodeId)
    {
        IsFinished = true;

        m_finishType = finishType;
        _finishedNode = nodeId;

        if (displayingChoices)
        {
            HideChoices(true);
        }
    }

    private void SetFinishedSilently(int nodeId)
    {
        IsFinished = true;

        FinishSilently = true;
        _finishedNode = nodeId;
    }

    public void SetDynamicTransitionTarget(int t)
    {
        _dynamicTransitionTarget = t;
    }

    public void Save(ref ActiveConversationSaveData data)
    {
        // Only branches still running are saved; a stopped one not yet removed leaves no gap.
        var nodes = new List<NodeSaveData>();

        for (int i = 0; i < m_branches.Count; i++)
        {
            if (m_branches[i].branchFinished)
                continue;

            var nodeState = new NodeSaveData();

            nodeState.B = m_branches[i].branchName;
            nodeState.I = m_branches[i].currentNode.node.NodeID;
            nodeState.T = m_branches[i].currentNode.nodeLocalTime;
            nodeState.M = m_branches[i].isMainBranch;
            nodeState.W = m_branches[i].interruptedBy;

            nodes.Add(nodeState);
        }

        data.N = nodes.ToArray();

        data.P = new int[conversation.currentParticipants.Count];

        for (int i = 0; i < conversation.currentParticipants.Count; i++)
        {
            data.P[i] = conversation.currentParticipants[i].actorID;
        }

        data.C = _choiceDisplayData.ChoicePreset;
        data.PR = conversationPriority;
        data.DT = _dynamicTransitionTarget;

        data.IT = interactedItemData != null ? interactedItemData.Copy() : null;
    }

    public string GetDebugInfo()
    {
        var builder = new StringBuilder();

        builder.Append("Participants:\n");

        for (int i = 0; i < conversation.currentParticipants.Count; i++)
        {
            builder.Append($"    {conversation.currentParticipants[i].name}\n");
        }

        builder.Append("Choices:\n");
        builder.Append($"    Displaying Choices: {displayingChoices}\n");
        builder.Append($"    Choice Preset: {_choiceDisplayData.ChoicePreset}\n");
        builder.Append($"    To Point: {(displayingChoices ? _choiceDisplayData.IsToPoint : false)}\n");
        builder.Append($"    Num Choices Displayed: {m_currentlyDisplayedChoices.Count}\n");

        builder.Append("Items:\n");

        if (interactedItemData != null)
        {
            builder.Append($"    Interacted Item: {interactedItem.name}\n");
            builder.Append($"    Inventory ID: {interactedItemData.InventoryID}\n");
        }
        else
        {
            builder.Append($"Interacted Item: {"None"}\n");
        }

        for (int i = 0; i < m_branches.Count; i++)
        {
            builder.Append($"Branch: {m_branches[i].branchName} - {m_branches[i].isMainBranch}\n");
            if (m_branches[i].currentNode != null)
            {
                builder.Append($"    Current Node: {m_branches[i].currentNode.node.NodeID}\n");
                builder.Append($"    Local Time: {m_branches[i].currentNode.nodeLocalTime}\n");
                builder.Append($"    Waiting for choice: {m_branches[i].currentNode.waitingForChoices}\n");
                builder.Append($"    Text started: {m_branches[i].currentNode.textDisplayStarted}\n");
                builder.Append($"    Text finished: {m_branches[i].currentNode.textFinished}\n");
                builder.Append($"    Sequences finished: {m_branches[i].currentNode.sequencesFinished}\n");

                if (!m_branches[i].currentNode.sequencesFinished)
                {
                    for (int j = 0; j < m_branches[i].currentNode.node.numSequences; j++)
                    {
                        builder.Append(
                            $"      {m_branches[i].currentNode.node.Sequences[j].sequenceID}:{m_branches[i].currentNode.node.Sequences[j].isFinished}\n");
                    }
                }
            }
        }

        return builder.ToString();
    }

    public struct SkipResult
    {
        public ConversationNode Node;
        public SkipConfiguration Configuration;
    }
}
