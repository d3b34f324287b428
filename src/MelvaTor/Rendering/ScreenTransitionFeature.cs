using UnityEngine;

namespace MelvaTor.Rendering
{
	/// <summary>
	/// The renderer feature that draws the screen transition: it hands itself to
	/// CameraTransitionEffect when enabled, and draws the effect's material over the screen while a
	/// transition should render.
	/// </summary>
	[CreateAssetMenu(menuName = "MelvaTor/Rendering/Screen Transition Feature")]
	public class ScreenTransitionFeature : ScriptableObject
	{
		/// <summary>
		/// The material drawn over the screen this frame, or null when no transition shows.
		/// </summary>
		public Material drawnMaterial => CameraTransitionEffect.isInitialized && CameraTransitionEffect.shouldRenderTransition ? CameraTransitionEffect.material : null;

		private void OnEnable()
		{
			CameraTransitionEffect.InitEffect(this);
		}
	}
}
