/*
 * Holds a string dialog variable that starts from InitValue on reset. The string is read and
 * written the same way through textValue and through the base value property, and no ValueChanged
 * event is raised on a change.
 */
using System;
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [CreateAssetMenu(menuName = ("ObvoLin/DialogSystem/Create Text Variable"))]
    [DialogMenuItem("Text Variable")]
    public class TextVariable : Variable
    {
        public string InitValue;
        [NonSerialized] string m_Value;

        public override void ResetVariable()
        {
            m_Value = InitValue;
        }

        public string textValue
        {
            get => m_Value;
            set => m_Value = value;
        }

        public override string value
        {
            get
            {
                // The stored text is the saved form itself, so Save and Load pass it through
                // unchanged.
                return m_Value;
            }
            set
            {
                m_Value = value;
            }
        }

        public override string FormatString()
        {
            // Returns null if neither a reset nor an assignment has set a value.
            return m_Value;
        }

        public override string FormatStringEditor(bool friendly = false)
        {
            // A null value shows as an empty string in the editor label.
            return string.Format("Value: {0}", m_Value == null ? "" : m_Value.ToString());
        }

        public override void ValueChangedPlaymode(string valueName, object v)
        {
            if (valueName == "InitValue")
            {
                string val = (string)v;
                // An inspector edit of InitValue during play is copied into the live text at once.
                m_Value = val;
            }
        }
    }
}
