namespace Grassland.Enterprise.Domain
{
    public enum DirectPurchaseOrderStatus
    {
        /// <summary>
        /// Declaration order is not workflow order: Receiving comes after Canceled, so do not
        /// compare these values by size.
        /// </summary>
        Open,           // New draft
        Received,       // The user has made receipts
        Closed,         // The user has finished receiving and closed it
        Canceled,       // Created in error or no longer required
        Receiving,      // The user has started to receive stock
        Paid,
    }
}
