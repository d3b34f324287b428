/*
 * Resettable fixed to FacingDirection as a named serializable class.
 */
using System;
using ObvoLin.Animation;

namespace MelvaTor.Save
{
    [Serializable]
    public class ResettableFacingDirection : Resettable<FacingDirection>
    {
    }
}
