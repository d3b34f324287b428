/*
 * Acts as an asset that owns the list of dialog variables and looks them up by ID or by asset
 * name. It resets them for a new cycle and saves or loads their string values. Save and Load split
 * variables by ResetOnCycleReset, so each call handles only one of the two groups. IDs come from
 * GetNextAvailableVariableID, and saved entries are matched back by that ID.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [CreateAssetMenu(menuName = ("ObvoLin/DialogSystem/Create Variable Lookup"))]
    public class VariableLookup : ScriptableObject
    {
        [SerializeField] List<Variable> _variables = new List<Variable>();
        public List<Variable> variables => _variables;

        /// <summary>
        /// Resets every variable whatever its ResetOnCycleReset setting.
        /// </summary>
        public void Initialize()
        {
            for (int i = 0; i < _variables.Count; i++)
            {
                _variables[i].ResetVariable();
            }
        }

        bool IsVariableIDReserved(int id)
        {
            for (int i = 0; i < _variables.Count; i++)
            {
                if (_variables[i].variableID == id) return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the smallest unused ID from 0 upward. With IDs {0,1,3} it returns 2. Each step
        /// scans the whole list.
        /// </summary>
        int GetNextAvailableVariableID()
        {
            int next = 0;

            while (IsVariableIDReserved(next))
            {
                next++;
            }

            return next;
        }

        public bool HasVariable(string variableName)
        {
            for (int i = 0; i < _variables.Count; i++)
            {
            }
            return false;
        }

        /// <summary>
        /// Returns the first variable with the ID, or null.
        /// </summary>
        public Variable GetVariableByID(int id)
        {
            for (int i = 0; i < _variables.Count; i++)
            {
                if (_variables[i].variableID == id) return _variables[i];
            }

            return null;
        }

        public BoolVariable GetBoolVariableByName(string variableName)
        {
            Variable var = GetVariableByName(variableName);
            // Unity's bool conversion rejects null and destroyed assets. A name that exists with
            // another type also gives null.
            if (var && var is BoolVariable) { return var as BoolVariable; }
            else
                return null;

        }

        public IntVariable GetIntVariableByName(string variableName)
        {
            Variable var = GetVariableByName(variableName);
            if (var && var is IntVariable) { return var as IntVariable; }
            else
                return null;
        }

        public TextVariable GetTextVariableByName(string variableName)
        {
            Variable var = GetVariableByName(variableName);
            if (var && var is TextVariable) { return var as TextVariable; }
            else
                return null;
        }

        public FlagsVariable GetFlagsVariableByName(string variableName)
        {
            Variable var = GetVariableByName(variableName);
            if (var && var is FlagsVariable) { return var as FlagsVariable; }
            else
                return null;
        }

        /// <summary>
        /// Matches the asset's Object.name exactly and case-sensitively; the first of any
        /// duplicates wins.
        /// </summary>
        public Variable GetVariableByName(string variableName)
        {
            for (int i = 0; i < _variables.Count; i++)
            {
                if (_variables[i].name == variableName) return _variables[i];
            }

            return null;
        }

        public string GetVariableToString(string variableName)
        {
            for (int i = 0; i < _variables.Count; i++)
            {
                // Uses the variable's own display text; an unknown name returns readable text
                // instead of null.
                if (_variables[i].name == variableName) return _variables[i].FormatString();
            }

            return "missing variable: " + variableName;
        }

        public void ResetVariables(bool all)
        {
            for (int i = 0; i < _variables.Count; i++)
            {
                // A variable is reset when it is marked for cycle resets or when all is true. The
                // non-short-circuit | gives the same result here.
                if (_variables[i].ResetOnCycleReset | all)
                {
                    _variables[i].ResetVariable();
                }
            }
        }
        /// <summary>
        /// ResetInit Variables for a new Match
        /// </summary>
        public void ResetVariables(ref List<VariableSaveData> d, bool willReset)
        {
            // With no save data, only variables marked ResetOnCycleReset return to their initial
            // values. Otherwise Load overwrites only the saved variables in the willReset group,
            // and nothing else is reset.
            if (d == null)
            {
                ResetVariables(false);
            }
            else Load(ref d, willReset);
        }

        public List<Variable> FindVariables(string searchTerm)
        {
            List<Variable> vars = new List<Variable>();
            for (int i = 0; i < variables.Count; i++)
            {
                // Case-insensitive substring match on the asset name. A null or empty term keeps
                // every variable.
                if (!string.IsNullOrEmpty(searchTerm) && !variables[i].name.ToLower().Contains(searchTerm.ToLower())) continue;
                vars.Add(variables[i]);
            }

            vars.Sort(new AlphabeticalSort());
            return vars;
        }

        /// <summary>
        /// Ordinal, character-by-character order. When one name is a prefix of the other, the
        /// shorter sorts first, so "Gold" comes before "GoldMax", and uppercase sorts before
        /// lowercase ("Z" before "a").
        /// </summary>
        private class AlphabeticalSort : Comparer<Variable>
        {
            public override int Compare(Variable x, Variable y)
            {
                if (x.name == y.name) return 0;
                if (x == null) return -1;
                if (y == null) return 1;

                int length = 0;
                if (x.name.Length <= y.name.Length) length = x.name.Length;
                if (x.name.Length > y.name.Length) length = y.name.Length;

                for (int i = 0; i < length; i++)
                {
                    if (x.name[i] > y.name[i]) return 1;
                    if (x.name[i] < y.name[i]) return -1;
                }

                if (x.name.Length == y.name.Length) return 0;
                if (x.name.Length > y.name.Length) return 1;
                return -1;
            }
        }

        #region Save/Load
        /// <summary>
        /// Only variables whose ResetOnCycleReset equals willReset are written, so saving both
        /// groups takes one call with true and one with false.
        /// </summary>
        public List<VariableSaveData> Save(bool willReset)
        {
            List<VariableSaveData> list = new List<VariableSaveData>();

            for (int i = 0; i < _variables.Count; i++)
            {
                if (_variables[i].ResetOnCycleReset != willReset) continue;
                VariableSaveData v = new VariableSaveData();
                v.I = _variables[i].variableID;
                v.V = _variables[i].value;
                list.Add(v);
            }

            return list;
        }

        public void Load(ref List<VariableSaveData> data, bool willReset)
        {
            if (data == null) return;
            for (int i = 0; i < data.Count; i++)
            {
                // Entries whose ID no longer exists are skipped silently.
                Variable v = GetVariableByID(data[i].I);
                if (v != null)
                {
                    if (v.ResetOnCycleReset != willReset) continue;
                    // Parsing is left to each subclass: Int and Flags variables throw on text that
                    // is not a number and raise no ValueChanged here.
                    v.value = data[i].V;
                }
            }
        }
        #endregion
    }

    [System.Serializable]
    public class VariableSaveData
    {
        public int I;
        public string V;
    }
}
