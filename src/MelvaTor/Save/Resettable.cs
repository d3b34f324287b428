using System;
using UnityEngine;

namespace MelvaTor.Save
{
    /// <summary>
    /// A saved value with the initial value set in the scene or asset. ResetOnRewind tells where
    /// the value is stored: per object, returning to the initial value on a rewind, or globally,
    /// outliving it.
    /// </summary>
    [Serializable]
    public class Resettable<T>
    {
        [SerializeField]
        private T _initValue;

        public bool ResetOnRewind;

        [NonSerialized]
        private T _value;
        [NonSerialized]
        private bool _hasValue;

        public T InitValue => _initValue;

        /// <summary>
        /// The initial value until one is set.
        /// </summary>
        public T value
        {
            get { return _hasValue ? _value : _initValue; }
            set
            {
                _value = value;
                _hasValue = true;
            }
        }
    }
}
