// Stand-in for FMOD for Unity's EventReference: a serialized reference to an event by GUID.
using System;

namespace FMODUnity
{
    [Serializable]
    public struct EventReference
    {
        public FMOD.GUID Guid;

        public bool IsNull => Guid.Data1 == 0 && Guid.Data2 == 0 && Guid.Data3 == 0 && Guid.Data4 == 0;
    }
}
