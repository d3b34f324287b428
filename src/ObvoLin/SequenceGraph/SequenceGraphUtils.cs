/*
 * Keeps a static clipboard of graph nodes for copy and paste. Copying clones each selected node,
 * makes its position relative to a given point, and removes connections that lead outside the
 * copied set. Pasting hands out fresh clones, so the same clipboard can be pasted repeatedly.
 */
namespace ObvoLin.SequenceGraph
{
    using System.Collections.Generic;
    using UnityEngine;

    public static class SequenceGraphUtils
    {
        private static List<GraphNode> _copiedStates = new List<GraphNode>();

        public static List<GraphNode> copiedStates { get { return _copiedStates; } }

        public static bool hasStatesCopied { get { return _copiedStates.Count > 0; } }

        /// <summary>
        /// Creates a node with the same ID and position and a null third argument, then copies the
        /// remaining values through CopyValues.
        /// </summary>
        public static GraphNode GetCopy(this GraphNode t)
        {
            GraphNode newNode = new GraphNode(t.NodeID, t.CanvasPosition, null);
            newNode.CopyValues(t);
            return newNode;
        }

        public static List<GraphNode> GetConversationNodesToPaste()
        {
            List<GraphNode> list = new List<GraphNode>();

            for (int i = 0; i < _copiedStates.Count; i++)
            {
                GraphNode copy = _copiedStates[i].GetCopy();
                
                if (copy != null)
                {
                    list.Add(copy);
                }
            }

            return list;
        }

        public static void CopySelectedNodes(List<GraphNode> toCopy, Vector2 pos)
        {
            // Clearing first means each copy replaces the previous clipboard contents.
            _copiedStates.Clear();

            for(int i = 0; i < toCopy.Count; i++)
            {
                GraphNode copy = toCopy[i].GetCopy();

                if(copy != null)
                {
                    // Positions become offsets from pos: a node at (300, 200) copied with pos
                    // (100, 50) is stored at (200, 150).
                    copy.CanvasPosition -= pos;
                    _copiedStates.Add(copy);
                }
            }

            // Runs only after all copies are stored, because the membership check needs the
            // complete copied set.
            for(int a = 0; a < _copiedStates.Count; a++)
            {
                // IDs are collected first and removed afterwards, so the connection list is not
                // changed while it is being indexed.
                List<int> deleteConnections = new List<int>();

                for(int b = 0; b < _copiedStates[a].Connections.Count; b++)
                {
                    if(!CopiedConversationNodesHasID(_copiedStates[a].Connections[b].NodeID))
                    {
                        deleteConnections.Add(_copiedStates[a].Connections[b].NodeID);
                    }
                }

                for(int h = 0; h < deleteConnections.Count; h++)
                {
                    _copiedStates[a].RemoveConnection(deleteConnections[h]);
                }
            }
        }

        /// <summary>
        /// Matches on node IDs, which the copies keep unchanged from their originals.
        /// </summary>
        public static bool CopiedConversationNodesHasID(int id)
        {
            for(int i = 0; i < _copiedStates.Count; i++)
            {
                if(_copiedStates[i].NodeID == id)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
