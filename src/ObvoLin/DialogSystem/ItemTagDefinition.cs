namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// One metadata entry of an item: a key and its value.
    /// </summary>
    [System.Serializable]
    public struct ItemTagDefinition
    {
        public string Name;
        public string Data;
    }
}
