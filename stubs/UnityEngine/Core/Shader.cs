// Stand-in for UnityEngine.Shader's globals: property ids, global values and keywords kept so they can be read back.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
        private static readonly Dictionary<int, object> s_globals = new Dictionary<int, object>();
        private static readonly HashSet<string> s_keywords = new HashSet<string>();

        public static int PropertyToID(string name)
        {
            if (!s_ids.TryGetValue(name, out int id))
            {
                id = s_ids.Count + 1;
                s_ids[name] = id;
            }
            return id;
        }

        public static void SetGlobalFloat(int nameID, float value) => s_globals[nameID] = value;
        public static void SetGlobalVector(int nameID, Vector4 value) => s_globals[nameID] = value;
        /// <summary>
        /// The color is stored unchanged as a Vector4. Unity converts a global color to linear
        /// values when the project uses linear color space.
        /// </summary>
        public static void SetGlobalColor(int nameID, Color value) => s_globals[nameID] = (Vector4)value;
        public static void SetGlobalTexture(int nameID, Texture value) => s_globals[nameID] = value;
        public static void SetGlobalVectorArray(int nameID, Vector4[] values) => s_globals[nameID] = (Vector4[])values.Clone();
        public static void SetGlobalInt(int nameID, int value) => s_globals[nameID] = (float)value;

        public static float GetGlobalFloat(int nameID) => s_globals.TryGetValue(nameID, out var v) && v is float f ? f : 0f;
        public static float GetGlobalFloat(string name) => GetGlobalFloat(PropertyToID(name));
        public static Vector4 GetGlobalVector(int nameID) => s_globals.TryGetValue(nameID, out var v) && v is Vector4 f ? f : Vector4.zero;
        public static Vector4 GetGlobalVector(string name) => GetGlobalVector(PropertyToID(name));
        public static Texture GetGlobalTexture(int nameID) => s_globals.TryGetValue(nameID, out var v) ? v as Texture : null;
        public static Texture GetGlobalTexture(string name) => GetGlobalTexture(PropertyToID(name));
        public static Vector4[] GetGlobalVectorArray(int nameID) => s_globals.TryGetValue(nameID, out var v) ? v as Vector4[] : null;
        public static Vector4[] GetGlobalVectorArray(string name) => GetGlobalVectorArray(PropertyToID(name));

        public static void EnableKeyword(string keyword) => s_keywords.Add(keyword);
        public static void DisableKeyword(string keyword) => s_keywords.Remove(keyword);
        public static bool IsKeywordEnabled(string keyword) => s_keywords.Contains(keyword);
    }
}
