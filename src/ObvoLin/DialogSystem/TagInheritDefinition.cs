namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// Copies the metadata entry Name into a crafted item from the input matching recipe entry
    /// InheritFrom (an index into the recipe's Items).
    /// </summary>
    [System.Serializable]
    public class TagInheritDefinition
    {
        public string Name;
        public int InheritFrom;
    }
}
