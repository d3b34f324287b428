/*
 * On Awake passes its configured assets to AudioManagerInternal.Initialize, then calls GameUpdate
 * every frame.
 */
using UnityEngine;

namespace ObvoLin.Audio
{
	public class AudioManager : MonoBehaviour
	{
		public SpeakerTypeLookup SpeakerTypeLookup;
		public AudioSettings Settings;
		public MusicLookup Music;

		void Awake()
		{
			AudioManagerInternal.Initialize(Settings, SpeakerTypeLookup, Music);
		}

		void Update()
		{
			AudioManagerInternal.GameUpdate();
		}
	}
}
