/*
 * Defines the CRM configuration tree. CRMConfiguration, marked with GrasslandConfigurations,
 * groups one settings object per feature area, and these nest further objects down to bool, number
 * and string leaves. Leaves with a DefaultConfiguration attribute carry a default in the attribute
 * text; leaves without one start at C# defaults on a new instance (false, 0, null, or an enum's
 * zero value). Some leaves are marked LocalConfiguration and some Enable switches
 * ConfigurationRequireRestart. A few classes are reused in several places, such as
 * DocumentableCustomFieldsConfiguration under both SalesOrder and Delivering.
 */
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Enterprise.Common;
using System.ComponentModel.DataAnnotations;

namespace ObsaLin.Common
{
    [GrasslandConfigurations]
    public class CRMConfiguration
    {
        /// <summary>
        /// This is the top-level member marked ConfigurationRequireRestart; the Enable switches of
        /// Receipt, Retail and CashBill carry the same marker.
        /// </summary>
        [ConfigurationRequireRestart]
        public bool Enable { get; set; }
        public ProductCategoryConfiguration ProductCategory { get; set; }
        public BarcodeConfiguration Barcode { get; set; }
        public InventoryConfiguration Inventory { get; set; }
        public DeliveringConfiguration Delivering { get; set; }
        public CreditNoteConfiguration CreditNote { get; set; }
        public InvoicingConfiguration Invoicing { get; set; }
        public PricingConfiguration Pricing { get; set; }
        public SalesPersonConfiguration SalesPerson { get; set; }
        public CustomerConfiguration Customer { get; set; }
        public RetailConfiguration Retail { get; set; }
        public CashBillConfiguration CashBill { get; set; }
        public QuotationConfiguration Quotation { get; set; }
        public SalesOrderConfiguration SalesOrder { get; set; }
        public ReceiptConfiguration Receipt { get; set; }
        public ReportConfiguration Report { get; set; }
        public SystemIntegrationConfiguration SystemIntegration { get; set; }
    }

    public class SystemIntegrationConfiguration
    {
        public bool Enable { get; set; }
        /// <summary>
        /// The URL and API members are plain strings with no default, so they are null until set;
        /// ShowInList is also a string here, not a bool.
        /// </summary>
        public string ExternalSystemUrl { get; set; }
        public string SalesDocumentSearchApi { get; set; }
        public string SalesDocumentApi { get; set; }
        public string PartOrderUpdateApi { get; set; }
        public string ShowInList { get; set; }
        public bool PurchaseRequisitionIntegration { get; set; }
    }

    public class ReportConfiguration
    {
        /// <summary>
        /// The two settlement reports are marked default true; the cashier settlement report has no
        /// marker, so as a C# bool it starts false.
        /// </summary>
        [DefaultConfiguration("true")]
        public bool EnableSettlementReport { get; set; }
        [DefaultConfiguration("true")]
        public bool EnableDetailedSettlementReport { get; set; }
        public bool EnableCashierSettlementReport { get; set; }
        /// <summary>
        /// String defaults are written with inner quotes, unlike the bare true and numeric ones;
        /// this comma-separated list names SalesOrder and CashBill, matching two sibling sections
        /// of CRMConfiguration.
        /// </summary>
        [DefaultConfiguration("\"SalesOrder,CashBill\"")]
        public string CashierSettlementReportIncludes { get; set; }
        public bool SalesSummaryIncludesSalesOrder { get; set; }
        public bool EnableCurrentQuantityInItemInquiry { get; set; }
    }

    public class SalesOrderConfiguration
    {
        public bool Enable { get; set; }
        public bool BarcodeSerialSearch { get; set; }
        public bool ShowSerialInDescription { get; set; }
        public DocumentableCustomFieldsConfiguration CustomFields { get; set; }
        /// <summary>
        /// The same pair of same-day flags also appears in CashBillConfiguration.
        /// </summary>
        public bool VoidForSameDayOnly { get; set; }
        public bool ChangePaymentForSameDayOnly { get; set; }
    }

    public class QuotationConfiguration
    {
        public bool Enable { get; set; }
        /// <summary>
        /// BarcodeSerialSearch recurs in SalesOrder, Quotation, CashBill and Invoicing settings,
        /// and WorkInProgressAutoFill recurs in Quotation, CashBill and Invoicing.
        /// </summary>
        public bool BarcodeSerialSearch { get; set; }
        public bool WorkInProgressAutoFill { get; set; }
    }

    public class ReceiptConfiguration
    {
        [ConfigurationRequireRestart]
        public bool Enable { get; set; }
    }

    public class RetailConfiguration
    {
        [ConfigurationRequireRestart]
        public bool Enable { get; set; }
        public bool EnablePOSDevices { get; set; }
        public bool EnableSalesPerson { get; set; }
        public bool EnableSalesPersonPerItem { get; set; }
        public bool EnforceSalesPersonPerItem { get; set; }
        public bool ExclusiveTax { get; set; }
        /// <summary>
        /// ProcessInventory is marked default true here, whereas the same-named flags in CashBill
        /// and Invoicing carry no marker and start false.
        /// </summary>
        [DefaultConfiguration("true")]
        public bool ProcessInventory { get; set; }
        public bool FullScreenRegisterView { get; set; }
        public RetailReceiptConfiguration Receipt { get; set; }
        public POSDeviceConfiguration POSDevice { get; set; }
        public bool EnforceTenderInput { get; set; }
        public bool UseItemCodeAsBarcode { get; set; }
        public bool EnableOrderPoint { get; set; }
        public bool EnableRetailKiosk { get; set; }
        public bool EnableOrderPointClose { get; set; }
        public bool EnableOrderDetail { get; set; }
        /// <summary>
        /// Decimal with no default marker, so it is 0 on a new instance.
        /// </summary>
        public decimal TakeAwayPrice { get; set; }
        public bool EnableCategoryColor { get; set; }
        public string OptionCharacter { get; set; }
        public bool SummarySlip { get; set; }
        public bool SplitItem { get; set; }
        /// <summary>
        /// Unlike CashierSettlementReportIncludes, this list has no default and stays null until
        /// set.
        /// </summary>
        public string SummarySlipSumIncludes { get; set; }
        public bool SummarySlipWithDocumentDetails { get; set; }
        public bool SummarySlipWithPaymentDetails { get; set; }
        public bool SummarySlipWithCashDrawerBalance { get; set; }
        public bool SummarySlipWithExpenses { get; set; }
        /// <summary>
        /// MultilineText from DataAnnotations marks the footer as multi-line text; its default is
        /// the quoted phrase Thank you, the same as the receipt Footer.
        /// </summary>
        [DataType(DataType.MultilineText)]
        [DefaultConfiguration("\"Thank you\"")]
        public string SummarySlipFooter { get; set; }
        /// <summary>
        /// Six fixed printer slots share one class rather than a collection, so another slot means
        /// another property.
        /// </summary>
        public CategoryPrinterConfiguration Category1Printer { get; set; }
        public CategoryPrinterConfiguration Category2Printer { get; set; }
        public CategoryPrinterConfiguration Category3Printer { get; set; }
        public CategoryPrinterConfiguration Category4Printer { get; set; }
        public CategoryPrinterConfiguration Category5Printer { get; set; }
        public CategoryPrinterConfiguration Category6Printer { get; set; }
        public EasyPaymentConfiguration EasyPayment { get; set; }
        public bool ESCPOSPrintingDebugMode { get; set; }
        public RetailScreenConfiguration Screen { get; set; }
        public CashRegisterBalanceConfiguration CashRegisterBalance { get; set; }
        public bool AppReceiptPrinting { get; set; }
        public bool AppSlipPrinting { get; set; }
        public OrderPointConfiguration OrderPoint { get; set; }
        public bool EnableWholeBillDiscount { get; set; }
        public RetailProductConfiguration Product { get; set; }
        public RetailMachineIntegrationConfiguration MachineIntegration { get; set; }
        public RetailExternalIntegrationConfiguration ExternalIntegration { get; set; }
    }

    public class RetailExternalIntegrationConfiguration
    {
        public bool Enable { get; set; }
        public string SubmitAddress { get; set; }
    }

    public class RetailMachineIntegrationConfiguration
    {
        public bool Enable { get; set; }
    }

    public class RetailProductConfiguration
    {
        public bool ShowQuantity { get; set; }
    }

    public class OrderPointConfiguration
    {
        public bool Enable { get; set; }
        public bool EndTime { get; set; }
    }

    public class CashRegisterBalanceConfiguration
    {
        public bool Enable { get; set; }
        /// <summary>
        /// Balance, ResetTime and Running are LocalConfiguration while Enable is not; on a new
        /// instance Balance is 0, ResetTime is DateTime.MinValue and Running is false.
        /// </summary>
        [LocalConfiguration]
        public decimal Balance { get; set; }
        [LocalConfiguration]
        public System.DateTime ResetTime { get; set; }
        [LocalConfiguration]
        public bool Running { get; set; }
    }

    public class RetailScreenConfiguration
    {
        /// <summary>
        /// Both pane widths default to 400 and ButtonWidth to 30; ShowPhoto and
        /// EnableCustomerScreen have no marker and start false.
        /// </summary>
        [DefaultConfiguration("400")]
        public int OperationPaneWidth { get; set; }
        [DefaultConfiguration("400")]
        public int ProductPaneWidth { get; set; }
        public bool ShowPhoto { get; set; }
        [DefaultConfiguration("30")]
        public int ButtonWidth { get; set; }
        public bool EnableCustomerScreen { get; set; }
    }

    public class EasyPaymentConfiguration
    {
        public bool Enable { get; set; }
        /// <summary>
        /// Bill and coin amounts are comma-separated strings, listed largest first, with six bill
        /// values and five coin values by default.
        /// </summary>
        [DefaultConfiguration("\"100,50,20,10,5,1\"")]
        public string BillPayments { get; set; }
        [DefaultConfiguration("\"0.5,0.2,0.1,0.05,0.01\"")]
        public string CoinPayments { get; set; }
    }

    public class CategoryPrinterConfiguration
    {
        public bool Enable { get; set; }
        /// <summary>
        /// The printer name, category names and the IsolateSlip and QuantityLast layout flags are
        /// LocalConfiguration; Width defaults to 32, like the retail receipt Width, and
        /// FooterEmtpyLines defaults to 8.
        /// </summary>
        [LocalConfiguration]
        public string PrinterName { get; set; }
        [DefaultConfiguration("32")]
        public int Width { get; set; }
        [LocalConfiguration]
        public string CategoryNames { get; set; }
        [DefaultConfiguration("8")]
        public int FooterEmtpyLines { get; set; }
        [LocalConfiguration]
        public bool IsolateSlip { get; set; }
        [LocalConfiguration]
        public bool QuantityLast { get; set; }
    }

    public class POSDeviceConfiguration
    {
        /// <summary>
        /// Only the printer name is LocalConfiguration at this level; the cash drawer and display
        /// pole settings sit in their own nested objects.
        /// </summary>
        [LocalConfiguration]
        public string PrinterName { get; set; }
        public bool WithoutChineseCodePageTranslation { get; set; }
        public CashDrawerConfiguration CashDrawer { get; set; }
        public DisplayPoleConfiguration DisplayPole { get; set; }
    }

    public class CashDrawerConfiguration
    {
        public bool EnableCashDrawer { get; set; }
        public bool LockCashDrawer { get; set; }
        /// <summary>
        /// An int with no default marker, so it is 0 on a new instance.
        /// </summary>
        public int CashDrawerKey { get; set; }
    }

    public class DisplayPoleConfiguration
    {
        /// <summary>
        /// Enable, ComPort and DisplayProductPrice are LocalConfiguration, while the command
        /// strings in Command are not.
        /// </summary>
        [LocalConfiguration]
        public bool Enable { get; set; }
        [LocalConfiguration]
        public string ComPort { get; set; }
        [LocalConfiguration]
        public bool DisplayProductPrice { get; set; }
        public DisplayPoleCommandConfiguration Command { get; set; }
    }

    public class DisplayPoleCommandConfiguration
    {
        /// <summary>
        /// Each command default is a string of hexadecimal digit pairs; DisplayNumber alone
        /// contains a {0} placeholder in .NET composite-format syntax.
        /// </summary>
        [DefaultConfiguration("\"1B40\"")]
        public string Initialize { get; set; }
        [DefaultConfiguration("\"0C\"")]
        public string Clear { get; set; }
        [DefaultConfiguration("\"1B5141{0}0D\"")]
        public string DisplayNumber { get; set; }
        [DefaultConfiguration("\"1B7331\"")]
        public string UnitPriceLight { get; set; }
        [DefaultConfiguration("\"1B7333\"")]
        public string TenderLight { get; set; }
        [DefaultConfiguration("\"1B7332\"")]
        public string TotalLight { get; set; }
        [DefaultConfiguration("\"1B7334\"")]
        public string BalanceLight { get; set; }
        [DefaultConfiguration("\"1B7330\"")]
        public string ClearLight { get; set; }
    }

    public class RetailReceiptConfiguration
    {
        [DefaultConfiguration("32")]
        public int Width { get; set; }

        /// <summary>
        /// Header is multi-line and LocalConfiguration with no default; Footer adds a Thank you
        /// default.
        /// </summary>
        [DataType(DataType.MultilineText)]
        [LocalConfiguration]
        public string Header { get; set; }

        [DataType(DataType.MultilineText)]
        [LocalConfiguration]
        [DefaultConfiguration("\"Thank you\"")]
        public string Footer { get; set; }
        public bool IncludeProductDescription { get; set; }
        public bool ShowLogo { get; set; }
        public bool EnableTender { get; set; }
        /// <summary>
        /// An int with no default marker, so it is 0 on a new instance.
        /// </summary>
        public int Multiplier { get; set; }
        public bool ShowTaxableSummary { get; set; }
        public RetailReceiptSummaryTableConfiguration SummaryTable { get; set; }

        [DefaultConfiguration("\"Table Number\"")]
        public string OrderPointName { get; set; }
        public RetailReceiptFormat Format { get; set; }
        public string SeparateFormat { get; set; }
        public string SeparateItem { get; set; }
        public string DocumentIdDescription { get; set; }
        public bool CutPaperAfterPrint { get; set; }
        /// <summary>
        /// The nested object holds an assembly name, a full type name, a method name and a
        /// parameter as plain strings, plus a flag for appending a result; the strings are null
        /// until set.
        /// </summary>
        public RetailReceiptThirdPartIntegration ThirdPartyIntegration { get; set; }
    }

    public class RetailReceiptThirdPartIntegration
    {
        public bool Enable { get; set; }
        public string AssemblyName { get; set; }
        public string TypeFullName { get; set; }
        public string MethodInvoke { get; set; }
        public string Parameter { get; set; }
        public bool AppendQRResult { get; set; }
    }

    public class RetailReceiptSummaryTableConfiguration
    {
        /// <summary>
        /// The three headers default to three column captions; TaxCodeForSummary and TaxCodeName
        /// default to comma-separated lists of two entries each.
        /// </summary>
        [DefaultConfiguration("\"Tax Name\"")]
        public string Header1 { get; set; }
        [DefaultConfiguration("\"Amount\"")]
        public string Header2 { get; set; }
        [DefaultConfiguration("\"Tax\"")]
        public string Header3 { get; set; }
        [DefaultConfiguration("\"SR,ZR\"")]
        public string TaxCodeForSummary { get; set; }
        [DefaultConfiguration("\"S-SR@6%,Z-ZR@0%\"")]
        public string TaxCodeName { get; set; }
    }

    public class CashBillConfiguration
    {
        [ConfigurationRequireRestart]
        public bool Enable { get; set; }
        public bool ProcessInventory { get; set; }
        /// <summary>
        /// Same-day void and payment-change flags mirror those in SalesOrderConfiguration, and
        /// ReturnStock recurs in Invoicing and Delivering.
        /// </summary>
        public bool VoidForSameDayOnly { get; set; }
        public bool ChangePaymentForSameDayOnly { get; set; }
        public bool ReturnStock { get; set; }
        public bool BarcodeSerialSearch { get; set; }
        public bool WorkInProgressAutoFill { get; set; }
        public bool SwapExchange { get; set; }
    }

    public class InvoicingConfiguration
    {
        /// <summary>
        /// Invoicing is marked default true, while the Enable flags of SalesOrder, Quotation and
        /// CreditNote carry no marker and start false.
        /// </summary>
        [DefaultConfiguration("true")]
        public bool Enable { get; set; }
        public bool ProcessInventory { get; set; }
        public bool EnableRecurring { get; set; }
        public bool BarcodeSerialSearch { get; set; }
        public bool WorkInProgressAutoFill { get; set; }
        public bool ReturnStock { get; set; }
        public bool RestrictEditForSameDayOnly { get; set; }
        /// <summary>
        /// Read as a .NET standard numeric format string, f2 means fixed-point with two decimals,
        /// so 3.5 would show as 3.50.
        /// </summary>
        [DefaultConfiguration("\"f2\"")]
        public string UnitValueFormat { get; set; }
        public bool StockCostMarkUp { get; set; }
    }

    public class PricingConfiguration
    {
        public bool WarningAgainstStandardCost { get; set; }
        public bool AutoPriceProtection { get; set; }
        public bool EnforceCostProtection { get; set; }
        public bool ProtectionUsingActualCost { get; set; }
        /// <summary>
        /// ActualCostMarkup is a double, while money values elsewhere, such as TakeAwayPrice and
        /// Balance, are decimal; ProtectionOverride is a free string.
        /// </summary>
        public double ActualCostMarkup { get; set; }
        public string ProtectionOverride { get; set; }
    }

    public class CreditNoteConfiguration
    {
        public bool Enable { get; set; }
        public bool EnableNonReturnCreditNote { get; set; }
        public bool EnableReceivedProcess { get; set; }
        /// <summary>
        /// An enum from Grassland.Enterprise.Domain; with no default marker, a new instance holds
        /// the enum's zero value.
        /// </summary>
        public Grassland.Enterprise.Domain.CreditNoteStatus InitialStatus { get; set; }
        public bool NegativeValueInSummary { get; set; }
    }

    public class DeliveringConfiguration
    {
        public bool Enable { get; set; }
        public bool EnableMultipleDelivery { get; set; }
        public bool EnableDeliveredProcess { get; set; }
        public bool ReturnStock { get; set; }
        public bool AllowEditAfterDelivery { get; set; }
        /// <summary>
        /// The same custom-field class is used by SalesOrderConfiguration.
        /// </summary>
        public DocumentableCustomFieldsConfiguration CustomFields { get; set; }
    }

    public class DocumentableCustomFieldsConfiguration
    {
        /// <summary>
        /// Fixed slots: three text and three number fields, each described by a
        /// CustomFieldConfiguration.
        /// </summary>
        public CustomFieldConfiguration CustomTextField1 { get; set; }
        public CustomFieldConfiguration CustomTextField2 { get; set; }
        public CustomFieldConfiguration CustomTextField3 { get; set; }
        public CustomFieldConfiguration CustomNumberField1 { get; set; }
        public CustomFieldConfiguration CustomNumberField2 { get; set; }
        public CustomFieldConfiguration CustomNumberField3 { get; set; }
    }

    public class SalesPersonConfiguration
    {
        public bool Enable { get; set; }
        public bool AutomaticallyCreateUsingUserName { get; set; }
        public bool LinkUser { get; set; }
    }

    public class ProductCategoryConfiguration
    {
        public bool Enable { get; set; }
        public bool MultiLevelCategory { get; set; }
        public bool Required { get; set; }
    }

    public class DeviceConfiguration
    {
        /// <summary>
        /// The same BarcodeConfiguration type as CRMConfiguration.Barcode, wrapped in its own
        /// class.
        /// </summary>
        public BarcodeConfiguration Barcode { get; set; }
    }

    public class CustomerConfiguration
    {
        /// <summary>
        /// Customers are marked default true, like Invoicing; the three remaining customer flags
        /// start false.
        /// </summary>
        [DefaultConfiguration("true")]
        public bool Enable { get; set; }
        public bool EnableCustomerCreditLimit { get; set; }
        public bool ImportCustomerData { get; set; }
        public bool RequiredCustomerInput { get; set; }
    }

    public class BarcodeConfiguration
    {
        public bool Enable { get; set; }
        public bool EnablePrinting { get; set; }
        /// <summary>
        /// The nested printing settings hold only a DeviceInfo string, null until set.
        /// </summary>
        public BarcodePrintingConfiguration BarcodePrinting { get; set; }
        public bool ProductBarcodeList { get; set; }
        public bool StickerPrinting { get; set; }
    }

    public class BarcodePrintingConfiguration
    {
        public string DeviceInfo { get; set; }
    }
}
