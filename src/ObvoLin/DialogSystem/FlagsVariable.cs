/*
 * Stores a dialog variable as an int bit mask, with named FlagItem entries giving each bit or bit
 * group a label. Callers change the mask by name or by raw bits through flagValue, which raises
 * ValueChanged only when the mask really changes. The string value property and ResetVariable
 * write the backing field directly, without the event. FlagReference ties a mask to a variable so
 * that dialog data can set it or test it, and the editor uses the name lists and
 * GetNextAvailableMaskID to build and label the entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [CreateAssetMenu(menuName = ("ObvoLin/DialogSystem/Create Flags Variable"))]
    [DialogMenuItem("Flags Variable")]
    public class FlagsVariable : Variable
    {
        [Serializable]
        public struct FlagItem
        {
            public int FlagValue;
            public string FlagName;
            public string FlagDesc;
        }

        /// <summary>
        /// Named masks; a FlagValue may hold several bits, and GetFlagValueFromName returns the
        /// first entry whose name matches exactly.
        /// </summary>
        public FlagItem[] _flags;
        [SerializeField] int _initValue;
        [NonSerialized] int _flagValue;

        public int flagValue
        {
            get => _flagValue;
            private set
            {
                // Skipping equal values keeps listeners from firing when, for example, a bit that
                // is already set is added again.
                if (_flagValue == value) return;
                _flagValue = value;
                ValueChanged.Invoke();
            }
        }

        public override string value
        {
            get => _flagValue.ToString();
            // int.Parse throws on text that is not a number, and this path bypasses flagValue, so
            // loading a value raises no event.
            set => _flagValue = int.Parse(value);
        }

        public override void ResetVariable()
        {
            _flagValue = _initValue;
        }

        /// <summary>
        /// True if the two masks share any bit: a mask of 0b0101 tested against 0b0011 gives true
        /// through bit 0.
        /// </summary>
        public static bool ContainsAnyFlags(FlagsVariable layer, int flags) => (layer._flagValue & flags) != 0;
        public static bool ContainsAnyFlags(int layer, int flags) => (layer & flags) != 0;

        /// <summary>
        /// True only if every bit of flags is present: 0b0101 against 0b0011 is false, against
        /// 0b0100 true, and a flags value of 0 is always true.
        /// </summary>
        public static bool ContainsFlags(FlagsVariable layer, int flags) => (layer._flagValue & flags) == flags;
        public static bool ContainsFlags(int layer, int flags) => (layer & flags) == flags;


        public bool AnyFlagSet() => flagValue != 0;
        /// <summary>
        /// A name with no matching entry maps to 0, and ContainsFlags with 0 returns true, so an
        /// unknown name reports as set.
        /// </summary>
        public bool HasFlag(string f) => HasFlags(GetFlagValueFromName(f));
        public bool HasFlags(int v) => ContainsFlags(this, v);
        public bool HasAnyFlag(int v) => ContainsAnyFlags(this, v);

        /// <summary>
        /// An unknown name maps to 0, so AddFlag and RemoveFlag leave the mask unchanged for it.
        /// </summary>
        public void AddFlag(string f) => AddFlags(GetFlagValueFromName(f));
        public void AddFlags(int f) => flagValue |= f;
        public void RemoveFlag(string f) => RemoveFlags(GetFlagValueFromName(f));
        /// <summary>
        /// Clears the bits by AND with the complement: 0b0111 with 0b0010 removed becomes 0b0101.
        /// </summary>
        public void RemoveFlags(int f) => flagValue &= ~f;
        public void SetFlags(int f) => flagValue = f;

        public override string FormatString()
        {
            return _flagValue.ToString();
        }

        public override string FormatStringEditor(bool friendly = false)
        {
            // GetFlagNames adds "Nothing" when no entry matches, so the list is never empty here.
            // With entries A=1 and B=4, a value of 5 formats as "Value: 5 (A, B, )", since each
            // name is followed by the separator.
            List<String> flags = GetFlagNames(_flagValue);
            if (flags.Count == 0) return "Nothing";
            else if (!friendly)
            {
                string f = "";
                for (int i = 0; i < flags.Count; i++)
                {
                    f = f + flags[i] + ", ";
                }
                return string.Format("Value: {0} ({1})", _flagValue, f);
            }
            else
            {
                string f = "";
                for (int i = 0; i < flags.Count; i++)
                {
                    f = f + flags[i] + "\n ";
                }

                return string.Format("Value: {0}\n{1}", _flagValue, f);
            }
        }

        /// <summary>
        /// Returns the lowest power of two that no entry uses yet, starting at 1. After each taken
        /// value it jumps to the next power of two above it, so with entries 1 and 2 it checks 1,
        /// then 2, then 4, and returns 4. A null array gives 1.
        /// </summary>
        public int GetNextAvailableMaskID()
        {
            if (_flags == null) return 1;
            int next = 1;
            bool found = false;

            while (!found)
            {
                bool exists = false;
                for (int i = 0; i < _flags.Length; i++)
                {
                    if (_flags[i].FlagValue == next)
                    {
                        exists = true;
                        break;
                    }
                }

                if (exists)
                {
                    next = Mathf.NextPowerOfTwo(next + 1);
                }
                else
                {
                    found = true;
                }
            }

            return next;
        }

        /// <summary>
        /// Linear search by exact, case-sensitive name, and the first match wins. A missing name
        /// returns 0, which the callers above treat as an empty mask.
        /// </summary>
        int GetFlagValueFromName(string n)
        {
            for (int i = 0; i < _flags.Length; i++)
            {
                if (_flags[i].FlagName == n) return _flags[i].FlagValue;
            }

            return 0;
        }

        public string[] GetFlagNames()
        {
            if (_flags == null) return new string[0];
            String[] name = new string[_flags.Length];
            for (int i = 0; i < name.Length; i++)
            {
                name[i] = _flags[i].FlagName;
            }

            return name;
        }

        /// <summary>
        /// Lists every entry whose bits are all contained in flags. A multi-bit entry is listed
        /// only when all of its bits are set, and an entry whose value is 0 is always listed.
        /// </summary>
        public List<String> GetFlagNames(int flags)
        {
            List<String> nameFlags = new List<String>();
            if (_flags != null)
            {
                for (int i = 0; i < _flags.Length; i++)
                {
                    if (ContainsFlags(flags, _flags[i].FlagValue))
                    {
                        nameFlags.Add(_flags[i].FlagName);
                    }
                }
            }

            if (nameFlags.Count == 0) nameFlags.Add("Nothing");

            return nameFlags;
        }
    }

    /// <summary>
    /// Serializable link from dialog data to one flag mask on one variable. SetFlag changes the
    /// variable, and IsTrue tests it using Mode.
    /// </summary>
    [Serializable]
    public struct FlagReference
    {
        public FlagsVariable Variable;
        public ConditionUtils.FlagsComparison Mode;
        public int FlagValue;

        /// <summary>
        /// Logs an error and does nothing when no variable is assigned. Mode is not used when
        /// setting.
        /// </summary>
        public void SetFlag(FlagSetType setType = FlagSetType.Add)
        {
            if (Variable == null)
            {
                Debug.LogError("Flags Variable not set");
                return;
            }

            // Add ORs the bits in, Remove clears them, and Set replaces the whole mask. Any other
            // setType value does nothing. Each call goes through flagValue, so ValueChanged fires
            // only on a real change.
            if (setType == FlagSetType.Add) Variable.AddFlags(FlagValue);
            else if (setType == FlagSetType.Remove) Variable.RemoveFlags(FlagValue);
            else if (setType == FlagSetType.Set) Variable.SetFlags(FlagValue);
        }

        public bool IsTrue()
        {
            // The comparison is left entirely to ConditionUtils.EvaluateFlags. Variable is passed
            // without the null check that SetFlag makes.
            return ConditionUtils.EvaluateFlags(Variable, FlagValue, Mode);
        }
    }

    /// <summary>
    /// Field attribute for flag references that carries an optional dataField name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = true)]
    public class FlagVarProperty : PropertyAttribute
    {
        public string dataField = "";

        public FlagVarProperty(string dataField = "")
        {
            this.dataField = dataField;
        }
    }
}
