// Stand-in for Rewired's ReInput.MappingHelper: looks up the host's actions by name.
namespace Rewired
{
    public static partial class ReInput
    {
        public class MappingHelper
        {
            internal MappingHelper()
            {
            }

            /// <summary>
            /// The action of this name, or null when there is none.
            /// </summary>
            public InputAction GetAction(string actionName)
            {
                return FindAction(actionName);
            }

            /// <summary>
            /// The id of the action of this name, or -1 when there is none.
            /// </summary>
            public int GetActionId(string actionName)
            {
                InputAction action = FindAction(actionName);
                return action != null ? action.id : -1;
            }
        }
    }
}
