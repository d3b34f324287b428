namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// Tells the node editor whether to leave a node member out of its generic property list;
    /// Hide = false keeps it listed.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class HideNodePropertyAttribute : System.Attribute
    {
        public bool Hide = true;
    }
}
