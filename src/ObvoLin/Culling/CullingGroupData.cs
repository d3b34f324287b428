/*
 * Owns a Unity CullingGroup and a fixed array of 1000 bounding spheres, and gives one slot to each
 * registered listener. AddListener picks the lowest free slot. RemoveListener moves that slot's
 * sphere far away, and the group's sphere count follows the highest used slot plus one. Visibility
 * events flow only after Init. Update copies listener positions into the array, and OnEvent
 * forwards each state change to the listener holding that slot.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace ObvoLin.Culling
{
	[CreateAssetMenu(menuName = "ObvoLin/Culling/CullingGroup")]
	public class CullingGroupData : ScriptableObject
	{
		[System.NonSerialized]
		CullingGroup _group;

		[System.NonSerialized]
		List<ICullingGroupListener> _listeners = new List<ICullingGroupListener>();

		[System.NonSerialized]
		BoundingSphere[] _spheres = new BoundingSphere[1000];

		public int AddListener(ICullingGroupListener listener)
		{
			// Removing first stops the listener's own previous index from blocking itself during
			// the scan.
			_listeners.Remove(listener);
			int index = 0;
			// Finds the lowest index no listener holds. With indices 0, 1 and 3 taken, it returns
			// 2.
			while (true)
			{
				bool foundGood = true;
				for (int i = 0; i < _listeners.Count; i++)
				{
					ICullingGroupListener li = _listeners[i];
					if (li.sphereIndex == index)
					{
						foundGood = false;
						break;
					}
				}
				if (!foundGood)
					index++;
				else
					break;
			}
			_listeners.Add(listener);
			_spheres[index].position = listener.position;
			_spheres[index].radius = listener.radius;
			// GetHighestCount(index) keeps the new slot inside the counted range even before the
			// listener's own sphereIndex is set. Without a group yet, Init counts it later.
			_group?.SetBoundingSphereCount(GetHighestCount(index));
			return index;
		}

		public void RemoveListener(ICullingGroupListener listener)
		{
			if (listener.sphereIndex >= 0 && listener.sphereIndex < _spheres.Length)
			{
				// The slot stays in the array with its sphere moved to z = -5000, and a later
				// AddListener can reuse it.
				_spheres[listener.sphereIndex].position = new Vector3(0, 0, -5000);
				_listeners.Remove(listener);
				_group?.SetBoundingSphereCount(GetHighestCount());
			}
			else
			{
				_listeners.Remove(listener);
			}
		}

		/// <summary>
		/// Returns at least start + 1, even with no listeners. With indices 0 and 2 held it returns
		/// 3.
		/// </summary>
		int GetHighestCount(int start = 0)
		{
			int highest = start;
			for (int i = 0; i < _listeners.Count; i++)
			{
				if (_listeners[i].sphereIndex > highest)
				{
					highest = _listeners[i].sphereIndex;
				}
			}
			return highest + 1;
		}

		public void Init(Camera cam)
		{
			_group = new CullingGroup();
			_group.SetBoundingSpheres(_spheres);
			_group.SetBoundingSphereCount(GetHighestCount());
			_group.targetCamera = cam;
			_group.onStateChanged = OnEvent;
		}

		/// <summary>
		/// Needs a prior Init, because _group is null before it and after this runs.
		/// </summary>
		public void Clear()
		{
			_group.onStateChanged -= OnEvent;
			_group.Dispose();
			_group = null;
		}

		void OnEvent(CullingGroupEvent sphere)
		{
			// Linear search; slots with no listener are ignored.
			ICullingGroupListener listener = _listeners.Find(item => item.sphereIndex == sphere.index);
			if (listener != null)
				listener.CullEvent(sphere);
		}

		/// <summary>
		/// Only positions are refreshed; a radius is copied once in AddListener.
		/// </summary>
		public void Update()
		{
			for (int i = 0; i < _listeners.Count; i++)
			{
				ICullingGroupListener listener = _listeners[i];
				_spheres[listener.sphereIndex].position = listener.position;
			}
		}
	}
}
