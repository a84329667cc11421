namespace Grassland.Enterprise.Common
{
    /// <summary>
    /// Inventory setup levels, from Basic through Advanced to ERP.
    /// </summary>
    public enum InventoryConfigurationType
    {
        Basic,
        Advanced,
        ERP,

        // Members the services and product screens compare against.
        Perpetual,
        Instant,
    }
}
