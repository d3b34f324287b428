using UnityEngine;

namespace MelvaTor
{
	/// <summary>
	/// Where an interaction's prompt is shown and from where its distance to the player is measured.
	/// </summary>
	[System.Serializable]
	public class InteractionUIPosition
	{
		public Transform Transform;
	}
}
