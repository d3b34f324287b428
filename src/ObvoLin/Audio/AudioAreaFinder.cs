/*
 * Each physics step finds which audio areas contain the camera position by overlapping the data
 * layer, then drives their enter and exit callbacks. _triggers holds the areas the camera is
 * currently inside. Areas that were left are exited first, in ascending exitPriority. Newly hit
 * areas are then entered, in ascending enterPriority. StartedLoadingLevel pauses checking and
 * exits every area; FinishedLoadingLevel resumes, and the static EnableTriggerCheck switch can
 * also pause it. The first instance to run Awake becomes the static one used by ReenterTriggers.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ObvoLin.Audio
{
	public class AudioAreaFinder : MonoBehaviour
	{
		private static AudioAreaFinder _instance;
		static bool triggerCheckEnabled = true;

		[SerializeField]
		private UnityEngine.Transform _cameraTransform;

		[SerializeField]
		LayerMask _dataMask;
		/// <summary>
		/// Overwritten by every instance's Awake; GetNearbyDataHits reads this static, so the last
		/// mask assigned applies.
		/// </summary>
		public static LayerMask dataMask;

		bool _enabled = false;
		public bool InitEnabled = true;


		public class AudioAreaComparerEnter : IComparer<IAudioArea>
		{
			public Vector3 CamPos;
			public int Compare(IAudioArea x, IAudioArea y)
			{
				return x.enterPriority.CompareTo(y.enterPriority);
			}
		}
		public class AudioAreaComparerExit : IComparer<IAudioArea>
		{
			public Vector3 CamPos;
			public int Compare(IAudioArea x, IAudioArea y)
			{
				return x.exitPriority.CompareTo(y.exitPriority);
			}
		}

		AudioAreaComparerEnter _comparerEnter = new AudioAreaComparerEnter();
		AudioAreaComparerExit _comparerExit = new AudioAreaComparerExit();

		/// <summary>
		/// OverlapPointNonAlloc fills at most these 10 slots, so further areas overlapping the same
		/// point are not seen.
		/// </summary>
		Collider2D[] _camDataColliders = new Collider2D[10];
		public List<IAudioArea> _triggers = new List<IAudioArea>();
		List<IAudioArea> _oldTriggers = new List<IAudioArea>();
		List<IAudioArea> _newTriggers = new List<IAudioArea>();

		void Awake()
		{
			if (_instance == null)
				_instance = this;
			dataMask = _dataMask;

			_enabled = InitEnabled;
		}

		public static void EnableTriggerCheck(bool e)
		{
			triggerCheckEnabled = e;
		}

		public static void ReenterTriggers()
		{
			// Needs an instance that has run Awake, since _instance is assigned only there.
			_instance.ReenterTriggersInst();
		}
		void ReenterTriggersInst()
		{
			// Exiting and clearing first makes every area still under the camera count as new, so
			// its enter actions run again.
			ExitAndClearAllTriggers();
			CheckForTrigger(true);
		}

		public void StartedLoadingLevel()
		{
			_enabled = false;
			ExitAndClearAllTriggers();
		}

		public void FinishedLoadingLevel()
		{
			_enabled = true;
		}

		void FixedUpdate()
		{
			if (!_enabled || !triggerCheckEnabled)
				return;

			CheckForTrigger();
		}


		/// <summary>
		/// Calls OnZoneExited on each area whatever it returns, then empties both the list and the
		/// hit buffer.
		/// </summary>
		void ExitAndClearAllTriggers()
		{
			for (int i = 0; i < _triggers.Count; i++)
			{
				_triggers[i].OnZoneExited();
			}
			_triggers.Clear();
			for (int i = 0; i < _camDataColliders.Length; i++)
				_camDataColliders[i] = null;
		}

		void ClearAllTriggers()
		{
			_triggers.Clear();
			for (int i = 0; i < _camDataColliders.Length; i++)
				_camDataColliders[i] = null;
		}

		/// <summary>
		/// Hits are moved to the front of _triggers, so everything past highestInsertIndex is no
		/// longer hit. Example: _triggers is [A, B] and only B and a new C are hit. B moves to the
		/// front, giving [B, A] with index 0. C is inserted, giving [C, B, A] with index 1, and is
		/// queued as new. A, at index 2, is queued as old, exits and is removed, and then C enters.
		/// </summary>
		public virtual void CheckForTrigger(bool instant = false)
		{
			int numHits = GetNearbyDataHits();
			int highestInsertIndex = -1;

			for (int i = 0; i < numHits; i++)
			{
				if (_camDataColliders[i] != null)
				{
					IAudioArea trigger = _camDataColliders[i].GetComponent<IAudioArea>();
					if (trigger != null)
					{
						int existingTriggerIndex = _triggers.IndexOf(trigger);
						if (existingTriggerIndex >= 0)
						{
							_triggers.RemoveAt(existingTriggerIndex);
							_triggers.Insert(0, trigger);
							highestInsertIndex++;
						}
						else
						{
							_triggers.Insert(0, trigger);
							_newTriggers.Add(trigger);
							highestInsertIndex++;
						}
					}
				}
			}

			// Walks from the end down to the first non-hit position, collecting every area the
			// camera has left.
			for (int i = _triggers.Count - 1; i > highestInsertIndex; i--)
			{
				_oldTriggers.Add(_triggers[i]);
			}

			_oldTriggers.Sort(_comparerExit);
			_newTriggers.Sort(_comparerEnter);

			for (int i = 0; i < _oldTriggers.Count; i++)
			{
				// An area whose exit returns false stays listed and is collected as old again on
				// the next check.
				if (_oldTriggers[i].OnZoneExited())
				{
					_triggers.Remove(_oldTriggers[i]);
				}
			}
			_oldTriggers.Clear();

			for (int i = 0; i < _newTriggers.Count; i++)
				_newTriggers[i].OnEnterZone();
			_newTriggers.Clear();
		}

		int GetNearbyDataHits()
		{
			// The camera's Vector3 position converts to a Vector2, so its z is ignored.
			int numHits = Physics2D.OverlapPointNonAlloc(_cameraTransform.position, _camDataColliders, dataMask);
			return numHits;
		}
	}
}
