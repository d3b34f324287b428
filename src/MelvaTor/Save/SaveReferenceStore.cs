using System.Collections.Generic;

namespace MelvaTor.Save
{
    /// <summary>
    /// The saved values of every ISaveReference, keyed by the reference's GUID and then by an
    /// int key chosen by the reference. There are two stores: the object store, for values of what
    /// a rewind puts back to its initial value (the store itself is not cleared), and the global
    /// store, for values that outlive a rewind. Getters give the default while nothing is stored, so they work before any save exists.
    /// </summary>
    public static class SaveReferenceStore
    {
        private class Values
        {
            public readonly Dictionary<int, bool> Bools = new Dictionary<int, bool>();
            public readonly Dictionary<int, int> Ints = new Dictionary<int, int>();
            public readonly Dictionary<int, float> Floats = new Dictionary<int, float>();
        }

        private static readonly Dictionary<string, Values> _objectValues = new Dictionary<string, Values>();
        private static readonly Dictionary<string, Values> _globalValues = new Dictionary<string, Values>();

        public static bool GetBoolValue(this ISaveReference r, int key, bool def)
        {
            return TryGet(_objectValues, r, out Values v) && v.Bools.TryGetValue(key, out bool b) ? b : def;
        }

        public static void SetBoolValue(this ISaveReference r, int key, bool value)
        {
            Get(_objectValues, r).Bools[key] = value;
        }

        public static int GetIntValue(this ISaveReference r, int key, int def)
        {
            return TryGet(_objectValues, r, out Values v) && v.Ints.TryGetValue(key, out int i) ? i : def;
        }

        public static void SetIntValue(this ISaveReference r, int key, int value)
        {
            Get(_objectValues, r).Ints[key] = value;
        }

        public static float GetFloatValue(this ISaveReference r, int key, float def)
        {
            return TryGet(_objectValues, r, out Values v) && v.Floats.TryGetValue(key, out float f) ? f : def;
        }

        public static void SetFloatValue(this ISaveReference r, int key, float value)
        {
            Get(_objectValues, r).Floats[key] = value;
        }

        public static bool GetGlobalBoolValue(this ISaveReference r, int key, bool def)
        {
            return TryGet(_globalValues, r, out Values v) && v.Bools.TryGetValue(key, out bool b) ? b : def;
        }

        public static void SetGlobalBoolValue(this ISaveReference r, int key, bool value)
        {
            Get(_globalValues, r).Bools[key] = value;
        }

        public static int GetGlobalIntValue(this ISaveReference r, int key, int def)
        {
            return TryGet(_globalValues, r, out Values v) && v.Ints.TryGetValue(key, out int i) ? i : def;
        }

        public static void SetGlobalIntValue(this ISaveReference r, int key, int value)
        {
            Get(_globalValues, r).Ints[key] = value;
        }

        private static bool TryGet(Dictionary<string, Values> store, ISaveReference r, out Values v)
        {
            return store.TryGetValue(r.guid.value, out v);
        }

        private static Values Get(Dictionary<string, Values> store, ISaveReference r)
        {
            if (!store.TryGetValue(r.guid.value, out Values v))
            {
                v = new Values();
                store.Add(r.guid.value, v);
            }
            return v;
        }
    }
}
