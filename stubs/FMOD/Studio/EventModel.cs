// Stand-in only (not FMOD's API): what a bank says about one event, behind an EventDescription handle.
using System;

namespace FMOD.Studio
{
    internal sealed class EventModel
    {
        public IntPtr Handle;
        public string Path;
        public int Length;
        public bool ProgrammerSound;
        public bool Loop;
        public bool Is3D;
        /// <summary>The bus the event is routed into; snapshots have none.</summary>
        public string Bus;
        public int SampleDataRefs;

        public bool IsSnapshot => Path != null && Path.StartsWith("snapshot:/", StringComparison.Ordinal);

        /// <summary>Ends by itself: not looping and not a snapshot (which holds until stopped).</summary>
        public bool IsOneshot => !Loop && !IsSnapshot;
    }
}
