using System.Collections.Generic;
using UnityEngine;

namespace ObvoLin.SequenceGraph
{
    /// <summary>
    /// A graph of instant steps: executing it runs a node's steps, then the nodes it links to, each
    /// node at most once per execution.
    /// </summary>
    [CreateAssetMenu(menuName = "ObvoLin/SequenceGraph/Sequence Graph")]
    public class SequenceGraph : ScriptableObject
    {
        public List<GraphNode> Nodes = new List<GraphNode>();

        /// <summary>
        /// The node a negative start node stands for.
        /// </summary>
        [SerializeField] private int _entryNode = -1;
        public int entryNode => _entryNode;

        public GraphNode GetNode(int nodeID)
        {
            for (int i = 0; i < Nodes.Count; i++)
            {
                if (Nodes[i].NodeID == nodeID)
                    return Nodes[i];
            }

            return null;
        }

        /// <summary>
        /// Must run before Execute: it resolves the links between the nodes.
        /// </summary>
        public void Validate()
        {
            for (int i = 0; i < Nodes.Count; i++)
            {
                Nodes[i].Validate(this);
            }
        }

        /// <summary>
        /// Runs the graph from startNode, or from the entry node when startNode is negative, going
        /// depth first along the links in their order.
        /// </summary>
        public void Execute(int startNode)
        {
            GraphNode node = GetNode(startNode < 0 ? _entryNode : startNode);

            if (node != null)
            {
                Execute(node, new HashSet<int>());
            }
        }

        private void Execute(GraphNode node, HashSet<int> visited)
        {
            if (!visited.Add(node.NodeID))
                return;

            node.Execute();

            for (int i = 0; i < node.Connections.Count; i++)
            {
                GraphNode target = node.Connections[i].GetTarget();

                if (target != null)
                {
                    Execute(target, visited);
                }
            }
        }
    }
}
