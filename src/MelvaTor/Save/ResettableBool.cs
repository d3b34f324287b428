/*
 * Resettable fixed to bool as a named serializable class.
 */
using System;

namespace MelvaTor.Save
{
    [Serializable]
    public class ResettableBool : Resettable<bool>
    {
    }
}
