using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelvaTor.Save
{
    /// <summary>
    /// A stable id, made once and then serialized with its owner, that keys the owner's saved
    /// values.
    /// </summary>
    [Serializable]
    public class SerializedGUID
    {
        /// <summary>
        /// The live object holding each registered GUID.
        /// </summary>
        private static readonly Dictionary<string, UnityEngine.Object> _owners = new Dictionary<string, UnityEngine.Object>();

        [SerializeField]
        private string _guid = Guid.NewGuid().ToString("N");

        public string value => _guid;

        /// <summary>
        /// Registers the owner of this GUID. A GUID that another live object already holds (a copy
        /// of the same asset or component) is replaced by a new one first, so no two live objects
        /// share a save key.
        /// </summary>
        public void AddGUID(UnityEngine.Object owner)
        {
            if (_owners.TryGetValue(_guid, out UnityEngine.Object holder) && holder != null && holder != owner)
            {
                _guid = Guid.NewGuid().ToString("N");
            }
            _owners[_guid] = owner;
        }

        /// <summary>
        /// Releases the GUID when its owner is destroyed.
        /// </summary>
        public void OwnerDestroyed()
        {
            _owners.Remove(_guid);
        }
    }
}
