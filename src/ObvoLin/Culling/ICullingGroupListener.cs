using UnityEngine;

namespace ObvoLin.Culling
{
	/// <summary>
	/// A bounding sphere registered with a CullingGroupData, told when its visibility changes.
	/// </summary>
	public interface ICullingGroupListener
	{
		/// <summary>
		/// The slot AddListener returned, or -1 while not registered.
		/// </summary>
		int sphereIndex { get; }
		Vector3 position { get; }
		float radius { get; }
		void CullEvent(CullingGroupEvent e);
	}
}
