/*
 * Keeps a clipboard of three kinds of editor objects (conditions, conversation nodes and node
 * sequences) in static lists shared by every caller. Each copy method clears its list and fills it
 * with clones. Each paste method clones those stored clones again, so the clipboard can be pasted
 * any number of times without the results sharing objects. For conditions and conversation nodes,
 * positions are stored relative to a given origin, and links to anything outside the copied set
 * are removed. Every clone is made by creating a fresh instance and calling CopyValues on it with
 * the source.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    public static class ConversationRuntimeUtils
    {
        /// <summary>
        /// One list per object kind, held for the lifetime of the app domain; a new copy replaces
        /// the whole previous content.
        /// </summary>
        static List<Condition> _copiedConditions = new();
        
        static List<ConversationNode> _copiedConversationNodes = new();
        
        static List<NodeSequence> _copiedSequences = new();
        
        /// <summary>
        /// Returns the live list itself, so changes made through it change the clipboard.
        /// </summary>
        public static List<Condition> copiedConditions
        {
            get { return _copiedConditions; }
        }

        public static bool hasConditionsCopied
        {
            get { return _copiedConditions.Count > 0; }
        }
        
        public static List<ConversationNode> copiedConversationNodes
        {
            get { return _copiedConversationNodes; }
        }

        public static bool hasConversationNodesCopied
        {
            get { return _copiedConversationNodes.Count > 0; }
        }

        public static List<NodeSequence> copiedSequences
        {
            get { return _copiedSequences; }
        }
        
        public static bool hasSequencesCopied
        {
            get { return _copiedSequences.Count > 0; }
        }
        
        /// <summary>
        /// Building the instance from t.GetType() keeps the runtime subclass, so a derived
        /// condition clones as that same subclass; the type needs a parameterless constructor.
        /// </summary>
        public static Condition GetCopy(this Condition t)
        {
            Condition condition = System.Activator.CreateInstance(t .GetType()) as Condition;
            
            condition.CopyValues(t);
            
            return condition;
        }

        /// <summary>
        /// Positions in the returned clones are still relative to the origin used when copying.
        /// </summary>
        public static List<Condition> GetNodesToPaste()
        {
            List<Condition> l = new List<Condition>();

            for (int i = 0; i < _copiedConditions.Count; i++)
            {
                Condition t = _copiedConditions[i].GetCopy();

                if (t != null)
                {
                    l.Add(t);
                }
            }

            return l;
        }

        /// <summary>
        /// Offsets each clone by pos: a node at (300, 200) copied with pos (100, 50) is stored at
        /// (200, 150).
        /// </summary>
        public static void CopySelectedNodes(List<Condition> toCopy, Vector2 pos)
        {
            _copiedConditions.Clear();

            for (int i = 0; i < toCopy.Count; i++)
            {
                Condition t = toCopy[i].GetCopy();

                if (t != null)
                {
                    t.Position -= pos;
                    _copiedConditions.Add(t);
                }
            }

            // Runs only after every clone is stored, because the membership check scans the whole
            // copied list.
            for (int i = 0; i < _copiedConditions.Count; i++)
            {
                // Conditions that cannot have children are left untouched.
                if (_copiedConditions[i].canHaveChildred == false)
                {
                    continue;
                }
                
                // IDs are collected first and removed afterwards, since removing while walking
                // children would shift indices and skip entries.
                List<int> ids = new List<int>();

                //Look for children that the copied nodes have but are not copied and outside of the group
                for (int j = 0; j < _copiedConditions[i].children.Count; j++)
                {
                    if (CopiedConditionsHasID(_copiedConditions[i].children[j]) == false)
                    {
                        ids.Add(_copiedConditions[i].children[j]);
                    }
                }

                //Remove children that the copied nodes have but are not copied and outside of the group
                for (int j = 0; j < ids.Count; j++)
                {
                    // List.Remove drops one occurrence per call; a child ID listed twice is also
                    // collected twice, so both occurrences go.
                    _copiedConditions[i].children.Remove(ids[j]);
                }
            }
        }

        /// <summary>
        /// Linear scan by ID, so the pruning above costs roughly copied count times total children.
        /// </summary>
        public static bool CopiedConditionsHasID(int id)
        {
            for (int i = 0; i < _copiedConditions.Count; i++)
            {
                if (_copiedConditions[i].ID == id)
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Same clone pattern as for conditions; sequences get no position offset and no link
        /// pruning.
        /// </summary>
        public static NodeSequence Copy(this NodeSequence toCopy)
        {
            NodeSequence sequence = System.Activator.CreateInstance(toCopy.GetType()) as NodeSequence;
            sequence.CopyValues(toCopy);
            return sequence;
        }

        public static void CopyNodeSequences(List<NodeSequence> toCopy)
        {
            _copiedSequences.Clear();

            for (int i = 0; i < toCopy.Count; i++)
            {
                NodeSequence seq = toCopy[i].Copy();
                if (seq != null)
                {
                    _copiedSequences.Add(seq);
                }
            }
        }

        public static List<NodeSequence> GetSequencesToPaste()
        {
            List<NodeSequence> l = new List<NodeSequence>();

            for (int i = 0; i < _copiedSequences.Count; i++)
            {
                NodeSequence s = _copiedSequences[i].Copy();

                if (s != null)
                {
                    l.Add(s);
                }
            }

            return l;
        }
        
        /// <summary>
        /// The clone keeps the source's NodeID and CanvasPosition; CopyValues then fills in the
        /// remaining state. Keeping the ID lets connection pruning match nodes within the copied
        /// group.
        /// </summary>
        public static ConversationNode GetCopy(this ConversationNode t)
        {
            ConversationNode node = new ConversationNode(t.NodeID, t.CanvasPosition, null);
            
            node.CopyValues(t);
            
            return node;
        }

        public static List<ConversationNode> GetConversationNodesToPaste()
        {
            List<ConversationNode> l = new List<ConversationNode>();

            for (int i = 0; i < _copiedConversationNodes.Count; i++)
            {
                ConversationNode t = _copiedConversationNodes[i].GetCopy();

                if (t != null)
                {
                    l.Add(t);
                }
            }

            return l;
        }

        public static void CopySelectedNodes(List<ConversationNode> toCopy, Vector2 pos)
        {
            _copiedConversationNodes.Clear();

            for (int i = 0; i < toCopy.Count; i++)
            {
                ConversationNode t = toCopy[i].GetCopy();

                if (t != null)
                {
                    // Same relative offset as for conditions, applied to CanvasPosition.
                    t.CanvasPosition -= pos;
                    _copiedConversationNodes.Add(t);
                }
            }

            // Unlike conditions, every node is checked here, with no gate on whether it can have
            // children.
            for (int i = 0; i < _copiedConversationNodes.Count; i++)
            {
                List<int> ids = new List<int>();

                //Look for children that the copied nodes have but are not copied and outside of the group
                for (int j = 0; j < _copiedConversationNodes[i].Connections.Count; j++)
                {
                    // Connections point at their targets by NodeID, so a target outside the copied
                    // group has no matching ID in the clipboard.
                    if (CopiedConversationNodesHasID(_copiedConversationNodes[i].Connections[j].NodeID) == false)
                    {
                        ids.Add(_copiedConversationNodes[i].Connections[j].NodeID);
                    }
                }

                for (int j = 0; j < ids.Count; j++)
                {
                    // Removal goes through RemoveConnection, called once for each collected ID.
                    _copiedConversationNodes[i].RemoveConnection(ids[j]);
                }
            }
        }

        /// <summary>
        /// Linear search over the copied nodes' IDs, matching the check used for conditions.
        /// </summary>
        public static bool CopiedConversationNodesHasID(int id)
        {
            for (int i = 0; i < _copiedConversationNodes.Count; i++)
            {
                if (_copiedConversationNodes[i].NodeID == id)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
