// Stand-in for Rewired's InputActionEventData: an action of a player, with the controllers that feed its current value.
using System.Collections.Generic;

namespace Rewired
{
    public struct InputActionEventData
    {
        internal readonly int playerId;
        internal readonly int actionId;

        /// <summary>
        /// The controllers whose input gives the action a non-zero value this frame (at most one here:
        /// the controller the host last set the action from).
        /// </summary>
        public IList<InputActionSourceData> GetCurrentInputSources()
        {
            List<InputActionSourceData> result = new List<InputActionSourceData>();
            Controller source = ReInput.players.GetPlayer(playerId).GetCurrentSource(actionId);
            if (source != null)
                result.Add(new InputActionSourceData(source));
            return result;
        }
    }
}
