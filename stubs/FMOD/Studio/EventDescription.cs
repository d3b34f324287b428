// Stand-in for FMOD Studio's EventDescription (FMOD for Unity): an event's kind, parameters, sample data and new instances.
using System;

namespace FMOD.Studio
{
    public struct EventDescription
    {
        public IntPtr handle;

        public EventDescription(IntPtr ptr)
        {
            handle = ptr;
        }

        public bool isValid()
        {
            return StudioHost.FindDescription(handle) != null;
        }

        public RESULT createInstance(out EventInstance instance)
        {
            instance = new EventInstance();
            EventModel e = StudioHost.FindDescription(handle);
            if (e == null)
                return RESULT.ERR_INVALID_HANDLE;
            instance.handle = Handles.Next();
            StudioHost.s_instances.Add(instance.handle, new InstanceModel(instance.handle, e));
            return RESULT.OK;
        }

        public RESULT getParameterDescriptionByName(string name, out PARAMETER_DESCRIPTION parameter)
        {
            parameter = new PARAMETER_DESCRIPTION();
            if (!isValid())
                return RESULT.ERR_INVALID_HANDLE;
            // Any name gets an id and OK here, even one the event lacks. FMOD returns
            // ERR_EVENT_NOTFOUND for that.
            parameter.id = StudioHost.ParameterId(name);
            return RESULT.OK;
        }

        public RESULT isSnapshot(out bool snapshot)
        {
            EventModel e = StudioHost.FindDescription(handle);
            snapshot = e != null && e.IsSnapshot;
            return e == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT isOneshot(out bool oneshot)
        {
            EventModel e = StudioHost.FindDescription(handle);
            oneshot = e != null && e.IsOneshot;
            return e == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT is3D(out bool is3D)
        {
            EventModel e = StudioHost.FindDescription(handle);
            is3D = e != null && e.Is3D;
            return e == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT loadSampleData()
        {
            EventModel e = StudioHost.FindDescription(handle);
            if (e == null)
                return RESULT.ERR_INVALID_HANDLE;
            e.SampleDataRefs++;
            return RESULT.OK;
        }

        public RESULT unloadSampleData()
        {
            EventModel e = StudioHost.FindDescription(handle);
            if (e == null)
                return RESULT.ERR_INVALID_HANDLE;
            e.SampleDataRefs = Math.Max(e.SampleDataRefs - 1, 0);
            return RESULT.OK;
        }
    }
}
