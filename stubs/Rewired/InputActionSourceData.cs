// Stand-in for Rewired's InputActionSourceData: the controller that feeds an action's current value.
namespace Rewired
{
    public struct InputActionSourceData
    {
        private readonly Controller m_controller;

        public Controller controller => m_controller;
        public ControllerType controllerType => m_controller.type;

        internal InputActionSourceData(Controller controller)
        {
            m_controller = controller;
        }
    }
}
