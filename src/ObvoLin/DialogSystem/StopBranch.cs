using System;

namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// Dialog node that asks a conversation controller to stop the named branch. It has zero
    /// length.
    /// </summary>
    [Serializable]
    [DialogMenuItem("General/Stop Branch")]
    [DialogNameItem("Stop Branch")]
    public class StopBranch : NodeSequence
    {
        /// <summary>
        /// The conversation to be sent the stop branch command to.
        /// </summary>
        
        public Conversation Convo;

        /// <summary>
        /// The name of the branch, if all we have is a name.
        /// </summary>
        
        public string BranchName;
        
        public override string displayTitle
        {
            get
            {
                return string.Format("Stop Branch: ");
            }
        }

        public override string displayInfo
        {
            get
            {
                return string.Format("{0}", BranchName);
            }
        }
        
        /// <summary>
        /// No length as this is instant
        /// </summary>
        public override float length
        {
            get
            {
                return 0;
            }
        }
        protected override void OnStart(ISequenceController controller, float nodeLocalTime)
        {
            // When the node was reached by scrubbing, it finishes without stopping the branch.
            if (!_nodeScrubbed)
            {
                DoStopBranch(controller);
            }
            
            isFinished = true;
        }

        private void DoStopBranch(ISequenceController controller)
        {
            // Convo defined, set that as the controller
            if (Convo != null)
            {
                // An assigned Convo redirects the stop to that conversation's controller. If that
                // controller is null, nothing happens.
                controller = DialogSystemInternal.GetConversationController(Convo);
            }
            
            // If the controller is valid (either originally found or from the convo name) then use that
            if (controller != null) controller.StopBranch(BranchName);
        }

        protected override void OnFinished(ISequenceController controller)
        {
            
        }
        
        protected override void OnNodeSkipped(ISequenceNode owner, ISequenceController controller)
        {
            // Fast-forward stops the branch only for a node that never started.
            if (!started && skipType == SkipTypeInternal.FastForward)
            {
                DoStopBranch(controller);
            }
        }
        
        protected override void OnNodeScrubbedPast(ISequenceNode owner, ISequenceController controller)
        {
            // Scrubbing past marks the node finished without stopping anything.
            isFinished = true;
        }
        
        protected override void OnCopyValues(NodeSequence copyFrom)
        {
            if (copyFrom is StopBranch)
            {
                StopBranch src = copyFrom as StopBranch;
                Convo = src.Convo;
                BranchName = src.BranchName;
            }
        }
    }
}
