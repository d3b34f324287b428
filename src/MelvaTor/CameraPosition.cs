/*
 * A dialog camera angle that registers with GameCamera while playing, enables its virtual camera
 * only between PlayAngle and Stop, and reports a panned position over time.
 */
using ObvoLin.DialogSystem;
using Cinemachine;
using UnityEngine;

namespace MelvaTor
{
	public class CameraPosition : MonoBehaviour, IDialogCameraAngle
	{
		public enum PanMode
		{
			Speed,
			Duration
		}

		[System.Serializable]
		public struct ActorLipsyncPair
		{
			public DialogActor Actor;
			public int Index;
		}

		[SerializeField]
		private CinemachineVirtualCamera _camera;

		[SerializeField]
		private string m_angleName;
		string IDialogCameraAngle.angleName { get { return m_angleName; } }

		public PanMode Mode;

		public float PanSpeed = 1;
		public float PanDuration = 1;

		public Vector3 PanOffset;

		[RangeAttribute(0f, 1f)]
		public float Preview = 0;

		public ActorLipsyncPair[] LipsyncPairs;

		void Awake()
		{
			if(Application.isPlaying)
			{
				if (_camera) _camera.enabled = false;

				GameCamera.RegisterDialogCameraAngle(this);
			}
		}

		private void OnDestroy()
		{
			if (Application.isPlaying)
			{
				GameCamera.UnregisterDialogCameraAngle(this);
			}
		}

		void IDialogCameraAngle.PlayAngle(int conversationID)
		{
			_camera.enabled = true;
		}
		void IDialogCameraAngle.Stop()
		{
			_camera.enabled = false;
		}

		Transform IDialogCameraAngle.transform => this.transform;

		void IDialogCameraAngle.GetAnglePosition(float t, out Vector3 pos)
		{
			// Speed mode treats f as a distance and Duration mode as a 0 to 1 fraction: with
			// PanSpeed 2 and t 1.5, pos is 3 units along PanOffset's direction, even beyond its
			// length; with PanDuration 2 and t 1, it is halfway along.
			var f = Mode == PanMode.Speed ? t * PanSpeed : Mathf.Clamp01(t / PanDuration);
			var s = transform.position;
			var e = s + PanOffset;
			var d = e-s;

			if (Mode == PanMode.Speed)
			{
				// A zero PanOffset normalizes to zero, so pos stays at the camera's position.
				pos = s + d.normalized * f;
			}
			else
			{
				pos = s + d * f;
			}
		}
	}
}
