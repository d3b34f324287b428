/*
 * While enabled, registers this object's position and fixed radius with a CullingGroupData asset.
 * It turns the group's visibility and distance-band callbacks into UnityEvents and virtual hooks
 * for subclasses. The slot index from AddListener is kept in _sphereIndex and reset to -1 on
 * disable. Each event copies the four visibility flags into properties before raising anything, so
 * handlers can read them.
 */
using UnityEngine;
using UnityEngine.Events;

namespace ObvoLin.Culling
{
	public class CullingSphere : MonoBehaviour, ICullingGroupListener
	{
		[SerializeField]
		CullingGroupData _group;

		int _sphereIndex = -1;
		int ICullingGroupListener.sphereIndex { get { return _sphereIndex; } }

		Transform _transform;
		Vector3 ICullingGroupListener.position { get { return _transform.position; } }

		[SerializeField]
		float _radius;
		float ICullingGroupListener.radius { get { return _radius; } }

		/// <summary>
		/// Starts at -1 so the first event raises OnDistanceBandChange.
		/// </summary>
		protected int currentBand = -1;
		public UnityEvent<int> OnDistanceBandChange = new UnityEvent<int>();

		public UnityEvent OnVisible = new UnityEvent();
		public UnityEvent OnInvisible = new UnityEvent();

		public bool DebugTrace = false;

		public bool hasBecomeVisible { get; private set; }
		public bool hasBecomeInvisible { get; private set; }
		public bool isVisible { get; private set; }
		public bool wasVisible { get; private set; }

		void Awake()
		{
			_transform = transform;
			OnAwake();
		}

		protected virtual void OnAwake() { }

		void ICullingGroupListener.CullEvent(CullingGroupEvent sphere)
		{
			hasBecomeVisible = sphere.hasBecomeVisible;
			hasBecomeInvisible = sphere.hasBecomeInvisible;
			isVisible = sphere.isVisible;
			wasVisible = sphere.wasVisible;

			// The else means one event raises at most one of OnVisible and OnInvisible.
			if (sphere.hasBecomeVisible)
			{
				OnSphereBecameVisible();
				OnVisible.Invoke();
			}
			else if (sphere.hasBecomeInvisible)
			{
				OnSphereBecameInvisible();
				OnInvisible.Invoke();
			}
			if(sphere.currentDistance != currentBand)
				OnDistanceBandChange.Invoke(sphere.currentDistance);
			currentBand = sphere.currentDistance;

			// The subclass hook runs last, after the state and UnityEvents are updated.
			OnCullingEvent(sphere);
		}

		protected virtual void OnCullingEvent(CullingGroupEvent sphere) { }
		protected virtual void OnSphereBecameVisible() { }
		protected virtual void OnSphereBecameInvisible() { }

		protected virtual void OnEnable()
		{
			// Without a group asset the sphere is never registered, and OnDisable skips removal
			// too.
			if (!_group)
				return;
			_sphereIndex = _group.AddListener(this);
		}

		protected virtual void OnDisable()
		{
			if (!_group)
				return;
			_group.RemoveListener(this);
			// Disabling while visible raises OnInvisible but not OnSphereBecameInvisible.
			// wasVisible then keeps the state from before the disable.
			if (isVisible)
				OnInvisible.Invoke();
			wasVisible = isVisible;
			isVisible = false;
			_sphereIndex = -1;
		}

		/// <summary>
		/// Changing enabled runs OnEnable or OnDisable, which registers or removes the sphere.
		/// </summary>
		public virtual void SetEnabled(bool e)
		{
			enabled = e;
		}
	}
}
