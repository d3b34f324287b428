// Stand-in for Rewired's ReInput.PlayerHelper: finds a player by id.
namespace Rewired
{
    public static partial class ReInput
    {
        public class PlayerHelper
        {
            internal PlayerHelper()
            {
            }

            public Player GetPlayer(int playerId)
            {
                return GetOrCreatePlayer(playerId);
            }
        }
    }
}
