/*
 * Wraps one FMOD music event asset as a ScriptableObject that holds at most one live instance.
 * Play replaces any running instance and reapplies the stored layer state. Pause, layers, intro
 * skip and outro jump act on that instance through named parameters. Layer choice is cached in
 * non-serialized fields so it carries over between Play calls, and an override layer takes
 * precedence over the cached one until it is switched off.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

namespace ObvoLin.Audio
{
	[CreateAssetMenu(menuName = "ObvoLin/Audio/AudioReference")]
	public class AudioReference : ScriptableObject
	{
		[SerializeField] EventReference _audioEvent;
        public enum PlayState
		{
			Play, Stop, Pause, Unpause, SetLayer
		}

		public bool Pausable = false;
		public bool HasIntro = false;
		public bool HasOutro = false;
		public bool HasLayers = false;
		public int InitLayer = 0;

        [System.Serializable]
        public struct LayerData
        {
            public string Name;
            public float TargetValue;
        }

		public AudioReference.LayerData[] Layers;

		public string[] Regions;

		EventInstance audioInstance;
	    
        public void PlayHook(bool skipIntro)
		{
			if(skipIntro)
			{
				Play(true);
			}
			else
			{
				Play(false);
			}
		}
	    
        public void StopHook()
		{
			Stop();
		}
	    
        public void GotoState(PlayState s, bool skipIntro, int layer)
		{
			if(s == PlayState.Play)
			{
				Play(skipIntro);
			}
			else if (s == PlayState.Stop)
			{
				Stop();
			}
			else if (s == PlayState.Pause)
			{
				Pause(true);
			}
			else if (s == PlayState.Unpause)
			{
				Pause(false);
			}
			else if (s == PlayState.SetLayer)
			{
				SetLayer(layer);
			}
		}

        [System.NonSerialized] int m_cachedLayer = -1;
        [System.NonSerialized] bool m_layerOverridden = false;
        [System.NonSerialized] int m_overrideLayer = 0;
        [System.NonSerialized] bool m_paused = false;
        /// <summary>
        /// Ignored when the asset is not Pausable or while it is paused through Pause(true), so a
        /// menu unpause cannot resume a track paused that way.
        /// </summary>
        public void PauseFromMenu(bool p)
		{
			if (!Pausable) return;
			if (m_paused) return;
			if (audioInstance.isValid())
			{
				audioInstance.setPaused(p);
			}
		}
        
        
		/// <summary>
		/// Any current instance is faded out and released before a new one is created. The cached
		/// layer, if any, is reapplied, otherwise InitLayer is used, and an active layer override
		/// is applied again. Returns false if creation throws.
		/// </summary>
		public bool Play(bool skipIntro = false)
		{
			if(audioInstance.isValid())
			{
				audioInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
				audioInstance.release();
			}

			try
			{
				audioInstance = RuntimeManager.CreateInstance(_audioEvent);
				SetLayer(m_cachedLayer >= 0 ? m_cachedLayer : InitLayer);
				if (m_layerOverridden) OverrideLayer(true, m_overrideLayer);
				SkipIntro(skipIntro);
				audioInstance.start();
	            m_paused = false;
				return true;
			}
			catch
			{
				return false;
			}
		}

		public void Pause(bool p)
		{
			m_paused = p;
			if(audioInstance.isValid())
			{
				audioInstance.setPaused(p);
			}
		}

		/// <summary>
		/// With no instance, or if the query fails, reports PLAYING and returns false.
		/// </summary>
		public bool GetPLAYBACK_STATE(out PLAYBACK_STATE pb)
		{
			if(audioInstance.isValid())
			{
				FMOD.RESULT r = audioInstance.getPlaybackState(out pb);
				if(r != FMOD.RESULT.OK)
				{
					pb = FMOD.Studio.PLAYBACK_STATE.PLAYING;
					return false;
				}
				else
				{
					return true;
				}
			}
			else
			{
				pb = FMOD.Studio.PLAYBACK_STATE.PLAYING;
				return false;
			}
		}

		/// <summary>
		/// m_paused is cleared only when there was an instance to stop.
		/// </summary>
		public void Stop()
		{
			if(audioInstance.isValid())
			{
				audioInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
				audioInstance.release();
	            m_paused = false;
			}
		}

		/// <summary>
		/// Indices outside Layers are ignored. The index is cached even without an instance, so the
		/// next Play applies it; while a layer override is active only the cache changes.
		/// </summary>
		public void SetLayer(int i)
		{
			if (!HasLayers)
				return;
			if(i >= 0 && i < Layers.Length)
			{
				if (!m_layerOverridden && audioInstance.isValid())
					audioInstance.setParameterByName("MusicLayer", Layers[i].TargetValue);
				m_cachedLayer = i;
			}
		}

		public void SkipIntro(bool skip)
		{
			if(HasIntro)
			{
				if(audioInstance.isValid())
				{
					audioInstance.setParameterByName("SkipIntro", skip ? 1 : 0);
				}
			}
		}

		public void JumpToOutro()
		{
			if(HasOutro)
			{
				if(audioInstance.isValid())
				{
					audioInstance.setParameterByName("JumpToOutro", 1f);
				}
			}
		}

		public void SetParameter(string param, int i)
		{
			if (audioInstance.isValid())
				audioInstance.setParameterByName(param, i);
		}

		/// <summary>
		/// Turning the override off reapplies the cached layer. If no layer has been cached (-1),
		/// SetLayer ignores it and the parameter keeps the override value.
		/// </summary>
		public void OverrideLayer(bool o, int l)
		{
			m_layerOverridden = o;
			if(o)
			{
				m_overrideLayer = l;
				if (audioInstance.isValid())
					audioInstance.setParameterByName("MusicLayer", Layers[l].TargetValue);
			}
			else
			{
				SetLayer(m_cachedLayer);
			}
		}
	}
}
