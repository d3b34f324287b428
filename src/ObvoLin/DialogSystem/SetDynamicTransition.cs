/*
 * Zero-length node that tells the sequence controller which node the dynamic transition should
 * target: a fixed NodeID or, with ThisID set, the owning node. Starting, a fast-forward skip
 * before start and scrubbing past all set the target, so it holds however playback passes the
 * node. In the editor, it draws a yellow connection to a fixed, non-negative target.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;
using Random = UnityEngine.Random;

namespace ObvoLin.DialogSystem
{
    [Serializable, DialogMenuItem("General/Set Dynamic Transition"), DialogNameItem("Set Dynamic Transition")]
    public class SetDynamicTransition : NodeSequence
    {
        public int NodeID;
        public bool ThisID = false;

        public override string displayTitle => "Set Dynamic Transition: ";
        public override string displayInfo => string.Format($"{((ThisID) ? "This Node" : (NodeID).ToString())}");
        public override float length => 0;
        

        private int GetNode()
        {
            // owner is read at call time, so with ThisID set, a node whose ID is 7 targets 7.
            return (ThisID) ? owner.nodeID : NodeID;
        }

        protected override void OnStart(ISequenceController controller, float nodeLocalTime)
        {
            controller.SetDynamicTransitionTarget(GetNode());
            isFinished = true;
        }

        protected override void OnNodeSkipped(ISequenceNode owner, ISequenceController controller)
        {
            if (!started && skipType == SkipTypeInternal.FastForward)
            {
                controller.SetDynamicTransitionTarget(GetNode());
            }
        }

        protected override void OnNodeScrubbedPast(ISequenceNode owner, ISequenceController controller)
        {
            controller.SetDynamicTransitionTarget(GetNode());
        }

        protected override void OnCopyValues(NodeSequence copyFrom)
        {

            if (copyFrom is SetDynamicTransition)
            {
                var other = copyFrom as SetDynamicTransition;
                NodeID = other.NodeID;
                ThisID = other.ThisID;
            }
        }

            

        public override void DrawConnectionData(IConversationEditor editor, MeshGenerationContext cxt, int nodeOwner)
        {
            // No line is drawn for ThisID or for a negative ID such as -1, since neither names
            // another node to point at.
            if (!ThisID && NodeID >= 0)
            {
                editor.DrawConnection(cxt, nodeOwner, NodeID, Color.yellow);
            }
        }
    }
}
