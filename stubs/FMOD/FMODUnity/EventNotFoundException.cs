// Stand-in for FMOD for Unity's EventNotFoundException: thrown when an event path or GUID is not known.
using System;

namespace FMODUnity
{
    public class EventNotFoundException : Exception
    {
        public EventNotFoundException(string path)
            : base("[FMOD] Event not found: " + path)
        {
        }

        public EventNotFoundException(FMOD.GUID guid)
            : base($"[FMOD] Event not found: {guid.Data1:x8}-{guid.Data2:x8}-{guid.Data3:x8}-{guid.Data4:x8}")
        {
        }
    }
}
