/*
 * Declares the configuration settings as one root object with a property for each functional area,
 * each area being a small class of flags and values. Most areas carry their own Enable flag.
 * Related options repeat per area instead of being shared: QuickSerialGeneration appears in
 * purchasing, goods receiving and stock receiving, and BarcodeSerialSearch in issuing,
 * transferring and receiving. Two properties are marked LocalConfiguration and two strings get
 * DefaultConfiguration values; the rest fall back to the C# defaults of false, zero and null.
 */
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;

namespace GarbeZo.Common
{
    /// <summary>
    /// Section properties are class-typed, so they are null on a fresh instance until something
    /// assigns them; reading a flag through an unassigned section throws.
    /// </summary>
    [GrasslandConfigurations]
    public class ERPConfiguration
    {
        /// <summary>
        /// A root-level flag, separate from the Enable flags inside each section.
        /// </summary>
        public bool Enable { get; set; }
        public InventoryConfiguration Inventory { get; set; }
        public PurchasingConfiguration Purchasing { get; set; }
        public GoodsReceivingConfiguration GoodsReceiving { get; set; }
        public StockReceivingConfiguration StockReceiving { get; set; }
        public StockIssuingConfiguration StockIssuing { get; set; }
        public StockTransferingConfiguration StockTransfering { get; set; }
        public StockMovementReasonConfiguration StockMovementReason { get; set; }
        public AccountPayableConfiguration AccountPayable { get; set; }
        public PurchasePaymentConfiguration PurchasePayment { get; set; }
        public SerialGenerationConfiguration SerialGeneration { get; set; }
        public PurchaseRequisitionConfiguration PurchaseRequisition { get; set; }
        public PurchaseInvoiceConfiguration PurchaseInvoice { get; set; }
        public ExpenseConfiguration Expense { get; set; }
        public StockConfiguration Stock { get; set; }
    }

    public class ExpenseConfiguration
    {
        public bool Enable { get; set; }
    }

    public class PurchaseRequisitionConfiguration
    {
        public bool Enable { get; set; }
    }

    public class PurchasePaymentConfiguration
    {
        public bool Enable { get; set; }
    }

    public class StockConfiguration
    {
        public bool EnableSecondarySerial { get; set; }
        public bool EnableChangeStatus { get; set; }
    }

    public class InventoryConfiguration
    {
        /// <summary>
        /// Unlike the flags around it, this takes a StockQuantityStoring value rather than a bool.
        /// </summary>
        public StockQuantityStoring QuantityStoring { get; set; }
        public bool RecordStockTransaction { get; set; }
        public bool MultipleLocation { get; set; }
        public bool StockState { get; set; }
        public bool ShowStockQuantityInProduct { get; set; }
        public bool EnableUOM { get; set; }
        public bool EnableBaseProduct { get; set; }
        /// <summary>
        /// The only integer setting here, and marked LocalConfiguration unlike its siblings; when
        /// unset it stays 0.
        /// </summary>
        [LocalConfiguration]
        public int CurrentStoreId { get; set; }

        public bool PrintBarcodeSerialInTransaction { get; set; }
    }

    public class PurchasingConfiguration
    {
        public bool Enable { get; set; }
        public bool SupplierInvoice { get; set; }
        public bool PurchasingHistory { get; set; }
        public bool ProcessInventory { get; set; }

        public bool EnableDirectPurchaseOption { get; set; }

        public bool BranchShipAddressSelection { get; set; }

        public bool EnableShipTo { get; set; }
        public bool EnableExpectedArrivalDate { get; set; }

        /// <summary>
        /// A nested section of six custom field slots, three for text and three for numbers.
        /// </summary>
        public DocumentableCustomFieldsConfiguration CustomFields { get; set; }

        /// <summary>
        /// The default argument is f2 wrapped in escaped double quotes, so the attribute receives
        /// the quote characters as part of the text.
        /// </summary>
        [DefaultConfiguration("\"f2\"")]
        public string UnitValueFormat { get; set; }
        public bool ItemCodeRestriction { get; set; }

        public bool QuickSerialGeneration { get; set; }

        public bool EnablePriceHistory { get; set; }
    }

    public class PurchaseInvoiceConfiguration
    {
        public bool Enable { get; set; }
    }

    public class DocumentableCustomFieldsConfiguration
    {
        public CustomFieldConfiguration CustomTextField1 { get; set; }
        public CustomFieldConfiguration CustomTextField2 { get; set; }
        public CustomFieldConfiguration CustomTextField3 { get; set; }

        public CustomFieldConfiguration CustomNumberField1 { get; set; }
        public CustomFieldConfiguration CustomNumberField2 { get; set; }
        public CustomFieldConfiguration CustomNumberField3 { get; set; }
    }

    public class GoodsReceivingConfiguration
    {
        public bool Enable { get; set; }
        public bool EnableReceivedProcess { get; set; }
        /// <summary>
        /// Holds a GoodsReceivedNoteStatus value rather than a flag.
        /// </summary>
        public GoodsReceivedNoteStatus InitalStatus { get; set; }
        public bool QuickSerialGeneration { get; set; }

        /// <summary>
        /// Uses the same quoted f2 default as UnitValueFormat.
        /// </summary>
        [DefaultConfiguration("\"f2\"")]
        public string BalanceQuantityValueFormat { get; set; }

        public bool EnableQualityControlNumber { get; set; }
    }

    public class StockIssuingConfiguration
    {
        public bool Enable { get; set; }
        public bool EnableProcess { get; set; }
        public bool BarcodeSerialSearch { get; set; }
    }

    public class StockTransferingConfiguration
    {
        public bool Enable { get; set; }
        /// <summary>
        /// The transfer-in and transfer-out processes are switched independently.
        /// </summary>
        public bool EnableTransferInProcess { get; set; }
        public bool EnableTransferOutProcess { get; set; }

        public bool BarcodeSerialSearch { get; set; }
    }

    public class StockReceivingConfiguration
    {
        public bool Enable { get; set; }
        public bool EnableProcess { get; set; }
        public bool BarcodeSerialSearch { get; set; }
        public bool QuickSerialGeneration { get; set; }
    }

    public class AccountPayableConfiguration
    {
        public bool Enable { get; set; }
    }

    public class SerialGenerationConfiguration
    {
        public bool Enable { get; set; }

        public bool PrintBarcode { get; set; }

        /// <summary>
        /// A nested section whose properties are all strings, sizes and margins included, so no
        /// units or numeric checks apply at this level.
        /// </summary>
        public SerialPrintingConfiguration PrintSettings { get; set; }
    }

    public class SerialPrintingConfiguration
    {
        /// <summary>
        /// Marked LocalConfiguration, like CurrentStoreId.
        /// </summary>
        [LocalConfiguration]
        public string PrinterName { get; set; }
        public string PageWidth { get; set; }
        public string PageHeight { get; set; }
        public string MarginTop { get; set; }
        public string MarginLeft { get; set; }
        public string MarginRight { get; set; }
        public string MarginBottom { get; set; }
    }

    public class StockMovementReasonConfiguration
    {
        public bool Enable { get; set; }
    }
}
