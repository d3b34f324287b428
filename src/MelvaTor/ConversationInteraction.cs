/*
 * Links an interaction to a dialog conversation: interacting starts the referenced conversation,
 * and events raised back by that conversation decide when the subclass action in DoInteraction
 * runs. Three private flags tie one interaction cycle together. PreInteract or PreItemInteract
 * clears them, and OnInteract sets _interacted and starts the conversation. An Interact event
 * whose string matches _interactEventID then marks the event received and runs the action. Without
 * a conversation reference the action runs at once with default event data.
 */
using ObvoLin.DialogSystem;
using UnityEngine;
using UnityEngine.Events;
using static ObvoLin.DialogSystem.Conversation;

namespace MelvaTor
{
    public class ConversationInteraction : InteractionBase
    {
        [SerializeField] protected ConversationReference _conversationRef = null;
        [SerializeField] protected StartType _conversationType;
        [SerializeField] protected int _entry = -1;
        [SerializeField] private InterruptionData _interruptionData = default;
        [SerializeField] protected string _branchName = null;

        [SerializeField] protected bool _disableOnStartInteract = false;
        [SerializeField] protected bool _disableOnInteract = false;
        [SerializeField] protected bool _disableOnItemInteract = false;
        [SerializeField] private string _interactEventID = null;

        [SerializeField] protected GameObject _visual = null;

        public UnityEvent OnInteracted;
        public UnityEvent OnItemInteracted;

        public delegate void InteractionEventDelegate(ConversationEventData eventData);

        public event InteractionEventDelegate OnInteractionEvent;

        private bool _interactedEventReceieved = false;
        private bool _conversationStarted = false;
        protected bool _interacted = false;

        public override bool isInteractable
        {
            get
            {
                // With a conversation assigned, interactability follows whether it can start with
                // this start type and branch; without one the object is always interactable.
                if (_conversationRef != null)
                {
                    return _conversationRef.CanStart(_conversationType, _branchName);
                }

                return true;
            }
        }

        protected override void OnAwake()
        {
            if (_conversationRef)
            {
                // The listener is added in OnAwake and removed in OnDestroy, so events reach this
                // object for its whole lifetime, including events from conversations it did not
                // start.
                _conversationRef.OnEvent.AddListener(OnConversationEvent);
            }
        }

        protected override void OnDestroy()
        {
            // Base cleanup runs first, unregistering from the save object and releasing the GUID.
            base.OnDestroy();

            if (_conversationRef)
            {
                _conversationRef.OnEvent.RemoveListener(OnConversationEvent);
            }
        }

        public override void PreInteract()
        {
            _conversationStarted = false;
            _interacted = false;
            _interactedEventReceieved = false;
        }

        public override bool PreItemInteract(InventoryItem item)
        {
            _conversationStarted = false;
            _interacted = false;
            _interactedEventReceieved = false;

            return false;
        }

        protected override void OnInteract()
        {
            _interacted = true;

            // StartConversation returns false when no conversation is assigned, or when one
            // already started this cycle and its Interact event has arrived; in either case the
            // action runs here directly.
            if (!StartConversation(null, _conversationType))
            {
                DoInteraction(default(ConversationEventData));
            }

            // This disables the object right after starting, before any conversation event
            // arrives. _disableOnInteract and _disableOnItemInteract instead wait for their
            // events.
            if (_disableOnStartInteract)
            {
                SetEnabled(false);
            }
        }

        protected override bool OnInteract(InventoryItem item)
        {
            _interacted = true;

            if (!StartConversation(item, _conversationType))
            {
                DoInteraction(default(ConversationEventData));
            }

            if (_disableOnStartInteract)
            {
                SetEnabled(false);
            }

            return true;
        }

        protected virtual void DoInteraction(ConversationEventData eventData)
        {

        }

        protected bool StartConversation(InventoryItem item, StartType startType)
        {
            return StartConversation(item, startType, _entry, _branchName);
        }

        protected bool StartConversation(InventoryItem item, StartType startType, int entry, string branch)
        {
            if (_conversationRef)
            {
               // A repeat call within one cycle does not restart the conversation. It returns true
               // while the Interact event is still pending, so callers keep waiting, and false
               // once the event has arrived.
               if (_conversationStarted)
                   return !_interactedEventReceieved;

                // The start delay is 0, and the entry and branch come from the caller. The short
                // overload passes _entry (-1 unless set) and _branchName.
                _conversationRef.StartConversation(startType, 0f, entry, _interruptionData, false, branch);

                _interactedEventReceieved = false;
                _conversationStarted = true;

                return true;
            }
            else
            {
                // With no conversation there is no event to wait for, so the event is treated as
                // already received.
                _interactedEventReceieved = true;

            }

            return false;
        }

        protected virtual void OnItemGiven()
        {
        }

        protected override void OnReset()
        {
            if (_visual)
            {
                _visual.SetActive(true);
            }
        }

        protected void OnInteractedEvent(ConversationEventData eventData)
        {
            _interactedEventReceieved = true;

            // DoInteraction only runs if this object's own OnInteract set _interacted since the
            // last PreInteract; a matching event from elsewhere only marks the event received.
            if(_interacted)
            {
                DoInteraction(eventData);
            }
        }

        protected virtual void OnConversationFinished(bool stopped)
        {

        }

        private void OnConversationEvent(ConversationEventData eventData)
        {
            // GiveItem and Interact events are filtered by exact string match on _interactEventID.
            // InteractItem is handled for any string. Finished and Stopped both end the
            // conversation, passing true only for Stopped.
            if (eventData.EventType == ConversationEventType.GiveItem)
            {
                if (eventData.StringData == _interactEventID)
                {
                    OnItemGiven();
                }
            }
            else if (eventData.EventType == ConversationEventType.Interact)
            {
                if (eventData.StringData == _interactEventID)
                {
                    // Order matters here: the action runs before the object may be disabled and
                    // before OnInteracted listeners fire.
                    OnInteractedEvent(eventData);

                    if (_disableOnInteract)
                        SetEnabled(false);

                    OnInteracted.Invoke();
                }
            }
            else if(eventData.EventType == ConversationEventType.InteractItem)
            {
                if (_disableOnItemInteract)
                    SetEnabled(false);

                OnItemInteracted.Invoke();
            }
            else if(eventData.EventType == ConversationEventType.Finished || 
                    eventData.EventType == ConversationEventType.Stopped)
            {
                OnConversationFinished(eventData.EventType == ConversationEventType.Stopped);
            }

            // Every event, matched or not, is forwarded to OnInteractionEvent subscribers after
            // the handling above.
            if (OnInteractionEvent != null)
                OnInteractionEvent(eventData);
        }
    }
}
