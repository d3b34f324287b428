// Stand-in for Unity Localization's IMetadata: the marker of data attachable to locales, tables and entries.
namespace UnityEngine.Localization.Metadata
{
    public interface IMetadata
    {
    }
}
