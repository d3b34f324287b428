/*
 * Acts as the base asset for dialog variables. Subclasses keep a runtime value that is not
 * serialized, restore it from their initial value in ResetVariable, and expose it as a string
 * through value for save data. The ID set by OnCreated is what VariableLookup uses to match saved
 * entries back to assets. The base members return placeholders and ignore writes.
 */
using UnityEngine;
using UnityEngine.Events;

namespace ObvoLin.DialogSystem
{
    public class Variable : ScriptableObject
    {
        public UnityEvent ValueChanged;
        public string Description;
        public bool ResetOnCycleReset;

        /// <summary>
        /// Serialized, so the ID assigned at creation survives asset renames, which name-based
        /// lookups do not.
        /// </summary>
        [SerializeField, HideInInspector] int _variableID;
        public int variableID => _variableID;

        public virtual string value
        {
            get { return null; }
            set { }
        }

        public void OnCreated(int id)
        {
            _variableID = id;
        }

        public virtual void ResetVariable()
        {

        }

        void OnEnable()
        {
        }

        public virtual string FormatString()
        {
            return "base variable";
        }

        public virtual string FormatStringEditor(bool friendly = false)
        {
            return "base variable";
        }

        public virtual void ValueChangedPlaymode(string valueName, object v) { }
    }
}
