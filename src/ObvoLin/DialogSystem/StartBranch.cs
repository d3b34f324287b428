using System;
using UnityEngine;
using UnityEngine.UIElements;

namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// Dialog node that asks a conversation controller to start a branch at NodeID. It has zero
    /// length, so it takes no time.
    /// </summary>
    [Serializable]
    [DialogMenuItem("General/Start Branch")]
    [DialogNameItem("Start Branch")]
    public class StartBranch : NodeSequence
    {
        /// <summary>
        /// The conversation to be sent the start branch command to.
        /// </summary>
        
        public Conversation Convo;

        /// <summary>
        /// The node to start the conversation on.
        /// </summary>
        
        public int NodeID;
        
        /// <summary>
        /// The name of the branch, if all we have is a name.
        /// </summary>
        
        public string BranchName;
        
        public override string displayTitle
        {
            get
            {
                return string.Format("Start Branch: ");
            }
        }

        public override string displayInfo
        {
            get
            {
                // BranchName may be null or empty, which gives output such as " - 3".
                return string.Format("{0} - {1}", BranchName, NodeID);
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
            DoStartBranch(controller);
            
            isFinished = true;
            
        }

        private void DoStartBranch(ISequenceController controller)
        {
            // If we have a conversation, then start that convo on the branch name, at node Id
            if (Convo != null)
            {
                // An assigned Convo replaces the calling controller with the controller of that
                // conversation. That controller may be null, and then nothing happens.
                controller = DialogSystemInternal.GetConversationController(Convo);
            }
            
            // If in a conversation then just start the branch at the node ID
            if (controller != null) controller.StartBranch(NodeID, BranchName, BranchName == "main");
        }

        protected override void OnFinished(ISequenceController controller)
        {
            
        }
        
        protected override void OnNodeSkipped(ISequenceNode owner, ISequenceController controller)
        {
            // Fast-forward starts the branch only if the node never started, so the branch is not
            // started twice.
            if (!started && skipType == SkipTypeInternal.FastForward)
            {
                DoStartBranch(controller);
            }
        }
        
        protected override void OnNodeScrubbedPast(ISequenceNode owner, ISequenceController controller)
        {
            // Scrubbing past only marks the node finished, so no branch is started.
            isFinished = true;
        }
        
        protected override void OnCopyValues(NodeSequence copyFrom)
        {
            if (copyFrom is StartBranch)
            {
                StartBranch src = copyFrom as StartBranch;
                Convo = src.Convo;
                NodeID = src.NodeID;
                BranchName = src.BranchName;
            }
        }
        
        public override void DrawConnectionData(IConversationEditor editor, MeshGenerationContext cxt, int nodeOwner)
        {
            // A negative NodeID means no target node, so no connection line is drawn in the
            // editor.
            if (NodeID < 0) return;
            editor.DrawConnection(cxt, nodeOwner, NodeID, Color.yellow, 0.5f);
        }
    }
}
