// Stand-in for Rewired's Controller: a device with a type, an id and an enabled flag (a disabled controller gives no input).
namespace Rewired
{
    public class Controller
    {
        private readonly ControllerType m_type;
        private readonly ControllerIdentifier m_identifier;

        public ControllerType type => m_type;
        public ControllerIdentifier identifier => m_identifier;
        public bool enabled { get; set; } = true;

        internal Controller(ControllerType type, int controllerId)
        {
            m_type = type;
            m_identifier = new ControllerIdentifier(controllerId);
        }
    }
}
