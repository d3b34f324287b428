/*
 * Zero-length node that stops every branch of a conversation controller and sends the main branch
 * to MainBranchNodeID. The controller is the one running this node, unless Convo names another
 * conversation whose controller is looked up instead. Normal starts and fast-forward skips before
 * start act on the controller. A start reached by scrubbing, and scrubbing past, only finish the
 * node. The editor draws a yellow line to a non-negative main-branch target.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;
using Random = UnityEngine.Random;

namespace ObvoLin.DialogSystem
{
    [Serializable, DialogMenuItem("General/Stop All Branches"), DialogNameItem("Stop All Branches")]
    public class StopAllBranches : NodeSequence
    {
        Conversation Convo;
        /// <summary>
        /// Defaults to -1; a negative value gets no editor connection.
        /// </summary>
        public int MainBranchNodeID = -1;

        public override string displayInfo =>  $"Main Branch Goto {MainBranchNodeID}";
        public override float length => 0;
        

        protected override void OnStart(ISequenceController controller, float nodeLocalTime)
        {
            // A start reached by a scrub does nothing, so moving through the timeline does not cut
            // branches.
            if(!_nodeScrubbed)
            {
                DoStopBranch(controller);
            }
            isFinished = true;
        }

        private void DoStopBranch(ISequenceController controller)
        {
            // Convo overrides the passed controller. A null lookup leaves nothing to stop.
            if(Convo != null)
            {
                controller = DialogSystemInternal.GetConversationController(Convo);
            }

            if(controller != null)
            {
                controller.StopAllBranches(MainBranchNodeID);
            }
        }

        protected override void OnFinished(ISequenceController controller)
        {
        }
        

        protected override void OnNodeSkipped(ISequenceNode owner, ISequenceController controller)
        {
            if (!started && skipType == SkipTypeInternal.FastForward)
            {
                DoStopBranch(controller);
            }
        }

        protected override void OnNodeScrubbedPast(ISequenceNode owner, ISequenceController controller)
        {
            isFinished = true;
        }

        protected override void OnCopyValues(NodeSequence copyFrom)
        {

            if (copyFrom is StopAllBranches)
            {
                var other = copyFrom as StopAllBranches;
                Convo = other.Convo;
                MainBranchNodeID = other.MainBranchNodeID;
            }
        }

        public override void DrawConnectionData(IConversationEditor editor, MeshGenerationContext cxt, int nodeOwner)
        {
            if (MainBranchNodeID >= 0)
            {
                editor.DrawConnection(cxt, nodeOwner, MainBranchNodeID, Color.yellow);
            }
        }
    }
}
