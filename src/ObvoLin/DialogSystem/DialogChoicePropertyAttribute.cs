using UnityEngine;

namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// Marks an int list field that holds dialog choice IDs, so the editor shows the conversation's
    /// choices; dataField names the field holding the conversation, empty for the owning one.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class DialogChoicePropertyAttribute : PropertyAttribute
    {
        public string dataField = "";

        public DialogChoicePropertyAttribute(string dataField = "")
        {
            this.dataField = dataField;
        }
    }
}
