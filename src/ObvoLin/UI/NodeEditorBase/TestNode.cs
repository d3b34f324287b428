/*
 * Serializable graph node storing an ID, a canvas position and a list of connected node IDs.
 * AddConnection rejects self links and duplicates, so each ID appears at most once and
 * RemoveConnection, which removes only the first match, clears it fully; lookups scan the list
 * linearly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ObvoLin.UI.NodeEditorBase
{
	[System.Serializable]
    public class TestNode
    {
		public int NodeID;
		public Vector2 CanvasPosition;
		public List<int> Connections = new List<int>();

		public TestNode(int id, Vector2 pos)
		{
			this.NodeID = id;
			this.CanvasPosition = pos;
		}

		public void AddConnection(int nodeID)
		{
			//Don't allow connections to self
			if(nodeID == this.NodeID || HasConnection(nodeID)) return;

			Connections.Add(nodeID);
		}
		public void RemoveConnection(int nodeID)
		{
			for(int i=0; i<Connections.Count; i++)
			{
				if(Connections[i] == nodeID)
				{
					Connections.RemoveAt(i);
					return;
				}
			}
		}
		public bool HasConnection(int nodeID)
		{
			for(int i=0; i<Connections.Count; i++)
			{
				if(Connections[i] == nodeID) return true;
			}

			return false;
		}

		public TestNode CopyValues(TestNode copyFrom)
		{
			return new TestNode(0, Vector2.zero);
		}
	}
}
