using UnityEngine;

namespace MelvaTor.Save
{
    /// <summary>
    /// Something whose state is saved under its GUID. The values themselves are read and written
    /// through the SaveReferenceStore extensions, e.g. this.GetIntValue(0, 1).
    /// </summary>
    public interface ISaveReference
    {
        SerializedGUID guid { get; }
        /// <summary>
        /// The scene object behind the reference; null for assets.
        /// </summary>
        GameObject gameObject { get; }
    }
}
