/*
 * Asset-level event that calls EventTriggered on each registered listener in registration order.
 * Removals requested during TriggerEvent are queued and applied after the dispatch loop, so the
 * list does not shrink while it is being indexed. The listener lists are kept only in memory and
 * are not saved with the asset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ObvoLin.Events
{
    [CreateAssetMenu(menuName = "ObvoLin/Events/Event Object")]
    public class EventObject : ScriptableObject
    {
        [NonSerialized]
        private List<IEventObjectListener> _listeners = new List<IEventObjectListener>();
        [NonSerialized]
        private List<IEventObjectListener> _listenersToRemove = new List<IEventObjectListener>();
        [NonSerialized]
        private bool _sendingEvent = false;
        
        public void AddListener(IEventObjectListener listener)
        {
            // Removing first keeps each listener registered once; re-adding moves it to the end of
            // the call order.
            _listeners.Remove(listener);
            _listeners.Add(listener);
        }
        public void RemoveListener(IEventObjectListener listener)
        {
            // _sendingEvent is true only while TriggerEvent is dispatching.
            if (_sendingEvent == true)
            {
                _listenersToRemove.Add(listener);
            }
            else
                _listeners.Remove(listener);
        }
        public void ClearListeners()
        {
            _listeners.Clear();
        }

        public void TriggerEvent()
        {
            _sendingEvent = true;
            // Count is read on every pass, so a listener added during dispatch is called in the
            // same pass.
            for (int i = 0; i < _listeners.Count; i++)
            {
                if(_listeners[i] != null)
                    _listeners[i].EventTriggered();
            }
            for (int i = 0; i < _listenersToRemove.Count; i++)
            {
                _listeners.Remove(_listenersToRemove[i]);
            }
            _listenersToRemove.Clear();
            _sendingEvent = false;
        }
    }
}
