// Stand-in for Rewired's ControllerIdentifier: the id of a controller within its type.
namespace Rewired
{
    public struct ControllerIdentifier
    {
        public int controllerId;

        public ControllerIdentifier(int controllerId)
        {
            this.controllerId = controllerId;
        }
    }
}
