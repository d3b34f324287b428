/*
 * Scales and fades a decal shadow by how far below the actor the ground lies, raycasting down each
 * physics step while ground collision is on; SetVisible only toggles the projector.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace MelvaTor
{
	public class ActorShadow : MonoBehaviour
	{
		[SerializeField]
		private DecalProjector _shadow;
		[SerializeField]
		private Vector3 _shadowScaleMin;
		[SerializeField]
		private Vector3 _shadowScaleMax;
		[SerializeField]
		private float _opacityMin;
		[SerializeField]
		private float _opacityMax;

		[SerializeField]
		private bool _collideWithGround;

		[SerializeField]
		private LayerMask _groundMask;

		private float castDistance { get { return -transform.TransformVector(_shadow.size).y; } }

		public bool collisionEnabled { get; private set; }

		void Awake()
		{
			// Starts disabled, so FixedUpdate runs only after SetCollisionEnabled(true) on a
			// shadow set to collide with ground.
			enabled = false;
		}

		public void SetVisible(bool v)
		{
			_shadow.enabled = v;
		}

		public void SetCollisionEnabled(bool e)
		{
			collisionEnabled = e;
			enabled = _collideWithGround && collisionEnabled;
		}

		private RaycastHit2D[] _groundHits = new RaycastHit2D[1];
		void FixedUpdate()
		{
			float d = castDistance;
			int cnt = Physics2D.RaycastNonAlloc(transform.position, Vector2.down, _groundHits, d, _groundMask);

			if (cnt > 0)
			{
				var hit = _groundHits[0];

				// Nearer ground gives a larger fraction: with d of 4 and a hit at 1, frac is 0.75,
				// three quarters of the way to max scale and opacity; no hit keeps the last
				// values.
				var frac = 1 - Mathf.Clamp01(hit.distance / d);
				_shadow.transform.localScale = _shadowScaleMin + (_shadowScaleMax - _shadowScaleMin) * frac;
				_shadow.fadeFactor = _opacityMin + (_opacityMax - _opacityMin) * frac;
			}
		}

		void OnDrawGizmosSelected()
		{
			Gizmos.DrawLine(transform.position, transform.position + Vector3.down * castDistance);
		}
	}
}
