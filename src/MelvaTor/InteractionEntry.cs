using System.Collections.Generic;
using MelvaTor.Save;
using ObvoLin.DialogSystem;
using UnityEngine;
using Animation = ObvoLin.Animation;

namespace MelvaTor
{
    /// <summary>
    /// Runs in edit mode too, so Awake and OnDestroy also fire in the editor, registering and
    /// unregistering with the save object there as well.
    /// </summary>
    [ExecuteAlways]
    public class InteractionEntry : MonoBehaviour, IInteractionEntry, IEnable, IRequireReset, ISaveReference
    {
        [SerializeField] protected SerializedGUID _GUID = new SerializedGUID();

        [SerializeField] protected ConditionTree _findConditions;
        [SerializeField] private SaveReferenceObject _saveObject;
        private bool _hasSaveObject;

        [SerializeField] private ResettableBool _enabled;
        [SerializeField] private ResettableInt _currentInteractionIndex;
        [SerializeField] private ResettableInt _currentTalkInteractionIndex;
        [SerializeField] private List<MonoBehaviour> m_interactionObjects = null;
        private List<IInteraction> m_interactions = new List<IInteraction>();
        private IInteraction m_currentInteraction;
        private IInteraction m_currentTalkInteraction;

        [SerializeField] private Transform _lookAtPosition;
        [SerializeField] private InteractionUIPosition _UIPosition;

        [SerializeField] private InteractionEntryCollider _colliderGamepad;

        public SerializedGUID guid => _GUID;
        /// <summary>
        /// When a save object is assigned it owns the enabled flag and both indices; the serialized
        /// fields on this component are then ignored.
        /// </summary>
        public ResettableBool isEnabled => _hasSaveObject ? _saveObject.enabled : _enabled;

        public ResettableInt currentInteractionIndex =>
            _hasSaveObject ? _saveObject.currentInteractionIndex : _currentInteractionIndex;

        int IInteractionEntry.interactionIndex => currentInteractionIndex.value;

        public ResettableInt currentTalkInteractionIndex =>
            _hasSaveObject ? _saveObject.currentTalkInteractionIndex : _currentTalkInteractionIndex;

        int IInteractionEntry.talkInteractionIndex => currentTalkInteractionIndex.value;
        Vector3 IInteractionEntry.lookPosition =>
            _lookAtPosition ? _lookAtPosition.position : (_UIPosition.Transform ? _UIPosition.Transform : transform).position;

        public InteractionUIPosition interactionUIPosition
        {
            get
            {
                // Reads m_currentInteraction without a null check, so callers must only ask for
                // the UI position while an interaction is set.
                if (m_currentInteraction.overrideUIPosition)
                    return m_currentInteraction.uiPosition;

                // Falls back to this object's transform the first time the UI position is read
                // with no transform assigned, and writes that back into the field.
                if (_UIPosition.Transform == null)
                    _UIPosition.Transform = transform;

                return _UIPosition;
            }
        }

        public Vector3 position => m_currentInteraction == null ? Vector3.zero : m_currentInteraction.position;

        public bool isInteractable => (m_currentInteraction == null)
            ? false
            : (m_currentInteraction.isEnabled && m_currentInteraction.isInteractable);

        public bool isInteractableTalk => (m_currentTalkInteraction == null)
            ? false
            : (m_currentTalkInteraction.isEnabled && m_currentTalkInteraction.isInteractable);

        public bool hasInteraction => (m_currentInteraction == null)
            ? false
            : (m_currentInteraction.isEnabled);

        public bool hasInteractionTalk => (m_currentTalkInteraction == null)
            ? false
            : (m_currentTalkInteraction.isEnabled);

        /// <summary>
        /// True only when the entry itself is enabled and at least one of the current or talk
        /// interactions is enabled. Null interactions count as disabled.
        /// </summary>
        public bool isInteractionEnabled => isEnabled.value &&
                                            ((m_currentInteraction != null ? m_currentInteraction.isEnabled : false) ||
                                             (m_currentTalkInteraction != null
                                                 ? m_currentTalkInteraction.isEnabled
                                                 : false));

        /// <summary>
        /// The find conditions are evaluated last, so they are only checked once the entry and one
        /// of its interactions are enabled and findable.
        /// </summary>
        public bool isInteractionEnabledAndFindable => isEnabled.value &&
                                                       ((m_currentInteraction != null
                                                            ? m_currentInteraction.isFindable
                                                            : false) ||
                                                        (m_currentTalkInteraction != null
                                                            ? m_currentTalkInteraction.isFindable
                                                            : false)) && _findConditions.Evaluate(-1);

        InteractionIconSettings IInteractionEntry.iconType =>
            m_currentInteraction == null ? default : m_currentInteraction.iconType;

        private void Reset()
        {
        }

        private void OnValidate()
        {
        }

        private void Awake()
        {
            // Cached once here. A save object assigned after Awake is not picked up.
            _hasSaveObject = _saveObject != null;
            _findConditions.Validate(null);

            // Entries in m_interactionObjects that do not implement IInteraction are skipped, so
            // indices refer to positions in the filtered list, not in the serialized one.
            for (int i = 0; i < m_interactionObjects.Count; i++)
            {
                if (m_interactionObjects[i] is IInteraction)
                {
                    IInteraction m = m_interactionObjects[i] as IInteraction;
                    m_interactions.Add(m);
                    m.Init(this);
                }
            }

            // Applied with save false so that startup does not write the initial state over stored
            // values.
            SetInteraction(currentInteractionIndex.InitValue, false);
            SetEnabled(isEnabled.InitValue, false);

            if (_hasSaveObject)
                _saveObject.RegisterInteractionEntry(this);
        }

        private void OnDestroy()
        {
            if (_hasSaveObject)
                _saveObject.UnregisterInteractionEntry(this);

            _GUID.OwnerDestroyed();
        }

        /// <summary>
        /// distance is the offset from player to interaction. The radius comes from the interaction
        /// when it overrides it, otherwise from defaultRadius, and the facing check is added on
        /// top.
        /// </summary>
        public bool PlayerCanInteract(in Vector3 playerPos, in Animation.FacingDirection facing, in Vector3 distance, in float defaultRadius)
        {
            if (m_currentInteraction == null)
                return false;

            // The boundary counts as in range. For example, with a radius of 5 a distance of
            // exactly 5 passes.
            bool isInRange = distance.magnitude <= (m_currentInteraction.requirements.OverrideRadius
                ? m_currentInteraction.requirements.Radius
                : defaultRadius);

            if (m_currentInteraction.requirements.FacingRequirement != FacingRequirement.None)
                isInRange &= FacingRequirementCorrect(playerPos, m_currentInteraction.requirements.FacingRequirement, facing);

            return isInRange;
        }

        /// <summary>
        /// Uses the same radius rule as PlayerCanInteract, so the fade in the finder lines up with
        /// the in-range test.
        /// </summary>
        public float GetInteractionRadius(float defaultRadius)
            => m_currentInteraction == null
                ? defaultRadius
                : m_currentInteraction.requirements.OverrideRadius
                    ? m_currentInteraction.requirements.Radius
                    : defaultRadius;

        public bool PlayerCanInteract(PlayerInteractionFinder.InteractionSorter sorter, in Vector3 distance, in float defaultRadius)
        {
            if (m_currentInteraction == null)
                return false;

            bool isInRange = distance.magnitude <= (m_currentInteraction.requirements.OverrideRadius
                ? m_currentInteraction.requirements.Radius
                : defaultRadius);

            if (m_currentInteraction.requirements.FacingRequirement != FacingRequirement.None)
                isInRange &= FacingRequirementCorrect(sorter._centerPos, m_currentInteraction.requirements.FacingRequirement, sorter._facingDirection);

            return isInRange;
        }

        /// <summary>
        /// For Towards, the player must face right when left of the interaction and face left
        /// otherwise, including when both have the same x. Any requirement other than None, Towards
        /// or Left is treated as Right.
        /// </summary>
        private bool FacingRequirementCorrect(Vector3 p, FacingRequirement r, Animation.FacingDirection playerFacing)
        {
            if (r == FacingRequirement.None)
                return true;

            if (r == FacingRequirement.Towards)
            {
                if (p.x < position.x)
                    return playerFacing == Animation.FacingDirection.Right;
                else
                    return playerFacing == Animation.FacingDirection.Left;
            }

            if (r == FacingRequirement.Left)
                return playerFacing == Animation.FacingDirection.Left;

            return playerFacing == Animation.FacingDirection.Right;
        }

        void IRequireReset.AreaReset()
        {
            SetInteraction(currentInteractionIndex.InitValue, false);
            SetEnabled(isEnabled.InitValue, false);
        }

        /// <summary>
        /// Index slot 0 holds the interaction index and the enabled flag. Slot 1 holds the talk
        /// index.
        /// </summary>
        void IRequireReset.LoadSaveData()
        {
            // ti is read but never applied here; only the interaction index and the enabled flag
            // are restored.
            int i = -1;
            int ti = -1;
            bool e;

            if (_hasSaveObject)
            {
                _saveObject.Load();
                e = isEnabled.value;
                i = currentInteractionIndex.value;
                ti = currentTalkInteractionIndex.value;
            }
            else
            {
                // ResetOnRewind picks per-object storage that is reset on rewind; otherwise the
                // value goes to global storage that survives it.
                e = _enabled.ResetOnRewind
                    ? this.GetBoolValue(0, _enabled.InitValue)
                    : this.GetGlobalBoolValue(0, _enabled.InitValue);

                i = _currentInteractionIndex.ResetOnRewind
                    ? this.GetIntValue(0, _currentInteractionIndex.InitValue)
                    : this.GetGlobalIntValue(0, _currentInteractionIndex.InitValue);

                ti = _currentTalkInteractionIndex.ResetOnRewind
                    ? this.GetIntValue(1, _currentTalkInteractionIndex.InitValue)
                    : this.GetGlobalIntValue(1, _currentTalkInteractionIndex.InitValue);
            }

            SetInteraction(i, false);
            SetEnabled(e, false);
        }

        /// <summary>
        /// Out-of-range indices, including -1, give null, which leaves the entry with no current
        /// interaction.
        /// </summary>
        private IInteraction GetInteraction(int i)
        {
            if (i < 0 || i >= m_interactions.Count)
                return null;

            return m_interactions[i];
        }

        public void SetInteraction(int i)
        {
            SetInteraction(i, true);
        }

        public void SetInteraction(int i, bool save)
        {
            SetInteraction(GetInteraction(i), i, save);
        }

        private void SetInteraction(IInteraction i, int index, bool save)
        {
            // The raw index is stored even when it is out of range, so a later load restores the
            // same empty state.
            m_currentInteraction = i;

            if (_hasSaveObject)
            {
                if (save)
                    _saveObject.SaveInteractionEntry(index);
            }
            else
                _currentInteractionIndex.value = index;

            // The collider is refreshed before the save write so that gamepad colliders follow the
            // new interaction at once.
            RefreshCollider();
            
            if (save && !_hasSaveObject)
            {
                if (_currentInteractionIndex.ResetOnRewind)
                    this.SetIntValue(0, index);
                else
                    this.SetGlobalIntValue(0, index);
            }
        }

        public void SetTalkInteraction(int i) 
        {
            Debug.LogError("Talk Interaction Deprecated: " + name);
        }

        public void EnableActiveInteractions(bool enableTalk, bool enableInteract, bool save)
        {
            if (m_currentTalkInteraction != null)
                m_currentTalkInteraction.SetEnabled(enableTalk, save);

            if (m_currentInteraction != null)
                m_currentInteraction.SetEnabled(enableInteract, save);
        }

        public void SetEnabled(bool e)
        {
            SetEnabled(e, true);
        }

        public void SetEnabled(bool e, bool save)
        {
            // With a save object, nothing is stored locally when save is false. isEnabled then
            // keeps reading the save object's value, and the collider is refreshed against that
            // value.
            if (_hasSaveObject)
            {
                if (save)
                    _saveObject.SaveEnabled(e, this);
            }
            else
                _enabled.value = e;

            RefreshCollider();

            if (save && !_hasSaveObject)
            {
                if (_enabled.ResetOnRewind)
                    this.SetBoolValue(0, e);
                else
                    this.SetGlobalBoolValue(0, e);
            }
        }

        /// <summary>
        /// Passes the entry's own view to the shared collider component, which recombines it with
        /// its extra entries and does not use the bool it is given.
        /// </summary>
        private void RefreshCollider()
        {
            bool hasInteraction = m_currentInteraction != null && m_currentInteraction.isEnabled;
            bool hasTalkInteraction = m_currentTalkInteraction != null && m_currentTalkInteraction.isEnabled;
            if (_colliderGamepad)
                _colliderGamepad.SetEnabled(isEnabled.value && (hasInteraction || hasTalkInteraction));
        }

        IInteraction IInteractionEntry.GetInteraction()
        {
            return m_currentInteraction;
        }

        IInteraction IInteractionEntry.GetTalkInteraction()
        {
            return m_currentTalkInteraction;
        }

        void IInteractionEntry.InteractionChanged(IInteraction e)
        {
            // Ignores changes from interactions that are not currently active, because they do not
            // affect the collider.
            if (m_currentInteraction == e || m_currentTalkInteraction == e)
            {
                RefreshCollider();
            }
        }

        void IInteractionEntry.InteractionHovered()
        {
            if (m_currentInteraction != null)
                m_currentInteraction.InteractionHovered();
        }

        private void OnDrawGizmosSelected()
        {
            if (_UIPosition.Transform)
                Gizmos.DrawSphere(_UIPosition.Transform.position, 0.1f);
        }
    }
}
