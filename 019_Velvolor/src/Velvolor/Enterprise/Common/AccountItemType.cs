namespace Velvolor.Enterprise.Common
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
    }
}
