namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// The name a condition, step or variable type is shown under in the dialog editor.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public class DialogNameItemAttribute : System.Attribute
    {
        public string name;

        public DialogNameItemAttribute(string name)
        {
            this.name = name;
        }
    }
}
