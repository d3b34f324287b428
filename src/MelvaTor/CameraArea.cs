/*
 * Pairs a 2D area with a virtual camera that GameCamera switches to on entering and away from on
 * leaving, with separate blend styles and times for each way.
 */
using Cinemachine;
using UnityEngine;

namespace MelvaTor
{
	public class CameraArea : MonoBehaviour
	{
		public CinemachineVirtualCameraBase Camera;

		public uint Priority = 0;

		public CinemachineBlendDefinition.Style BlendInType;
		public float BlendInTime;

		public CinemachineBlendDefinition.Style BlendOutType;
		public float BlendOutTime;

		[SerializeField]
		[HideInInspector]
		private Collider2D _collider;
		public Collider2D area
		{
			get
			{
				return _collider;
			}
		}

		void Awake()
		{
			// Kept off until EnterArea hands it to GameCamera, so it does not go live on load.
			if (Camera) Camera.enabled = false;
		}

		void Reset()
		{
			_collider = GetComponent<Collider2D>();
		}

		void OnValidate()
		{
			if (_collider == null)
				_collider = GetComponent<Collider2D>();
		}

		public void EnterArea(GameCamera camera, bool setBlend)
		{
			camera.SetGameplayCamera(Camera, BlendInType, BlendInTime, setBlend);
		}

		public void ExitArea(GameCamera camera, bool setBlend)
		{
			camera.UnsetGameplayCamera(Camera, BlendOutType, BlendOutTime, setBlend, false);
		}
	}
}
