// Stand-in only (not FMOD's API): the live state of one event instance, advanced by the studio update.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FMOD.Studio
{
    internal sealed class InstanceModel
    {
        public readonly IntPtr Handle;
        public readonly EventModel Event;
        public PLAYBACK_STATE State = PLAYBACK_STATE.STOPPED;
        public bool Paused;
        public float Volume = 1f;
        /// <summary>Timeline position in ms.</summary>
        public double Position;
        public readonly Dictionary<PARAMETER_ID, float> Parameters = new Dictionary<PARAMETER_ID, float>();
        public readonly Dictionary<EVENT_PROPERTY, float> Properties = new Dictionary<EVENT_PROPERTY, float>();
        public IntPtr UserData;
        public EVENT_CALLBACK Callback;
        public EVENT_CALLBACK_TYPE CallbackMask;
        public bool Released;

        private IntPtr _sound;
        private int _subsoundIndex;
        private bool _soundPlaying;
        private double _soundLeft;

        public InstanceModel(IntPtr handle, EventModel evt)
        {
            Handle = handle;
            Event = evt;
        }

        /// <summary>Starts at the next update; a playing instance restarts.</summary>
        public void Start()
        {
            if (State != PLAYBACK_STATE.STOPPED)
                Finish();
            State = PLAYBACK_STATE.STARTING;
        }

        /// <summary>IMMEDIATE stops now; ALLOWFADEOUT is STOPPING until the next update (fades are not modelled).</summary>
        public void Stop(STOP_MODE mode)
        {
            if (State == PLAYBACK_STATE.STOPPED)
                return;
            if (mode == STOP_MODE.IMMEDIATE)
                Finish();
            else
                State = PLAYBACK_STATE.STOPPING;
        }

        /// <summary>One studio update: a starting instance begins (and asks for its programmer sound), a playing
        /// unpaused one moves its timeline and sound on by ms, a one-shot ends after its length and its sound.</summary>
        public void Advance(double ms, bool busPaused)
        {
            switch (State)
            {
                case PLAYBACK_STATE.STARTING:
                    State = PLAYBACK_STATE.PLAYING;
                    if (Event.ProgrammerSound)
                        CreateProgrammerSound();
                    CheckEnd();
                    break;
                case PLAYBACK_STATE.PLAYING:
                    if (Paused || busPaused)
                        return;
                    Position += ms;
                    if (_soundPlaying)
                    {
                        _soundLeft -= ms;
                        if (_soundLeft <= 0)
                            StopSound();
                    }
                    if (Event.Loop && Event.Length > 0)
                        Position %= Event.Length;
                    CheckEnd();
                    break;
                case PLAYBACK_STATE.STOPPING:
                    Finish();
                    break;
            }
        }

        /// <summary>Fires DESTROYED while the handle is still valid; the caller then forgets the instance.</summary>
        public void Destroy()
        {
            Fire(EVENT_CALLBACK_TYPE.DESTROYED, IntPtr.Zero);
        }

        private void CheckEnd()
        {
            if (Event.IsOneshot && Position >= Event.Length && !_soundPlaying)
                Finish();
        }

        private void Finish()
        {
            State = PLAYBACK_STATE.STOPPED;
            Position = 0;
            if (_soundPlaying)
                StopSound();
            if (_sound != IntPtr.Zero)
            {
                var props = new PROGRAMMER_SOUND_PROPERTIES { sound = _sound, subsoundIndex = _subsoundIndex };
                _sound = IntPtr.Zero;
                CallWithProperties(EVENT_CALLBACK_TYPE.DESTROY_PROGRAMMER_SOUND, props);
            }
        }

        private void CreateProgrammerSound()
        {
            var props = CallWithProperties(EVENT_CALLBACK_TYPE.CREATE_PROGRAMMER_SOUND,
                new PROGRAMMER_SOUND_PROPERTIES { sound = IntPtr.Zero, subsoundIndex = -1 });
            if (!FMOD.System.TryGetSoundLength(props.sound, out int length))
                return;
            _sound = props.sound;
            _subsoundIndex = props.subsoundIndex;
            _soundPlaying = true;
            _soundLeft = length;
            Fire(EVENT_CALLBACK_TYPE.SOUND_PLAYED, _sound);
        }

        private void StopSound()
        {
            _soundPlaying = false;
            Fire(EVENT_CALLBACK_TYPE.SOUND_STOPPED, _sound);
        }

        /// <summary>Passes the properties in native memory, as FMOD does, and reads back what the callback wrote.</summary>
        private PROGRAMMER_SOUND_PROPERTIES CallWithProperties(EVENT_CALLBACK_TYPE type, PROGRAMMER_SOUND_PROPERTIES props)
        {
            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf<PROGRAMMER_SOUND_PROPERTIES>());
            Marshal.StructureToPtr(props, ptr, false);
            Fire(type, ptr);
            props = Marshal.PtrToStructure<PROGRAMMER_SOUND_PROPERTIES>(ptr);
            Marshal.FreeHGlobal(ptr);
            return props;
        }

        private void Fire(EVENT_CALLBACK_TYPE type, IntPtr parameters)
        {
            if (Callback != null && (CallbackMask & type) != 0)
                Callback(type, Handle, parameters);
        }
    }
}
