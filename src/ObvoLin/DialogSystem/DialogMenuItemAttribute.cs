namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// Where a condition, step or variable type is listed in the dialog editor's add menu, e.g.
    /// "Audio/Play Dialog".
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public class DialogMenuItemAttribute : System.Attribute
    {
        public string path;

        public DialogMenuItemAttribute(string path)
        {
            this.path = path;
        }
    }
}
