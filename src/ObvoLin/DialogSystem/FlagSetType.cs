/*
 * Kinds of change applied to flags: Add, Remove or Set.
 */
namespace ObvoLin.DialogSystem
{
    public enum FlagSetType
    {
        Add,
        Remove,
        Set
    }
}
