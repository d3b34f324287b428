using UnityEngine;

namespace MelvaTor.Rendering
{
	/// <summary>
	/// The renderer feature that draws the depth of field: it readies DepthOfFieldEffect when enabled,
	/// and blurs by the near and far values the camera's DepthOfFieldExtension writes each frame.
	/// </summary>
	[CreateAssetMenu(menuName = "MelvaTor/Rendering/Depth Of Field Feature")]
	public class DepthOfFieldFeature : ScriptableObject
	{
		public static float nearValue;
		public static float farValue;

		private void OnEnable()
		{
			DepthOfFieldEffect.InitEffect();
		}
	}
}
