namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// What an ItemDescriptor matches an item by: the item itself, its currency or a tag.
    /// </summary>
    public enum ItemComparisonType
    {
        Item,
        Currency,
        Tag
    }
}
