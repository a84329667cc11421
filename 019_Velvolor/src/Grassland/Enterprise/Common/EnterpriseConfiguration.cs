/*
 * Groups the enterprise settings into one class tagged GrasslandConfigurations, with one property
 * per module settings class. Most module classes are plain bool switches. ProductConfiguration
 * nests further settings classes for fields, commission and detail. A few properties carry
 * DefaultConfiguration text: quoted text for strings, bare text for bool and int. CurrentBranchId
 * is the only property here marked LocalConfiguration.
 */
using System;
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Domain;
using Grassland.Enterprise.Domain;

namespace Grassland.Enterprise.Common
{
    [GrasslandConfigurations]
    public class EnterpriseConfiguration
    {
        public InventoryConfiguration Inventory { get; set; }
        public ProductConfiguration Product { get; set; }
        public AttachmentConfiguration Attachment { get; set; }
        public NoteConfiguration Note { get; set; }
        public MultipleCurrencyConfiguration MultipleCurrency { get; set; }
        public TaxChargeConfiguration TaxCharge { get; set; }
        public BranchConfiguration Branch { get; set; }
        public ProductSerialConfiguration Serial { get; set; }
        public ServerAddressConfiguration ServerAddress { get; set; }
        public TemplateConfiguration Template { get; set; }
        /// <summary>
        /// TransactionExportConfiguration is declared on its own; its two tax id strings get
        /// DefaultConfiguration text of a quoted empty literal.
        /// </summary>
        public TransactionExportConfiguration TransactionExport { get; set; }
    }

    /// <summary>
    /// Its only property is the TemplateSelection flag.
    /// </summary>
    public class TemplateConfiguration
    {
        public bool TemplateSelection { get; set; }
    }

    /// <summary>
    /// Four bool switches plus the current branch id.
    /// </summary>
    public class BranchConfiguration
    {
        public bool Enable { get; set; }
        public bool EnableList { get; set; }
        public bool HasStore { get; set; }
        public bool SeparateSalesBill { get; set; }

        /// <summary>
        /// Marked LocalConfiguration, unlike the rest of this class; as an int with no default
        /// attribute, it is 0 until something sets it.
        /// </summary>
        [LocalConfiguration]
        public int CurrentBranchId { get; set; }
    }

    /// <summary>
    /// Holds the two tier names and the default tax table name as free strings, which this class
    /// does not check.
    /// </summary>
    public class TaxChargeConfiguration
    {
        /// <summary>
        /// Default Tax Table name
        /// </summary>
        public string DefaultTaxTableName { get; set; }

        /// <summary>
        /// Tax Tier 1 name
        /// </summary>
        public string Tier1Name { get; set; }

        /// <summary>
        /// Tax Tier 2 name
        /// </summary>
        public string Tier2Name { get; set; }

        /// <summary>
        /// System will remove the total tax and charge in various bill
        /// </summary>
        public bool RemoveTotalsInReport { get; set; }

        /// <summary>
        /// Unlike the other properties of this class, this flag has no summary.
        /// </summary>
        public bool EnableTaxTableSelection { get; set; }
    }

    public class MultipleCurrencyConfiguration
    {
        public bool Enable { get; set; }
    }

    public class AttachmentConfiguration
    {
        public bool Enable { get; set; }
    }

    public class NoteConfiguration
    {
        public bool Enable { get; set; }
    }

    /// <summary>
    /// Costing mode is picked by BasicCosting; Type takes an InventoryConfigurationType value.
    /// </summary>
    public class InventoryConfiguration
    {
        public bool Enable { get; set; }
        public InventoryConfigurationType Type { get; set; }

        /// <summary>
        /// If true, the system will carry out limited valuation
        /// which support periodic stock valuation.
        /// These values can be found in Costing file:
        /// (1) Last purchase price
        /// (2) Moving average cost
        /// (3) Standard Cost
        /// 
        /// If false, each StockMovement will be valuated at the point of creation,
        /// Where FIFO is supported. User can produce inventory valuation report in multiple option:
        /// (1) as of today
        /// (2) as of previous day
        /// (3) as of a specific date
        /// </summary>
        public bool BasicCosting { get; set; }
    }

    /// <summary>
    /// Mixes bool switches with typed defaults and nested settings classes. Field, Commission and
    /// Detail are reference types with no initializer here, so they stay null unless filled.
    /// </summary>
    public class ProductConfiguration
    {
        public bool SerialTracking { get; set; }
        public bool RecordSerialInDescription { get; set; }
        public bool SerialTrackingInInvoice { get; set; }
        public bool SerialTrackingInCashBill { get; set; }
        public bool ImportProductData { get; set; }
        /// <summary>
        /// DefaultProductType is a ProductType value, while StandardProductType beside it is a
        /// plain int.
        /// </summary>
        public ProductType DefaultProductType { get; set; }
        public int StandardProductType { get; set; }

        /// <summary>
        /// The default text has its own quotes, so it is a quoted string literal. The bool and int
        /// defaults in ServerAddressConfiguration have none.
        /// </summary>
        [DefaultConfiguration("\"UNIT\"")]
        public string StandardUnit { get; set; }

        public bool EnableTaxCode { get; set; }
        public string DefaultTaxCode { get; set; }
        public ProductFieldConfiguration Field { get; set; }
        public bool CapitalizeItemCode { get; set; }
        public bool CapitalizeName { get; set; }
        public bool EnableProductPhoto { get; set; }
        public bool MultiCurrencyInPricing { get; set; }
        public bool QuantityFormat { get; set; }

        public bool EnableContinuousProductType { get; set; }
        public bool EnableMaterialProductType { get; set; }
        public bool EnablePackage { get; set; }
        public bool EnableLabel { get; set; }

        public ProductCommissionConfiguration Commission { get; set; }
        public ProductDetailConfiguration Detail { get; set; }
    }

    public class ProductDetailConfiguration
    {
        public bool EnableMinimumQuantity { get; set; }
    }

    public class ProductCommissionConfiguration
    {
        public bool Enable { get; set; }
    }

    /// <summary>
    /// Serial settings: an int, a Format string and six bool switches. This class does not parse
    /// the Format string.
    /// </summary>
    public class ProductSerialConfiguration
    {
        public int InternalSimpleSerial { get; set; }
        public string Format { get; set; }
        public bool UniqueAcrossProducts { get; set; }
        public bool UnrestrictedCheckout { get; set; }
        public bool SerialGenerationDuringEnter { get; set; }
        public bool ShowInPurchaseOrderDescription { get; set; }
        public bool ShowInStockReceiveDescription { get; set; }
        public bool ShowInStockIssueDescription { get; set; }
    }

    /// <summary>
    /// All three properties have DefaultConfiguration text, so each has a stated default: bare text
    /// for the bool and the int, single-quoted text for the string.
    /// </summary>
    public class ServerAddressConfiguration
    {
        [DefaultConfiguration("true")]
        public bool Enable { get; set; }

        [DefaultConfiguration("11990")]
        public int Port { get; set; }

        [DefaultConfiguration("'/#/mobuleLayout'")]
        public string StartingAddress { get; set; }
    }

    /// <summary>
    /// Three bool switches inside ProductConfiguration.Field.
    /// </summary>
    public class ProductFieldConfiguration
    {
        public bool Brand { get; set; }
        public bool Model { get; set; }
        public bool Duration { get; set; }
    }
}
