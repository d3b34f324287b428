/*
 * Resettable fixed to GameActorState as a named serializable class.
 */
using System;

namespace MelvaTor.Save
{
    [Serializable]
    public class ResettableActorState : Resettable<GameActorState>
    {
    }
}
