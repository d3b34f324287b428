/*
 * Resettable fixed to int as a named serializable class.
 */
using System;

namespace MelvaTor.Save
{
    [Serializable]
    public class ResettableInt : Resettable<int>
    {
    }
}
