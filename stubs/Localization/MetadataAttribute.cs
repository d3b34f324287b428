// Stand-in for Unity Localization's MetadataAttribute: declares where a metadata class may be attached.
using System;

namespace UnityEngine.Localization.Metadata
{
    [AttributeUsage(AttributeTargets.Class)]
    public class MetadataAttribute : Attribute
    {
        public MetadataType AllowedTypes { get; set; }
    }
}
