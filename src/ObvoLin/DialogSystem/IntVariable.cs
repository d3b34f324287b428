/*
 * Holds an integer dialog variable that is clamped to MinValue..MaxValue when it changes through
 * intValue, Add or Remove, and that raises ValueChanged on each real change. The string value
 * property and ResetVariable write the field directly, without clamping and without the event.
 */
using System;
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [CreateAssetMenu(menuName = ("ObvoLin/DialogSystem/Create Int Variable"))]
    [DialogMenuItem("Int Variable")]
    public class IntVariable : Variable
    {
        public int InitValue;
        public int MinValue = int.MinValue;
        public int MaxValue = int.MaxValue;

        [NonSerialized] int m_intValue;

        public override void ResetVariable()
        {
            m_intValue = InitValue;
        }

        public int intValue
        {
            get => m_intValue;
            set
            {
                // Clamps before the equality test. With Min 0, Max 10 and value 7, Add(5) stores
                // 10 and fires the event, and a second Add(5) clamps to 10 again and returns
                // without firing.
                int v = Mathf.Clamp(value, MinValue, MaxValue);
                if (v == m_intValue) return;
                m_intValue = v;
                ValueChanged.Invoke();
            }
        }

        public override string value
        {
            get
            {
                return m_intValue.ToString();
            }
            set
            {
                // int.Parse throws on text that is not a number. The parsed number is neither
                // clamped to the range nor announced.
                m_intValue = int.Parse(value);
            }
        }

        public void Add(int a)
        {
            // Goes through intValue, so the result is clamped and the event fires only if the
            // stored value changes.
            intValue += a;
        }

        public void Remove(int a)
        {
            intValue -= a;
        }

        public override string FormatString()
        {
            return m_intValue.ToString();
        }

        public override string FormatStringEditor(bool friendly = false)
        {
            return string.Format("Value: {0}", m_intValue.ToString());

        }

        public override void ValueChangedPlaymode(string valueName, object v)
        {
            if (valueName == "InitValue")
            {
                int val = (int)v;
                // An inspector edit of InitValue during play replaces the live value directly,
                // with no clamp and no event.
                m_intValue = val;
            }
        }
    }
}
