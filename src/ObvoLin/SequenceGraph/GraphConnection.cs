using System;

namespace ObvoLin.SequenceGraph
{
    /// <summary>
    /// A link from one graph node to the node with NodeID.
    /// </summary>
    [Serializable]
    public class GraphConnection
    {
        public int NodeID = -1;
        [NonSerialized] private GraphNode _cachedTarget;

        public GraphConnection(int id)
        {
            NodeID = id;
        }

        /// <summary>
        /// Null until the graph is validated, or when no node has NodeID.
        /// </summary>
        public GraphNode GetTarget()
        {
            return _cachedTarget;
        }

        public void Validate(SequenceGraph owner)
        {
            _cachedTarget = owner.GetNode(NodeID);
        }
    }
}
