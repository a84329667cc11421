namespace Grassland.Enterprise.Common
{
    /// <summary>
    /// Categories of account item, spanning documents, tax charges, payment methods and inventory.
    /// </summary>
    public enum AccountItemType
    {
        Invoice,
        CreditNote,
        Receipt,
        Retail,
        CashBill,
        TaxCharge,
        PurchaseOrder,
        Payment,
        PaymentMethod,
        Inventory,
        CostOfGoodsSold,

        // The names the accounting setup and export screens use for the same items.
    }
}
