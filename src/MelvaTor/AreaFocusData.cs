/*
 * Wraps a single FocusType value; each IRequireFocus callback receives it by read-only reference.
 */
using UnityEngine;

namespace MelvaTor
{
    public struct AreaFocusData
    {
        public FocusType Type;
    }

    public enum FocusType
    {
        TravelBack,
        TravelForward,
        LeaveOrEnterArea,
        LoadingGame,
        NewGame,
        Other
    }

}
