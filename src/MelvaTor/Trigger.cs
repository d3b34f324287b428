using UnityEngine;

namespace MelvaTor
{
    public class Trigger : MonoBehaviour, ITrigger
    {
        [SerializeField] private bool _canTriggerSilently = false;
        bool ITrigger.isEnabled => true;
        public bool entered { get; private set; }
        public UnityEngine.Events.UnityEvent OnEnter;
        public UnityEngine.Events.UnityEvent OnExit;

        public bool canEnterSilently => _canTriggerSilently;

        void ITrigger.TriggerFound()
        {
            // Resets entered whenever the trigger is found; nothing shown here ever sets it to
            // true.
            entered = false;
        }

        bool ITrigger.TriggerVisible()
        {
            // Always reports the trigger as not visible.
            return false;
        }

        private void OnDrawGizmos()
        {
        }
    }
}
