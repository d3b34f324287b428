namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// How an ItemDescriptor checks a count against its amount. Ignore_Amount accepts any count,
    /// zero included.
    /// </summary>
    public enum ItemAmount
    {
        Has_Minimum_Amount,
        Has_Maximum_Amount,
        Has_Any_Amount,
        Ignore_Amount
    }
}
