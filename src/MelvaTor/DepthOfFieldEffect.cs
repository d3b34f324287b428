using Cinemachine;
using UnityEngine;
using UnityEngine.Rendering;

namespace MelvaTor
{
	/// <summary>
	/// The material is captured only by the first instance to wake, and isInitialized turns true
	/// only once both Awake and InitEffect have run, in either order.
	/// </summary>
	public class DepthOfFieldEffect : MonoBehaviour
	{
		// Used to make sure the effect is a singleton and doesn't double-initialize.
		private static bool _initialized = false;
		private static bool _effectInitialized = false;

		public static bool isInitialized { get; private set; }
		public static bool isActive { get; private set; }

		[SerializeField]
		private Material m_mat = null;

		// Getters
		private static Material _material = null;
		public static Material material => _material;

		public static void InitEffect()
		{
			if (_effectInitialized) return;

			_effectInitialized = true;
			isInitialized = _initialized && _effectInitialized;
		}

		private static void Init(Material m)
		{
			// if found a valid singleton instance already then stop.
			if (_initialized) return;

			_material = m;

			_initialized = true;
			isInitialized = _initialized && _effectInitialized;
		}

		private void Awake()
		{
			Init(m_mat);
		}
	}
}
