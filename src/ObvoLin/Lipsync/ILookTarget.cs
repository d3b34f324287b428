using UnityEngine;

namespace ObvoLin.Lipsync
{
    /// <summary>
    /// Something an actor can look at; it is looked at only while it reports itself valid.
    /// </summary>
    public interface ILookTarget
    {
        bool isValid { get; }
        Vector3 GetLookTarget();
    }
}
