/*
 * Zero-length node that makes a conversation controller jump to a node ID on the main branch or a
 * named branch, with an optional dynamic transition target and a skip mode. When Convo is set,
 * that conversation's controller is looked up and used in place of the one running this node. The
 * node acts on start and on fast-forward skips before start. Scrubbing past only marks it
 * finished, so a scrub never triggers the jump. The editor draws one yellow connection: to
 * TransitionTarget when it is set, and to NodeID otherwise.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;
using Random = UnityEngine.Random;

namespace ObvoLin.DialogSystem
{
    [Serializable, DialogMenuItem("General/Skip To Node"), DialogNameItem("Skip To Node")]
    public class SkipToNode : NodeSequence
    {
        public Conversation Convo;
        public bool MainBranch = true;
        public Conversation.NodeSkipType SkipMode;
        public int NodeID;
        public string BranchName;
        public bool SetDynamicTransition;
        /// <summary>
        /// Defaults to -1. Any negative value makes the editor connection fall back to NodeID.
        /// </summary>
        public int TransitionTarget = -1;

        public override string displayInfo =>  $"{(BranchName)} - {NodeID}";
        public override float length => 0;
        

        protected override void OnStart(ISequenceController controller, float nodeLocalTime)
        {
            DoSkip(controller);
            isFinished = true;
        }

        private void DoSkip(ISequenceController controller)
        {
            // Convo overrides the passed controller. If the lookup returns null, no skip happens.
            if(Convo != null)
            {
                controller = DialogSystemInternal.GetConversationController(Convo);
            }

            if(controller != null)
            {
                // For the main branch an empty branch name is passed, so BranchName is ignored
                // while MainBranch is true.
                controller.SkipToNode(
                    NodeID, 
                    (MainBranch) ? "" : BranchName, 
                    SetDynamicTransition,
                    TransitionTarget,
                    SkipMode);
            }
        }

        protected override void OnFinished(ISequenceController controller)
        {
        }

        protected override void OnNodeSkipped(ISequenceNode owner, ISequenceController controller)
        {
            if (!started && skipType == SkipTypeInternal.FastForward)
            {
                DoSkip(controller);
            }
        }

        protected override void OnNodeScrubbedPast(ISequenceNode owner, ISequenceController controller)
        {
            // Scrubbing past finishes the node without jumping, which leaves the scrubbed timeline
            // in place.
            isFinished = true;
        }

        protected override void OnCopyValues(NodeSequence copyFrom)
        {

            if (copyFrom is SkipToNode)
            {
                var other = copyFrom as SkipToNode;
                Convo = other.Convo;
                NodeID = other.NodeID;
                MainBranch = other.MainBranch;
                SetDynamicTransition = other.SetDynamicTransition;
                BranchName = other.BranchName;
                SkipMode = other.SkipMode;
                TransitionTarget = other.TransitionTarget;
            }
        }

        public override void DrawConnectionData(IConversationEditor editor, MeshGenerationContext cxt, int nodeOwner)
        {
            // For example, TransitionTarget 4 with NodeID 9 draws only to 4; -1 with 9 draws to 9;
            // both negative draws nothing.
            if (TransitionTarget >= 0)
            {
                editor.DrawConnection(cxt, nodeOwner, TransitionTarget, Color.yellow);
            }

            else if(NodeID >= 0)
            {
                editor.DrawConnection(cxt, nodeOwner, NodeID, Color.yellow);
            }
        }
    }
}
