/*
 * Base class for world interactions. It holds the shared configuration, routes both Interact entry
 * points to virtual hooks and manages a persistent enabled flag. The flag lives either in an
 * assigned SaveReferenceObject or in a local ResettableBool stored under key 0 in per-rewind or
 * global bool storage. SetEnabled and LoadEnabled pick the branch from _hasSaveObject, which is
 * set in Awake. After any change the registered IInteractionEntry and EnabledChanged are notified,
 * and area reset and save loading reapply the flag through the IRequireReset hooks.
 */
using ObvoLin.Audio;
using ObvoLin.DialogSystem;
using UnityEngine;
using UnityEngine.Events;
using MelvaTor.Save;

namespace MelvaTor
{
    /// <summary>
    /// ExecuteAlways makes Awake and OnDestroy run in edit mode too, so save-object registration
    /// and GUID release also happen in the editor.
    /// </summary>
    [ExecuteAlways]
    public class InteractionBase : MonoBehaviour, IInteraction, IEnable, IRequireReset, ISaveReference
    {
        [SerializeField] protected SerializedGUID _GUID = new SerializedGUID(); 
        [SerializeField] protected InteractionIconSettings _iconType = null;
        [SerializeField] protected InteractionRequirements _requirements = null;

        [SerializeField] private bool _overrideUIPosition = false;
        [SerializeField] private InteractionUIPosition _uiPosition = null;

        [SerializeField] private bool m_moveToPosition = false;
        [SerializeField] private PathPoint m_moveToPoint = null;

        [SerializeField] private bool _canInstantInteract;

        [SerializeField] private SaveReferenceObject _saveObject;

        public SerializedGUID guid => _GUID;

        private bool _hasSaveObject;

        [SerializeField] private ResettableBool _enabled;

        private IInteractionEntry m_entry;

        public UnityEvent<InteractionBase> OnInteractedBase;

        GameObject ISaveReference.gameObject => base.gameObject;

        public virtual InteractionIconSettings iconType => _iconType;
        InteractionRequirements IInteraction.requirements => _requirements;
        public bool overrideUIPosition => _overrideUIPosition;
        public InteractionUIPosition uiPosition => _uiPosition;

        public bool moveToPoint => m_moveToPosition;
        public PathPoint moveToPosition => m_moveToPoint;

        public bool canInstantInteract => _canInstantInteract;

        /// <summary>
        /// Chooses where the enabled flag is read from; _hasSaveObject is only meaningful after
        /// Awake.
        /// </summary>
        public ResettableBool _isEnabled => _hasSaveObject ? _saveObject.enabled : _enabled;
        public bool isEnabled => _isEnabled.value;
        public virtual bool isFindable => _isEnabled.value;

        public virtual bool isInteractable => true;

        [SerializeField] private AudioEmitter _onInteractAudio = null;

        public Vector3 position => transform.position;

        private void Awake()
        {
            _hasSaveObject = _saveObject != null;

            if (_hasSaveObject)
                _saveObject.Register(this);

            OnAwake();
        }

        protected virtual void OnAwake()
        {

        }

        protected virtual void OnDestroy()
        {
            if (_hasSaveObject)
                _saveObject.Unregister(this);

            _GUID.OwnerDestroyed();
        }

        void Reset()
        {

        }

        void OnValidate()
        {
        }

        void IInteraction.Init(IInteractionEntry entry)
        {
            // The entry is stored before LoadEnabled, so the SetEnabled call it triggers already
            // notifies this entry.
            m_entry = entry;

            LoadEnabled();
            OnInit();
        }

        protected virtual void OnInit()
        {

        }

        void IInteraction.Interact()
        {
            OnInteract();
            // The plain interaction always raises OnInteractedBase and plays the optional sound
            // after the subclass hook. The item variant below raises it only when the hook returns
            // true and plays no sound.
            OnInteractedBase.Invoke(this);

            if (_onInteractAudio != null)
                _onInteractAudio.Play(0f);
        }

        protected virtual void OnInteract()
        {

        }

        bool IInteraction.Interact(InventoryItem item)
        {
            // IsItemAccepted accepts every item here, so the result comes from OnInteract(item).
            if (!IsItemAccepted(item))
                return false;

            var ret = OnInteract(item);

            if (ret)
                OnInteractedBase.Invoke(this);

            return ret;
        }

        protected virtual bool OnInteract(InventoryItem item)
        {
            return true;
        }

        public virtual void PreInteract()
        {

        }

        public virtual bool PreItemInteract(InventoryItem item)
        {
            return false;
        }

        public bool IsItemAccepted(InventoryItem item)
        {
            return true;
        }

        public void SetEnabled(bool e)
        {
            SetEnabled(e, true);
        }

        public void SetEnabled(bool e, bool save)
        {
            // With a save object and save set to false, this method writes nothing to the save
            // object. Without one, the local value is always written.
            if (_hasSaveObject)
            {
                if(save)
                    _saveObject.SaveEnabled(e, this);
            }
            else
                _enabled.value = e;

            // The entry is notified even when the value is unchanged, including the save=false
            // calls from LoadEnabled and AreaReset.
            if (m_entry != null)
            {
                m_entry.InteractionChanged(this);
            }

            // Local flags persist under key 0: per-rewind storage when ResetOnRewind is set,
            // global storage otherwise. LoadEnabled reads from the matching store.
            if (save && !_hasSaveObject)
            {
                if (_enabled.ResetOnRewind)
                    this.SetBoolValue(0, e);
                else
                    this.SetGlobalBoolValue(0, e);
            }

            EnabledChanged();
        }

        protected virtual void EnabledChanged()
        {

        }

        void IRequireReset.AreaReset()
        {
            // Restores the initial value without saving, then lets subclasses restore their own
            // state through OnReset.
            SetEnabled(_isEnabled.InitValue, false);

            OnReset();
        }

        void IRequireReset.LoadSaveData()
        {
            LoadEnabled();

            OnLoadedData();
        }

        private void LoadEnabled()
        {
            bool e;

            if (_hasSaveObject)
            {
                _saveObject.Load();
                e = _isEnabled.value;
            }
            else
            {
                // Reads from the same store SetEnabled writes to, passing InitValue as the
                // fallback.
                e = _enabled.ResetOnRewind ? this.GetBoolValue(0, _enabled.InitValue) : this.GetGlobalBoolValue(0, _enabled.InitValue); 
            }

            // Passing save=false reapplies the loaded value without writing it back, while still
            // notifying the entry and EnabledChanged.
            SetEnabled(e, false);
        }

        protected virtual void OnReset()
        {
        }

        public virtual void InteractionHovered()
        {

        }

        protected virtual void OnLoadedData()
        {

        }
    }
}
