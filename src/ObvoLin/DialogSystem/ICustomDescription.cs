namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// Writes the description of items whose description comes from code.
    /// </summary>
    public interface ICustomDescription
    {
        string GetCustomDescription(Inventory.ItemData itemData);
    }
}
