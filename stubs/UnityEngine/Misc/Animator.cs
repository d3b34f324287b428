// Stand-in for UnityEngine.Animator: the controller parameters (floats, bools, triggers) kept by name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
        private readonly Dictionary<string, bool> m_bools = new Dictionary<string, bool>();

        public void SetFloat(string name, float value) => m_floats[name] = value;

        public void SetBool(string name, bool value) => m_bools[name] = value;

        /// <summary>A trigger is kept as a bool that stays set until a transition would consume it, as in Unity.</summary>
        public void SetTrigger(string name) => m_bools[name] = true;
    }
}
