// Stand-in for Unity Localization's MetadataType: where a metadata type may be attached.
using System;

namespace UnityEngine.Localization.Metadata
{
    [Flags]
    public enum MetadataType
    {
        SharedStringTableEntry = 64
    }
}
