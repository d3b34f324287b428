/*
 * Runs a configured list of audio actions when this 2D zone is entered. The actions cover
 * ambience, music, snapshot and layer changes. On exit it stops the snapshots its enter list set,
 * then runs a separate exit list. Entry and exit are driven from outside through the IAudioArea
 * methods, and m_entered keeps the enter list from running twice in a row. After each transition
 * it broadcasts AREA_ENTER_METHOD or AREA_EXIT_METHOD to itself and its children. DisableNoExit
 * reduces exits to the bare message.
 */
using FMODUnity;
using UnityEngine;

namespace ObvoLin.Audio
{
	[RequireComponent(typeof(PolygonCollider2D))]
	public class AudioArea : MonoBehaviour, IAudioArea
	{
		public enum AudioAction
		{
			SetAmbience,
			StopAmbience,
			SetMusic,
			StopMusic,
			SetSnapshot,
			SetMusicLayer,
			SetAmbienceLayer,
		}

		[System.Serializable]
		public class ActionObj
		{
			public AudioAction Action;
			public SnapshotReference ReverbData;
			public MusicReference Ambience;
			public MusicReference Music;
			public int MusicLayer;
			public int AmbienceLayer;

			/// <summary>
			/// True for the three actions whose DoAction branch reads the Music reference;
			/// showAmbience does the same for Ambience.
			/// </summary>
			bool showMusic()
			{
				return Action == AudioAction.SetMusic || Action == AudioAction.SetMusicLayer || Action == AudioAction.StopMusic;
			}

			bool showAmbience()
			{
				return Action == AudioAction.SetAmbience || Action == AudioAction.StopAmbience || Action == AudioAction.SetAmbienceLayer;
			}
		}

		public ActionObj[] Actions;
		public ActionObj[] ActionsExit;

		[HideInInspector]
		[SerializeField]
		PolygonCollider2D m_collider = null;

		public float FadeIn = 1f;
		public float FadeOut = 1f;

		/// <summary>
		/// Set after the enter actions run and cleared only by a full exit, so repeated OnEnterZone
		/// calls while inside do nothing.
		/// </summary>
		private bool m_entered = false;

		public int EnterPriority = 0;
		public int ExitPriority = 0;
		public int enterPriority => EnterPriority;
		public int exitPriority => ExitPriority;

		/// <summary>
		/// While true, OnZoneExited skips snapshot stops and exit actions and leaves m_entered set.
		/// A later OnEnterZone after EnableZone therefore still returns early until a normal exit
		/// clears m_entered.
		/// </summary>
		bool m_noExit = false;

		public const string AREA_ENTER_METHOD = "AudioAreaEntered";
		public const string AREA_EXIT_METHOD = "AudioAreaExited";

		public void DisableNoExit()
		{
			gameObject.SetActive(false);
			m_noExit = true;
		}
		public void EnableZone()
		{
			gameObject.SetActive(true);
			m_noExit = false;
		}

		void Reset()
		{
			this.m_collider = this.GetComponent<PolygonCollider2D>();
		}

		void OnValidate()
		{
			if (!m_collider)
				m_collider = this.GetComponent<PolygonCollider2D>();
		}

		/// <summary>
		/// Actions run in array order. DontRequireReceiver lets objects with no handler ignore the
		/// message.
		/// </summary>
		public void OnEnterZone()
		{
			if (m_entered)
				return;

			for (int i = 0; i < Actions.Length; i++)
			{
				DoAction(Actions[i]);
			}
			m_entered = true;


			BroadcastMessage(AREA_ENTER_METHOD, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>
		/// Returns true on both paths; AudioAreaFinder drops the area from its list only when this
		/// returns true.
		/// </summary>
		public bool OnZoneExited()
		{
			if (m_noExit)
			{
				SendMessage(AREA_EXIT_METHOD, SendMessageOptions.DontRequireReceiver);
				return true;
			}

			// Only SetSnapshot entries of the enter list are undone here; music and ambience keep
			// playing unless ActionsExit stops them.
			for (int i = 0; i < Actions.Length; i++)
			{
				ActionObj o = Actions[i];
				switch (o.Action)
				{
					case AudioAction.SetSnapshot:
						o.ReverbData.StopSnapshot();
						break;
					default:
						continue;
				}
			}

			for (int i = 0; i < ActionsExit.Length; i++)
			{
				DoAction(ActionsExit[i]);
			}
			m_entered = false;

			BroadcastMessage(AREA_EXIT_METHOD, SendMessageOptions.DontRequireReceiver);
			return true;
		}


		/// <summary>
		/// Each action reads only its own reference field, so the other fields of ActionObj are
		/// ignored for that entry.
		/// </summary>
		void DoAction(ActionObj o)
		{
			switch (o.Action)
			{
				case AudioAction.SetAmbience:
					o.Ambience.PlayMusic(false);
					break;
				case AudioAction.StopAmbience:
					o.Ambience.StopMusic(false);
					break;
				case AudioAction.SetMusic:
					o.Music.PlayMusicHook(false);
					break;
				case AudioAction.StopMusic:
					o.Music.StopMusicHook();
					break;
				case AudioAction.SetSnapshot:
					o.ReverbData.PlaySnapshotNoRestart();
					break;
				case AudioAction.SetMusicLayer:
					o.Music.SetLayer(o.MusicLayer);
					break;
				case AudioAction.SetAmbienceLayer:
					o.Ambience.SetLayer(o.AmbienceLayer);
					break;
			}
		}

		void OnDrawGizmos()
		{
		}
	}
}
