// Stand-in for FMOD Studio's EventInstance (FMOD for Unity): playback state, parameters, volume, pause, timeline, 3D attributes, user data and callbacks.
using System;

namespace FMOD.Studio
{
    public struct EventInstance
    {
        public IntPtr handle;

        public EventInstance(IntPtr ptr)
        {
            handle = ptr;
        }

        /// <summary>True until the instance is destroyed (after release(), once it has stopped).</summary>
        public bool isValid()
        {
            return StudioHost.FindInstance(handle) != null;
        }

        public void clearHandle()
        {
            handle = IntPtr.Zero;
        }

        public RESULT start()
        {
            InstanceModel i = StudioHost.FindInstance(handle);
            if (i == null)
                return RESULT.ERR_INVALID_HANDLE;
            i.Start();
            return RESULT.OK;
        }

        public RESULT stop(STOP_MODE mode)
        {
            InstanceModel i = StudioHost.FindInstance(handle);
            if (i == null)
                return RESULT.ERR_INVALID_HANDLE;
            i.Stop(mode);
            return RESULT.OK;
        }

        /// <summary>The instance is destroyed once it is stopped (at the next update).</summary>
        public RESULT release()
        {
            InstanceModel i = StudioHost.FindInstance(handle);
            if (i == null)
                return RESULT.ERR_INVALID_HANDLE;
            i.Released = true;
            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            InstanceModel i = StudioHost.FindInstance(handle);
            state = i == null ? PLAYBACK_STATE.STOPPED : i.State;
            return i == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setPaused(bool paused)
        {
            InstanceModel i = StudioHost.FindInstance(handle);
            if (i == null)
                return RESULT.ERR_INVALID_HANDLE;
            i.Paused = paused;
            return RESULT.OK;
        }

        public RESULT getPaused(out bool paused)
        {
            InstanceModel i = StudioHost.FindInstance(handle);
            paused = i != null && i.Paused;
            return i == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setVolume(float volume)
        {
            InstanceModel i = StudioHost.FindInstance(handle);
            if (i == null)
                return RESULT.ERR_INVALID_HANDLE;
            i.Volume = volume;
            return RESULT.OK;
        }

        public RESULT getVolume(out float volume)
        {
            InstanceModel i = StudioHost.FindInstance(handle);
            volume = i == null ? 0f : i.Volume;
            return i == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            InstanceModel i = StudioHost.FindInstance(handle);
            if (i == null)
                return RESULT.ERR_INVALID_HANDLE;
            // Any name is accepted and given an id on first use, even one the event lacks, where
            // FMOD returns ERR_EVENT_NOTFOUND. ignoreseekspeed is ignored: the value takes effect
            // at once, with no seek speed.
            i.Parameters[StudioHost.ParameterId(name)] = value;
            return RESULT.OK;
        }

        /// <summary>A parameter never set reads 0.</summary>
        public RESULT getParameterByName(string name, out float value)
        {
            InstanceModel i = StudioHost.FindInstance(handle);
            value = 0f;
            if (i == null)
                return RESULT.ERR_INVALID_HANDLE;
            i.Parameters.TryGetValue(StudioHost.ParameterId(name), out value);
            return RESULT.OK;
        }

        public RESULT setParameterByID(PARAMETER_ID id, float value, bool ignoreseekspeed = false)
        {
            InstanceModel i = StudioHost.FindInstance(handle);
            if (i == null)
                return RESULT.ERR_INVALID_HANDLE;
            if (!StudioHost.IsParameter(id))
                return RESULT.ERR_INVALID_PARAM;
            i.Parameters[id] = value;
            return RESULT.OK;
        }

        public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
        {
            // The attributes are dropped, so position and velocity have no effect in this stub.
            // Only the handle is checked. FMOD stores them as the instance's 3D position.
            if (StudioHost.FindInstance(handle) == null)
                return RESULT.ERR_INVALID_HANDLE;
            return RESULT.OK;
        }

        /// <summary>Position in ms; before start() it is where the timeline starts.</summary>
        public RESULT setTimelinePosition(int position)
        {
            InstanceModel i = StudioHost.FindInstance(handle);
            if (i == null)
                return RESULT.ERR_INVALID_HANDLE;
            i.Position = position;
            return RESULT.OK;
        }

        public RESULT getTimelinePosition(out int position)
        {
            InstanceModel i = StudioHost.FindInstance(handle);
            position = i == null ? 0 : (int)i.Position;
            return i == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setProperty(EVENT_PROPERTY index, float value)
        {
            InstanceModel i = StudioHost.FindInstance(handle);
            if (i == null)
                return RESULT.ERR_INVALID_HANDLE;
            i.Properties[index] = value;
            return RESULT.OK;
        }

        public RESULT setUserData(IntPtr userdata)
        {
            InstanceModel i = StudioHost.FindInstance(handle);
            if (i == null)
                return RESULT.ERR_INVALID_HANDLE;
            i.UserData = userdata;
            return RESULT.OK;
        }

        public RESULT getUserData(out IntPtr userdata)
        {
            InstanceModel i = StudioHost.FindInstance(handle);
            userdata = i == null ? IntPtr.Zero : i.UserData;
            return i == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setCallback(EVENT_CALLBACK callback, EVENT_CALLBACK_TYPE callbackmask)
        {
            InstanceModel i = StudioHost.FindInstance(handle);
            if (i == null)
                return RESULT.ERR_INVALID_HANDLE;
            i.Callback = callback;
            i.CallbackMask = callbackmask;
            return RESULT.OK;
        }
    }
}
