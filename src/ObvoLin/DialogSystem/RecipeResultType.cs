namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// A recipe result either makes a new item or changes one of the input items.
    /// </summary>
    public enum RecipeResultType
    {
        New_Item,
        Configure_Item
    }
}
