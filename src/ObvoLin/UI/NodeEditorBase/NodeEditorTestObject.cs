/*
 * Asset holding a serialized list of test nodes, with lookups by node ID and by reference, each a
 * linear scan, plus an allocator that picks the smallest unused nonnegative ID.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ObvoLin.UI.NodeEditorBase
{
    [CreateAssetMenu(menuName = "ObvoLin/NodeEditor/TestObject")]
    public class NodeEditorTestObject : ScriptableObject
    {
        public List<TestNode> Nodes;

        private bool IsNodeIDReserved(int id)
        {
            for (var i = 0; i < Nodes.Count; i++)
            {
                if (Nodes[i].NodeID == id)
                    return true;
            }
            return false;
        }

        private int GetNextAvailableNodeID()
        {
            int nextAvailableNodeID = 0;
            // Counts up from zero until an ID is free: with IDs 0, 1 and 3 in use this returns 2,
            // so gaps left by removed nodes are reused.
            while (IsNodeIDReserved(nextAvailableNodeID))
            {
                nextAvailableNodeID++;
            }
            return nextAvailableNodeID;
        }

        /// <summary>
        /// Given a node get its index
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        public int GetNodeIndex(TestNode n)
        {
            return Nodes.IndexOf(n);
        }

        /// <summary>
        /// Given a node id, get its index
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int GetNodeIndexByID(int id)
        {
            // When no node has the ID, Find yields null, which IndexOf reports as -1.
            return Nodes.IndexOf(Nodes.Find(item => item.NodeID == id));
        }


        public TestNode GetNode(int nodeID)
        {
            for (var i = 0; i < Nodes.Count; i++)
            {
                if (Nodes[i].NodeID == nodeID)
                    return Nodes[i];
            }
            return null;
        }


    }
}
