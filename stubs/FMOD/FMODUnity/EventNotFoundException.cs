// Stand-in for FMOD for Unity's EventNotFoundException: thrown when an event path is not known.
using System;

namespace FMODUnity
{
    public class EventNotFoundException : Exception
    {
        public EventNotFoundException(string path)
            : base("[FMOD] Event not found: " + path)
        {
        }
    }
}
