using System;
using System.Collections.Generic;
using ObvoLin.DialogSystem;
using UnityEngine;

namespace ObvoLin.SequenceGraph
{
    /// <summary>
    /// A node of a sequence graph: steps that run at once when the graph reaches it, and links to
    /// the nodes that run after it.
    /// </summary>
    [Serializable]
    public class GraphNode
    {
        public int NodeID = -1;
        public Vector2 CanvasPosition;
        public List<GraphConnection> Connections = new List<GraphConnection>();

        [SerializeReference]
        public List<NodeSequence> Sequences = new List<NodeSequence>();

        private SequenceGraph _graph;
        public SequenceGraph graph => _graph;

        public GraphNode(int id, Vector2 position, SequenceGraph owner)
        {
            NodeID = id;
            CanvasPosition = position;
            _graph = owner;
        }

        public void RemoveConnection(int nodeID)
        {
            for (int i = 0; i < Connections.Count; i++)
            {
                if (Connections[i].NodeID == nodeID)
                {
                    Connections.RemoveAt(i);
                    return;
                }
            }
        }

        public void Validate(SequenceGraph owner)
        {
            _graph = owner;

            for (int i = 0; i < Connections.Count; i++)
            {
                Connections[i].Validate(owner);
            }
        }

        /// <summary>
        /// Runs every step of this node at once, in list order.
        /// </summary>
        public void Execute()
        {
            for (int i = 0; i < Sequences.Count; i++)
            {
                Sequences[i].TriggerInstant();
            }
        }

        /// <summary>
        /// Copies the steps and the links, not the ID or position, so copied nodes keep their
        /// links among themselves.
        /// </summary>
        public void CopyValues(GraphNode copyFrom)
        {
            for (int i = 0; i < copyFrom.Connections.Count; i++)
            {
                Connections.Add(new GraphConnection(copyFrom.Connections[i].NodeID));
            }

            for (int i = 0; i < copyFrom.Sequences.Count; i++)
            {
                NodeSequence seq = Activator.CreateInstance(copyFrom.Sequences[i].GetType()) as NodeSequence;

                seq.CopyValues(copyFrom.Sequences[i]);
                Sequences.Add(seq);
            }
        }
    }
}
