using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelvaTor.Save
{
    /// <summary>
    /// Saved state shared by every interaction object and entry that stands for the same thing:
    /// the enabled flag and the current interaction indices, stored under this asset's GUID. Key
    /// layout: bool 0 enabled, int 0 interaction index, int 1 talk interaction index.
    /// </summary>
    [CreateAssetMenu(menuName = "MelvaTor/Save/Save Reference Object")]
    public class SaveReferenceObject : ScriptableObject, ISaveReference
    {
        [SerializeField]
        private SerializedGUID _GUID = new SerializedGUID();
        [SerializeField]
        private ResettableBool _enabled = new ResettableBool();
        [SerializeField]
        private ResettableInt _currentInteractionIndex = new ResettableInt();
        [SerializeField]
        private ResettableInt _currentTalkInteractionIndex = new ResettableInt();

        [NonSerialized]
        private List<ISaveReference> _objects = new List<ISaveReference>();
        [NonSerialized]
        private List<InteractionEntry> _entries = new List<InteractionEntry>();

        public SerializedGUID guid => _GUID;
        GameObject ISaveReference.gameObject => null;

        public ResettableBool enabled => _enabled;
        public ResettableInt currentInteractionIndex => _currentInteractionIndex;
        public ResettableInt currentTalkInteractionIndex => _currentTalkInteractionIndex;

        private void OnEnable()
        {
            _GUID.AddGUID(this);
        }

        public void Register(ISaveReference r)
        {
            _objects.Remove(r);
            _objects.Add(r);
        }

        public void Unregister(ISaveReference r)
        {
            _objects.Remove(r);
        }

        public void RegisterInteractionEntry(InteractionEntry e)
        {
            _entries.Remove(e);
            _entries.Add(e);
        }

        public void UnregisterInteractionEntry(InteractionEntry e)
        {
            _entries.Remove(e);
        }

        /// <summary>
        /// Reads every value from the store it belongs to; a value never saved gets its initial
        /// value.
        /// </summary>
        public void Load()
        {
            _enabled.value = _enabled.ResetOnRewind ? this.GetBoolValue(0, _enabled.InitValue) : this.GetGlobalBoolValue(0, _enabled.InitValue);
            _currentInteractionIndex.value = _currentInteractionIndex.ResetOnRewind ? this.GetIntValue(0, _currentInteractionIndex.InitValue) : this.GetGlobalIntValue(0, _currentInteractionIndex.InitValue);
            _currentTalkInteractionIndex.value = _currentTalkInteractionIndex.ResetOnRewind ? this.GetIntValue(1, _currentTalkInteractionIndex.InitValue) : this.GetGlobalIntValue(1, _currentTalkInteractionIndex.InitValue);
        }

        /// <summary>
        /// Saves the value and enables or disables every other registered object and entry to
        /// match.
        /// </summary>
        public void SaveEnabled(bool e, ISaveReference source)
        {
            _enabled.value = e;
            this.SaveBool(_enabled.ResetOnRewind, 0, e);

            List<ISaveReference> others = new List<ISaveReference>(_objects);
            others.AddRange(_entries);
            for (int i = 0; i < others.Count; i++)
            {
                if (others[i] != source && others[i] is IEnable enable)
                    enable.SetEnabled(e, false);
            }
        }

        public void SaveInteractionEntry(int index)
        {
            _currentInteractionIndex.value = index;
            this.SaveInt(_currentInteractionIndex.ResetOnRewind, 0, index);
        }
    }
}
