/*
 * Holds a true or false dialog variable whose runtime value starts from InitBoolValue on reset. It
 * is exposed both as a bool and as the "1"/"0" string that the base value property uses for saving
 * and loading.
 */
using System;
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [CreateAssetMenu(menuName = ("ObvoLin/DialogSystem/Create Bool Variable"))]
    [DialogMenuItem("Bool Variable")]
    public class BoolVariable : Variable
    {
        public bool InitBoolValue;
        [NonSerialized] bool m_boolValue;

        public override void ResetVariable()
        {
            m_boolValue = InitBoolValue;
        }

        public bool boolValue
        {
            get => m_boolValue;
            set => m_boolValue = value;
        }

        public override string value
        {
            get
            {
                // Writes the state as "1" or "0" so it can be read back by the setter below.
                return m_boolValue ? "1" : "0";
            }
            set
            {
                // int.Parse throws on text that is not a number. Any number above zero is true, so
                // "2" reads as true and "-1" as false.
                m_boolValue = (int.Parse(value) > 0 ? true : false);
            }
        }
        public override string FormatString()
        {
            return m_boolValue.ToString();
        }

        public override string FormatStringEditor(bool friendly = false)
        {
            return string.Format("Value: {0}", m_boolValue.ToString());
        }

        public override void ValueChangedPlaymode(string valueName, object v)
        {
            if (valueName == "InitBoolValue")
            {
                // An inspector edit of the initial value during play is copied straight into the
                // live value. No ValueChanged event is raised here or in the other setters.
                m_boolValue = (bool)v;
            }
        }
    }
}
