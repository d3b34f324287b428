/*
 * Combines an old value with an input by a chosen mode, for dialog actions that set, add to or
 * subtract from numbers, or set, append to or replace within text.
 */
using System;

namespace ObvoLin.DialogSystem
{
    public static class VariableUtils
    {
        #region operators

        public enum SetNumberMode { Set, Add, Subtract }
        public enum SetTextMode { Set, Add, Replace }

        public static int SetNumber(int a, int b, SetNumberMode mode)
        {
            switch (mode)
            {
                case SetNumberMode.Set: return b;
                case SetNumberMode.Add: return a + b;
                case SetNumberMode.Subtract: return a - b;
            }
            // An enum value outside the cases leaves a unchanged.
            return a;
        }

        public static string SetText(string a, string b, SetTextMode mode, string replace = null)
        {
            switch (mode)
            {
                case SetTextMode.Set: return b;
                case SetTextMode.Add: return a + b;
                // Replaces every occurrence of b in a. With the default null replace, the
                // occurrences are removed. A null or empty b makes string.Replace throw.
                case SetTextMode.Replace: return a.Replace(b, replace);
            }
            return a;
        }

        #endregion
    }
}
