/*
 * Logic node that passes only when every connected child condition passes. Children holds child
 * IDs and is what gets saved. Validate turns those IDs into node references through the owning
 * tree, and Evaluate walks that resolved list, so Validate must run again after connections change
 * before new links take effect.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [DialogMenuItem("Logic/And")]
    [DialogNameItem("And")]
    public class Logic_AndGate : Condition
    {
        public List<int> Children = new List<int>();
        [System.NonSerialized]
        private List<Condition> _children = new List<Condition>();
        /// <summary>
        /// Number of resolved children as of the last Validate.
        /// </summary>
        public int numChildren { get; private set; }

        public override bool canHaveChildred => true;

        public override List<int> children => Children;

        public override void Validate(ConditionTree owner)
        {
            base.Validate(owner);
            _children.Clear();
            for (int i = 0; i < Children.Count; i++)
            {
                // An ID that matches no node is stored as null, so every child ID must exist in
                // the tree for Evaluate to succeed.
                _children.Add(m_owner.GetNode(Children[i]));
            }
            numChildren = _children.Count;
        }

        public override bool Evaluate(int nodeID, in ConditionEvaluationData data)
        {
            // Starts true and uses &=, which evaluates every child without stopping early. With no
            // children the gate passes.
            bool result = true;
            for (int i = 0; i < numChildren; i++)
            {
                result &= _children[i].Evaluate(nodeID, in data);
            }
            return result;
        }

        public override void RemoveConnection(int nodeID)
        {
            for (int i = 0; i < Children.Count; i++)
            {
                if (Children[i] == nodeID)
                {
                    Children.RemoveAt(i);
                    return;
                }
            }
        }
        public override bool HasConnection(int nodeID)
        {
            for (int i = 0; i < Children.Count; i++)
            {
                if (Children[i] == nodeID)
                {
                    return true;
                }
            }
            return false;
        }
        public override void AddConnection(int nodeID)
        {
            // Self links and duplicate links are refused, so each child ID appears at most once.
            if (nodeID == ID || HasConnection(nodeID))
                return;
            Children.Add(nodeID);
        }

        protected override void OnCopyValues(Condition copyFrom)
        {
            if (copyFrom is Logic_AndGate)
            {
                var c = (copyFrom as Logic_AndGate);

                if (c.canHaveChildred)
                {
                    // A new list is built so the copy and its source do not share one Children
                    // list.
                    Children = new List<int>();
                    Children.AddRange(copyFrom.children);
                }
            }
        }
        public override void ChangeIDs(int oldID, int newID)
        {
            // Rewrites every reference to oldID so links stay valid when a node is renumbered.
            for (int i = 0; i < children.Count; i++)
            {
                if (children[i] == oldID)
                {
                    children[i] = newID;
                }
            }
        }
    }
}
