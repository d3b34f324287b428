namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// The hint the inventory shows for using an item. None means the item cannot be interacted
    /// with; Custom shows the item's custom hint text.
    /// </summary>
    public enum InteractHint
    {
        None,
        Use,
        Look,
        Custom
    }
}
