// Stand-in for Rewired's InputAction: an action of the input manager, named by the host, with its id.
namespace Rewired
{
    public class InputAction
    {
        private readonly int m_id;
        private readonly string m_name;

        public int id => m_id;

        internal string name => m_name;

        internal InputAction(int id, string name)
        {
            m_id = id;
            m_name = name;
        }
    }
}
