using System.Collections.Generic;

namespace MelvaTor.Save
{
    /// <summary>
    /// The saved values of every ISaveReference, keyed by the reference's GUID and then by an
    /// int key chosen by the reference, kept apart for each value type. There are two stores: the
    /// object store, for values of what a rewind puts back to its initial value (the store itself
    /// is not cleared), and the global store, for values that outlive a rewind. Getters give the
    /// default while nothing is stored, so they work before any save exists.
    /// </summary>
    public static class SaveReferenceStore
    {
        private static readonly Dictionary<string, Dictionary<int, bool>> _objectBools = new Dictionary<string, Dictionary<int, bool>>();
        private static readonly Dictionary<string, Dictionary<int, int>> _objectInts = new Dictionary<string, Dictionary<int, int>>();
        private static readonly Dictionary<string, Dictionary<int, float>> _objectFloats = new Dictionary<string, Dictionary<int, float>>();
        private static readonly Dictionary<string, Dictionary<int, bool>> _globalBools = new Dictionary<string, Dictionary<int, bool>>();
        private static readonly Dictionary<string, Dictionary<int, int>> _globalInts = new Dictionary<string, Dictionary<int, int>>();

        public static bool GetBoolValue(this ISaveReference r, int key, bool def)
        {
            return Get(_objectBools, r, key, def);
        }

        public static void SetBoolValue(this ISaveReference r, int key, bool value)
        {
            Set(_objectBools, r, key, value);
        }

        public static int GetIntValue(this ISaveReference r, int key, int def)
        {
            return Get(_objectInts, r, key, def);
        }

        public static void SetIntValue(this ISaveReference r, int key, int value)
        {
            Set(_objectInts, r, key, value);
        }

        public static float GetFloatValue(this ISaveReference r, int key, float def)
        {
            return Get(_objectFloats, r, key, def);
        }

        public static void SetFloatValue(this ISaveReference r, int key, float value)
        {
            Set(_objectFloats, r, key, value);
        }

        public static bool GetGlobalBoolValue(this ISaveReference r, int key, bool def)
        {
            return Get(_globalBools, r, key, def);
        }

        public static void SetGlobalBoolValue(this ISaveReference r, int key, bool value)
        {
            Set(_globalBools, r, key, value);
        }

        public static int GetGlobalIntValue(this ISaveReference r, int key, int def)
        {
            return Get(_globalInts, r, key, def);
        }

        public static void SetGlobalIntValue(this ISaveReference r, int key, int value)
        {
            Set(_globalInts, r, key, value);
        }

        /// <summary>
        /// Saves the bool in the object store when it resets on a rewind, else in the global store.
        /// </summary>
        public static void SaveBool(this ISaveReference r, bool resetOnRewind, int key, bool value)
        {
            Set(resetOnRewind ? _objectBools : _globalBools, r, key, value);
        }

        /// <summary>
        /// Saves the int in the object store when it resets on a rewind, else in the global store.
        /// </summary>
        public static void SaveInt(this ISaveReference r, bool resetOnRewind, int key, int value)
        {
            Set(resetOnRewind ? _objectInts : _globalInts, r, key, value);
        }

        private static T Get<T>(Dictionary<string, Dictionary<int, T>> store, ISaveReference r, int key, T def)
        {
            return store.TryGetValue(r.guid.value, out Dictionary<int, T> values) && values.TryGetValue(key, out T value) ? value : def;
        }

        private static void Set<T>(Dictionary<string, Dictionary<int, T>> store, ISaveReference r, int key, T value)
        {
            if (!store.TryGetValue(r.guid.value, out Dictionary<int, T> values))
            {
                values = new Dictionary<int, T>();
                store.Add(r.guid.value, values);
            }
            values[key] = value;
        }
    }
}
