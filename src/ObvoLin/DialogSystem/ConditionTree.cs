/*
 * Holds a flat list of condition nodes plus the ID of the root node, and evaluates the graph by
 * asking the root; gate nodes recurse into their children by ID. Validate must run after the list
 * or connections change, because it stores the owning Conversation and lets every node resolve its
 * owner and child references. The Evaluate overloads differ only in how they fill
 * ConditionEvaluationData before the shared evaluation.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [System.Serializable]
    public class ConditionTree
    {
        /// <summary>
        /// SerializeReference keeps each element's concrete Condition subclass when saved, so gates
        /// and checks can share one list.
        /// </summary>
        [SerializeField, SerializeReference]
        private List<Condition> m_conditions = new List<Condition>();
        [SerializeField]
        private int m_initNode = -1, m_currentNodeID = -1;

        [System.NonSerialized]
        private Conversation m_conversation;

        public List<Condition> Conditions => m_conditions;

        public bool hasAny => m_conditions.Count > 0;

        public Conversation Conversation => m_conversation;

        public bool Evaluate(int nodeID)
        {
            // Default data carries no controller and no interacted item.
            ConditionEvaluationData data = default;
            return Evaluate(nodeID, in data);
        }
        public bool Evaluate(Inventory.ItemData d)
        {
            var data = new ConditionEvaluationData()
            {
                controller = null,
                interactedItem = d,
            };
            return Evaluate(-1, in data);
        }
        public bool Evaluate(int nodeID, ConversationController controller)
        {
            var data = new ConditionEvaluationData()
            {
                controller = controller,
                interactedItem = controller != null ? controller.interactedItemData : null,
            };
            return Evaluate(nodeID, in data);
        }
        public bool Evaluate(int nodeID, Inventory.ItemData item)
        {
            var data = new ConditionEvaluationData()
            {
                controller = null,
                interactedItem = item,
            };
            return Evaluate(nodeID, in data);
        }
        public bool Evaluate(int nodeID, in ConditionEvaluationData data)
        {
            // A tree with no root ID or no nodes passes, and so does one whose root ID matches no
            // node.
            if (m_initNode < 0 || m_conditions.Count <= 0)
                return true;
            Condition c = GetNode(m_initNode);

            if (c != null)
                return c.Evaluate(nodeID, in data);
            else
                return true;
        }

        /// <summary>
        /// Linear search that returns the first node with the ID, or null; if IDs repeat, later
        /// duplicates are never reached.
        /// </summary>
        public Condition GetNode(int id)
        {
            for (int i = 0; i < m_conditions.Count; i++)
            {
                if (m_conditions[i].ID == id)
                    return m_conditions[i];
            }
            return null;
        }
        /// <summary>
        /// Matches by reference rather than by ID, and returns -1 when the node is not in the list.
        /// </summary>
        public int GetNodeIndex(Condition id)
        {
            return m_conditions.IndexOf(id);
        }
        public Condition GetInitNode()
        {
            return GetNode(m_initNode);
        }

        public int GetInitNodeID()
        {
            return m_initNode;
        }

        public int GetConditionIndex(int id)
        {
            for (int i = 0; i < Conditions.Count; i++)
            {
                if (Conditions[i].ID == id)
                    return i;
            }
            return -1;
        }

        public void Validate(Conversation conv)
        {
            m_conversation = conv;
            for (int i = 0; i < m_conditions.Count; i++)
            {
                m_conditions[i].Validate(this);
            }
        }

        /// <summary>
        /// Compares exact runtime types, so a subclass of t does not count.
        /// </summary>
        public bool HasConditionOfType(System.Type t)
        {
            for (int i = 0; i < m_conditions.Count; i++)
            {
                if (m_conditions[i].GetType() == t)
                    return true;
            }
            return false;
        }

        public void Fix()
        {
        }
    }
}
