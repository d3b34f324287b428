/*
 * Music track asset that owns one FMOD event instance and its layer state. PlayMusic replaces any
 * running instance, then applies the cached or initial layer, any layer override, intro skipping
 * and a start position before starting. Each layer pairs a stable LayerID with a TargetValue sent
 * as "Music_Layer"; SetLayer takes an ID while OverrideLayer takes an array index. Save and Load
 * copy the layer state, and the hook methods go through AudioManagerInternal.musicManager.
 */
using UnityEngine;
using FMODUnity;
using FMOD.Studio;
using System.Runtime.CompilerServices;
using System;

namespace ObvoLin.Audio
{
    [CreateAssetMenu(menuName = "ObvoLin/Audio/MusicReference")]
    public class MusicReference : ScriptableObject
    {

        [System.Serializable]
        public struct LayerData
        {
            /// <summary>
            /// LayerID is hidden from the inspector and handed out by GetNextAvailableLayerID.
            /// </summary>
            [HideInInspector]
            public int LayerID;

            public string Name;
            /// <summary>
            /// The value sent as the "Music_Layer" parameter while this layer is active.
            /// </summary>
            public int TargetValue;
        }
        public enum PlayState
        {
            Play,
            Stop,
            Pause,
            Unpause
        }

        [SerializeField]
        private FMODUnity.EventReference _audioEvent;
 
        public bool Pausable = false;
        public bool SaveTimelinePosition = false;
        public bool HasIntro = false;
        public bool HasOutro = false;
        public bool HasLayers = false;

        [SerializeField]
        [MusicLayerProperty]
        private int _initLayer = 0;

        /// <summary>
        /// -1 means no layer has been chosen yet, so PlayMusic falls back to _initLayer.
        /// NonSerialized, so it resets when the asset reloads.
        /// </summary>
        [System.NonSerialized]
        private int _cachedLayer = -1;

        [System.NonSerialized]
        private bool _layerOverridden = false;

        [HideInInspector]
        [SerializeField]
        private LayerData[] _layers;

        [SerializeField]
        private string[] _regions;

        private EventInstance _musicInstance;

        /// <summary>
        /// Set by PauseCurrentMusic and cleared by PlayMusic and StopMusic. PauseFromMenu reads it
        /// to leave a game-paused track alone.
        /// </summary>
        [System.NonSerialized]
        private bool _paused = false;

        public LayerData[] layers => _layers;

        public int GetNextAvailableLayerID()
        {
            // Returns the smallest unused ID from 1 upward. With IDs 1, 2 and 4 taken, it returns
            // 3.
            int l = 1;
            while (IsLayerIDReserved(l))
            {
                l++;
            }

            return l;
        }

        public bool IsLayerIDReserved(int id)
        {
            for (int i = 0; i < _layers.Length; i++)
            {
                if (_layers[i].LayerID == id) return true;
            }

            return false;
        }

        public void PlayMusicHook(bool skipIntro, int timelinePosition = 0)
        {
            AudioManagerInternal.musicManager.PlayMusic(this, skipIntro, timelinePosition);
        }

        public void StopMusicHook()
        {
            AudioManagerInternal.musicManager.StopMusic(this);
        }

        public void GotoState(PlayState s, bool skipIntro, bool stopInstant)
        {
            // skipIntro matters only for Play and stopInstant only for Stop. Pause and Unpause act
            // on this instance directly, not through the music manager.
            if (s == PlayState.Play) PlayMusicHook(skipIntro);
            else if (s == PlayState.Stop) AudioManagerInternal.musicManager.StopMusic(this, stopInstant);
            else if (s == PlayState.Pause) PauseCurrentMusic(true);
            else if (s == PlayState.Unpause) PauseCurrentMusic(false);
        }

        public void PauseFromMenu(bool p)
        {
            if (!Pausable) return;
            //if our track is paused by unity then we don't want the game to unpause
            if (_paused) return;
            if (_musicInstance.isValid())
            {
                _musicInstance.setPaused(p);
            }
        }

        public bool PlayMusic(bool skipIntro = false, int playPos = 0)
        {


            if (_musicInstance.isValid())
            {
                // The old instance fades out, so it may overlap the new one briefly. Releasing it
                // frees it once the fade-out ends.
                _musicInstance.stop(STOP_MODE.ALLOWFADEOUT);
                _musicInstance.release();
            }
            try
            {
                // CreateInstance can throw for a missing event. The catch turns any exception in
                // this block into a false result.
                _musicInstance = FMODUnity.RuntimeManager.CreateInstance(_audioEvent);
                // Layer, override, intro and position are applied before start, so the first
                // audible frames already use them. SetLayer skips the parameter while an override
                // is on, and the next line sends the override instead.
                SetLayer(_cachedLayer >= 0 ? _cachedLayer : _initLayer);
                if (_layerOverridden) OverrideLayer(true, _overrideLayer);
                SkipIntro(skipIntro);
                // A position of 0 means start from the beginning, so no call is made.
                if (playPos > 0) SetPlayPosition(playPos);
                _musicInstance.start();
                _paused = false;
                return true;
            }
            catch
            {
                return false;
            }
        }

        public void PauseCurrentMusic(bool p)
        {
            _paused = p;
            if (_musicInstance.isValid())
            {
                _musicInstance.setPaused(p);
            }
        }

        public bool GetPLAYBACK_STATE(out PLAYBACK_STATE pb)
        {
            if (!_musicInstance.isValid())
            {
                pb = PLAYBACK_STATE.STOPPED;
                return false;
            }

            var result = _musicInstance.getPlaybackState(out pb);

            if (result == FMOD.RESULT.OK)
            {
                // Returns true only for PLAYING. Other states, such as STARTING, come back in pb
                // with false, and a failed query reports STOPPED.
                return (pb == PLAYBACK_STATE.PLAYING);
            }

            pb = PLAYBACK_STATE.STOPPED;
            return false;
        }

        public bool IsPlaying()
        {
            GetPLAYBACK_STATE(out PLAYBACK_STATE pb);
            return pb == PLAYBACK_STATE.PLAYING;
        }

        public int GetPlayPosition()
        {
            if (!_musicInstance.isValid())
            {
                // Reads as position 0 when there is no instance.
                return 0;
            }

            _musicInstance.getTimelinePosition(out int v);
            return v;
        }

        public void SetPlayPosition(int p)
        {
            if (!_musicInstance.isValid())
            {
                return;
            }
            _musicInstance.setTimelinePosition(p);
        }

        public void StopMusic(bool stopInstant = false)
        {
            if (_musicInstance.isValid())
            {
                // Release lets FMOD destroy the instance once the stop completes. _paused is
                // cleared only when there was an instance to stop.
                _musicInstance.stop(stopInstant ? STOP_MODE.IMMEDIATE : STOP_MODE.ALLOWFADEOUT);
                _musicInstance.release();
                _paused = false;
            }
        }

        /// <summary>
        /// Attempts to set the cached layer to the provided id. Music will use the new cached layer next time it starts.
        /// </summary>
        public void SetLayer(int id)
        {
            if (!HasLayers) return;
            // An ID not in _layers leaves both the parameter and the cache unchanged. Example:
            // with a layer of ID 3 and TargetValue 2, SetLayer(3) sends 2 and caches 3.
            if (GetLayerValue(id, out int layer))
            {
                // While an override is on, the cache still updates, so turning the override off
                // restores the latest choice.
                if (!_layerOverridden && _musicInstance.isValid()) _musicInstance.setParameterByName("Music_Layer", layer);
                _cachedLayer = id;
            }
        }

        public bool GetLayer(int id, out LayerData d)
        {
            for (int i = 0; i < _layers.Length; i++)
            {
                if (_layers[i].LayerID == id)
                {
                    d = _layers[i];
                    return true;
                }
            }
            d = new LayerData();

            return false;
        }

        public bool GetLayerValue(int id, out int d)
        {
            for (int i = 0; i < _layers.Length; i++)
            {
                if (_layers[i].LayerID == id)
                {
                    d = _layers[i].TargetValue;
                    return true;
                }
            }
            d = 0;

            return false;
        }

        public void SkipIntro(bool skip)
        {
            if (HasIntro && _musicInstance.isValid())
            {
                // Only events marked HasIntro get the SkipIntro parameter: 1 skips the intro and 0
                // plays it.
                _musicInstance.setParameterByName("SkipIntro", skip ? 1 : 0);
            }
        }

        public void JumpToOutro()
        {
            if (HasOutro && _musicInstance.isValid())
            {
                _musicInstance.setParameterByName("JumpToOutro", 1.0f);
            }
        }

        public void SetParameter(string param, int i)
        {
            if (_musicInstance.isValid()) _musicInstance.setParameterByName(param, i);
        }

        /// <summary>
        /// If enabled the provided layer is set instead of the stored layer. Layer will be restored if disabled.
        /// </summary>
        public void OverrideLayer(bool o, int l)
        {
            // Must be set before the else branch calls SetLayer, because SetLayer only sends the
            // parameter when no override is on.
            _layerOverridden = o;
            if (o)
            {
                _overrideLayer = l;
                // l indexes _layers directly, unlike the IDs that SetLayer takes, so l = 0 uses
                // the first entry's TargetValue.
                if (_musicInstance.isValid()) _musicInstance.setParameterByName("Music_Layer", _layers[l].TargetValue);
            }
            else
            {
                SetLayer(_cachedLayer);
            }
        }

        public string NameToLayer(int l)
        {
            for (int i = 0; i < _layers.Length; i++)
            {
                if (_layers[i].LayerID == l) return _layers[i].Name;
            }
            // Returned for an ID that matches no layer.
            return "<None>";
        }

        public MusicTrackSaveData Save()
        {
            MusicTrackSaveData d = new MusicTrackSaveData();
            // L is the cached layer ID, O is the override flag and LO is the override array index.
            d.L = _cachedLayer;
            d.O = _layerOverridden;
            d.LO = _overrideLayer;
            return d;
        }

        public void Load(MusicTrackSaveData d)
        {
            // Only the stored state changes here; the live instance picks it up on the next
            // PlayMusic.
            _cachedLayer = d.L;
            _layerOverridden = d.O;
            _overrideLayer = d.LO;
        }

        /// <summary>
        /// The array position of the override layer, reapplied by PlayMusic while the override is on.
        /// </summary>
        [NonSerialized]
        private int _overrideLayer;

        [System.Serializable]
        public struct MusicTrackSaveData
        {
            public int L;
            public bool O;
            public int LO;
        }
    }
}
