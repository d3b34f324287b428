namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// A recipe input is either one specific item or any item.
    /// </summary>
    public enum RecipeItemType
    {
        Specific_Item,
        Any_Item
    }
}
