/*
 * Runs a sequence graph from a chosen start node as a zero-length dialog step. The graph runs when
 * the step starts, when the node is scrubbed past, or when the node is fast-forward skipped before
 * the step started. Editor validation is passed on to the graph.
 */
using System;
using ObvoLin.SequenceGraph;
using UnityEngine;

namespace ObvoLin.DialogSystem
{
	[Serializable]
	[DialogMenuItem("SequenceGraph/Execute")]
	[DialogNameItem("Execute SequenceGraph")]
	public class ExecuteSequenceGraph : NodeSequence
	{
		/// <summary>
		/// Passed as-is to Graph.Execute, including the default of -1.
		/// </summary>
		public int StartNode = -1;

		public SequenceGraph.SequenceGraph Graph;

		public override string displayInfo
		{
			get
			{
				return $"{(Graph ? Graph.name : "unset")} - {StartNode}";
			}
		}

		public override float length
		{
			get
			{
				return 0;
			}
		}

		protected override void OnValidate()
		{
			if (Graph) Graph.Validate();
		}

		protected override void OnNodeEntered(ISequenceNode owner, ISequenceController controller)
		{

		}

		protected override void OnStart(ISequenceController controller, float nodeLocalTime)
		{
			if (Graph)
			{
				Graph.Execute(StartNode);
			}
			// Finishes in the same frame it starts, whether or not a graph is set.
			isFinished = true;
		}

		public override void TriggerInstant()
		{
			if (Graph)
			{
				Graph.Execute(StartNode);
			}
		}

		protected override void OnNodeScrubbedPast(ISequenceNode owner, ISequenceController controller)
		{
			TriggerInstant();
		}

		protected override void OnNodeSkipped(ISequenceNode owner, ISequenceController controller)
		{
			// Only a fast-forward skip that lands before this step started runs the graph, so a
			// graph already run by OnStart is not run again.
			if (!started && skipType == ObvoLin.Skipping.SkipTypeInternal.FastForward)
			{
				TriggerInstant();
				isFinished = true;
			}
		}

		protected override void OnCopyValues(NodeSequence copyFrom)
		{
			if (copyFrom is ExecuteSequenceGraph)
			{
				var other = copyFrom as ExecuteSequenceGraph;
				Graph = other.Graph;
				StartNode = other.StartNode;
			}
		}
	}
}
