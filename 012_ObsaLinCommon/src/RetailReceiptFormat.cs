namespace ObsaLin.Common
{
    /// <summary>
    /// Selects how retail receipts are laid out.
    /// </summary>
    public enum RetailReceiptFormat
    {
        StandardFormat,
        SeparateSummary
    }

    /// <summary>
    /// Selects how much inventory functionality is enabled.
    /// </summary>
    public enum InventoryConfigurationType
    {
        Basic,
        Advanced,
        ERP
    }
}
