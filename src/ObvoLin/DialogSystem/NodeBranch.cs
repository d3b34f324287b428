using ObvoLin.TimeManagement;

namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// One playhead through a conversation's node graph; the main one is named "init". It runs
    /// one node at a time (an ActiveNode), and when that node is done moves on to the node's next
    /// one, finishing when there is none.
    /// </summary>
    public class NodeBranch
    {
        private readonly ConversationController _controller;
        private readonly ConversationNode _startNode;
        private readonly float _localStartTime;

        /// <summary>
        /// The branch this one waits for after being interrupted; null when not interrupted.
        /// </summary>
        private string _interruptedBy;

        /// <summary>
        /// Null until the branch starts; afterwards the node it runs, or the last one it left.
        /// </summary>
        public ActiveNode currentNode { get; private set; }
        public bool branchFinished { get; private set; }
        public bool isMainBranch { get; private set; }
        public string branchName { get; private set; }
        public int branchID { get; private set; }
        public bool isInterrupted => _interruptedBy != null;
        public string interruptedBy => _interruptedBy;

        public NodeBranch(ConversationController controller, ConversationNode start, int id, string name, bool isMain, float localStartTime)
        {
            _controller = controller;
            _startNode = start;
            _localStartTime = localStartTime;
            branchID = id;
            branchName = name;
            isMainBranch = isMain;
        }

        public void StartBranch()
        {
            StartBranch(DialogSystemInternal.currentTimeContainer, _localStartTime);
        }

        public void StartBranch(GameTimeContainer currentTime, float localStartTime)
        {
            StartNode(_startNode, currentTime, localStartTime);
        }

        /// <summary>
        /// Advances the current node, unless the branch is interrupted or time stands still for
        /// nodes that do not always update. A node that is done hands over to the next one, or
        /// waits first when it displayed choices and waits for one.
        /// </summary>
        public void Update(float delta)
        {
            if (branchFinished || currentNode == null || isInterrupted)
                return;

            ActiveNode active = currentNode;

            if (!active.node.alwaysUpdate && !DialogSystemInternal.ShouldUpdateNodes)
                return;

            if (active.waitingForChoices)
            {
                // The choices were closed without a selection, so there is nothing to wait for.
                if (!_controller.displayingChoices)
                {
                    active.StopWaitingForChoices();
                    GoToNext();
                }

                return;
            }

            active.Update(delta);

            // A step of the node may have moved or stopped this branch.
            if (currentNode != active || branchFinished || !active.timelineFinished)
                return;

            if (active.node.waitForChoice && active.choicesDisplayed && _controller.displayingChoices)
            {
                active.WaitForChoices();
                return;
            }

            GoToNext();
        }

        /// <summary>
        /// Leaves the current node and enters the one it leads to, or finishes the branch when
        /// there is none.
        /// </summary>
        private void GoToNext()
        {
            ActiveNode finished = currentNode;

            LeaveCurrentNode(null);

            if (currentNode != finished || branchFinished)
                return;

            ConversationNode next = finished.node.GetNext(_controller);

            if (next == null)
            {
                branchFinished = true;
            }
            else
            {
                StartNode(next, DialogSystemInternal.currentTimeContainer, 0);
            }
        }

        /// <summary>
        /// Leaves the current node through the controller, skipping its steps first when skip is
        /// given. Choices the node is waiting on are closed with it.
        /// </summary>
        private void LeaveCurrentNode(SkipTypeInternal? skip)
        {
            ActiveNode active = currentNode;

            if (active == null || active.nodeLeft)
                return;

            bool closeResponses = active.waitingForChoices;

            if (skip.HasValue)
            {
                active.Skip(skip.Value);
            }

            _controller.FinishNode(active, branchName, closeResponses);
        }

        /// <summary>
        /// Leaves every node the branch is in, including ones a skipped step moved it to.
        /// </summary>
        private void LeaveAllNodes(SkipTypeInternal skip)
        {
            while (currentNode != null && !currentNode.nodeLeft)
            {
                LeaveCurrentNode(skip);
            }
        }

        /// <summary>
        /// Enters n at localTime (a time past zero scrubs it there). When the branch is still in
        /// n, it is only moved forward to localTime.
        /// </summary>
        public void StartNode(ConversationNode n, GameTimeContainer currentTime, float localTime)
        {
            if (currentNode != null && !currentNode.nodeLeft && currentNode.node == n)
            {
                currentNode.ScrubTo(localTime);
                return;
            }

            LeaveAllNodes(SkipTypeInternal.Stop);

            ActiveNode entered = new ActiveNode(_controller, this, n);

            currentNode = entered;
            _controller.EnterNode(entered, branchName, currentTime, localTime);

            // A listener of the node-entered event may have moved this branch already.
            if (currentNode == entered && !entered.nodeLeft)
            {
                entered.StartTimeline();
            }
        }

        /// <summary>
        /// Ends the branch where it is; the controller removes it on its next update.
        /// </summary>
        public void SetFinished()
        {
            _interruptedBy = null;
            LeaveAllNodes(SkipTypeInternal.Stop);
            branchFinished = true;
        }

        public void Stop()
        {
            SetFinished();
        }

        /// <summary>
        /// Skips the current node: to the target of its skip preset when it has one that can be
        /// entered, otherwise on to its next node. A node waiting for a choice is only skipped by
        /// its preset. Returns whether anything was skipped.
        /// </summary>
        public bool SkipCurrentNode(SkipTypeInternal t)
        {
            if (branchFinished || isInterrupted || currentNode == null || currentNode.nodeLeft)
                return false;

            if (TryGetSkip(currentNode.node, out ConversationController.SkipResult r))
            {
                SkipNode(r, t, true);
                return true;
            }

            if (currentNode.waitingForChoices)
                return false;

            ActiveNode skipped = currentNode;

            LeaveCurrentNode(t);

            if (currentNode == skipped && !branchFinished)
            {
                GoToNext();
            }

            return true;
        }

        /// <summary>
        /// The first skip of the node's preset whose target can be entered, as the controller's
        /// GetSkipData finds it.
        /// </summary>
        private bool TryGetSkip(ConversationNode n, out ConversationController.SkipResult result)
        {
            Conversation conversation = _controller.conversation;

            if (DialogSystemInternal.settings.SkipEnabled && conversation.IsSkipPresetValid(n.skipPreset))
            {
                SkipConfigurations cfg = conversation.GetSkipPreset(n.skipPreset);

                for (int i = 0; i < cfg.Skips.Length; i++)
                {
                    ConversationNode target = n.GetNode(cfg.Skips[i].TargetNodeID);

                    if (target != null && target.canEnter(_controller))
                    {
                        result = new ConversationController.SkipResult {Node = target, Configuration = cfg.Skips[i]};
                        return true;
                    }
                }
            }

            result = default;
            return false;
        }

        /// <summary>
        /// Leaves the current node, skipping its steps with t, and goes to r.Node; when the skip
        /// starts a new branch, the controller starts one there and this branch goes on to its
        /// next node. Without force, a target whose conditions fail is not skipped to. A skip
        /// also ends an interruption.
        /// </summary>
        public void SkipNode(ConversationController.SkipResult r, SkipTypeInternal t, bool force = false)
        {
            if (branchFinished)
                return;

            if (!force && !r.Node.canEnter(_controller))
                return;

            ActiveNode skipped = currentNode;

            LeaveCurrentNode(t);

            // A step of the skipped node moved this branch itself.
            if (currentNode != skipped || branchFinished)
                return;

            _interruptedBy = null;

            if (r.Configuration.StartNewBranch)
            {
                _controller.StartBranch(in r);
                GoToNext();
            }
            else
            {
                StartNode(r.Node, DialogSystemInternal.currentTimeContainer, 0);
            }
        }

        /// <summary>
        /// Only a node marked canInterrupt can be interrupted, and only once at a time.
        /// </summary>
        public bool CanBeInterrupted()
        {
            return !branchFinished && !isInterrupted && currentNode != null && !currentNode.nodeLeft && currentNode.node.canInterrupt;
        }

        /// <summary>
        /// Cuts the current node, fast-forwarding its steps so none of their effects is lost, and
        /// waits until the branch byBranch finishes; then it goes on with the next node.
        /// </summary>
        public void InterruptBranch(string byBranch)
        {
            if (branchFinished)
                return;

            LeaveAllNodes(SkipTypeInternal.FastForward);
            _interruptedBy = byBranch;
        }

        public void BranchFinished(string name)
        {
            if (name != _interruptedBy)
                return;

            _interruptedBy = null;

            if (!branchFinished && currentNode != null)
            {
                GoToNext();
            }
        }

        /// <summary>
        /// For the branch that displayed the choices: a choice that starts a new branch ends the
        /// wait and the branch goes on as usual; any other choice cuts the current node and jumps
        /// to the choice's target, or goes on to the next node when the target does not exist.
        /// </summary>
        public void OnChoiceSelected(DialogChoice selection, int id)
        {
            if (id != branchID || branchFinished || currentNode == null)
                return;

            if (selection.StartNewBranch)
            {
                if (currentNode.waitingForChoices)
                {
                    currentNode.StopWaitingForChoices();
                    GoToNext();
                }

                return;
            }

            ConversationNode target = currentNode.node.GetNode(selection.GetTarget(_controller));
            ActiveNode chosenIn = currentNode;

            LeaveCurrentNode(SkipTypeInternal.Stop);

            if (currentNode != chosenIn || branchFinished)
                return;

            if (target == null)
            {
                GoToNext();
            }
            else
            {
                StartNode(target, DialogSystemInternal.currentTimeContainer, 0);
            }
        }

        /// <summary>
        /// The scene binding changed: the current line is shown and heard again, or hidden and
        /// muted.
        /// </summary>
        public void OnDialogIsAudibleChanged()
        {
            if (currentNode != null)
            {
                currentNode.RefreshAudible();
            }
        }

        /// <summary>
        /// Asks the current node whether time may jump by delta. When a step or the node stops the
        /// jump, adjustedDelta is how far time may go, measured from now.
        /// </summary>
        public bool TryTravelingToTime(GameTime delta, out GameTime adjustedDelta)
        {
            adjustedDelta = delta;

            if (branchFinished || currentNode == null || currentNode.nodeLeft || currentNode.waitingForChoices)
                return true;

            // The node's steps measure time from the node's start.
            GameTime timeInNode = TimeManager.RealtimeToGameTime(currentNode.nodeLocalTime);
            GameTime nodeStart = DialogSystemInternal.currentTimeContainer.gameTime - timeInNode;

            if (currentNode.node.TryTravelingToTime(nodeStart, delta + timeInNode, out GameTime nodeAdjusted, _controller))
                return true;

            adjustedDelta = nodeAdjusted - timeInNode;
            return false;
        }
    }
}
