/*
 * Passes an EventObject's trigger on to a UnityEvent set in the inspector. The listener adds
 * itself to the event in Awake and removes itself in OnDestroy, so _event must be assigned before
 * either runs.
 */
using UnityEngine;
using UnityEngine.Events;

namespace ObvoLin.Events
{
    public class EventObjectListener : MonoBehaviour, IEventObjectListener
    {
        [SerializeField]
        private EventObject _event;
        [SerializeField]
        private UnityEvent _onEvent;

        private void Awake()
        {
            _event.AddListener(this);
        }
        private void OnDestroy()
        {
            _event.RemoveListener(this);
        }

        #region Implementation of IEventObjectListener
        /// <summary>
        /// The explicit implementation means this can only be called through the interface.
        /// </summary>
        void IEventObjectListener.EventTriggered()
        {
            _onEvent.Invoke();
        }
        #endregion
    }
}
