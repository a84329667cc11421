/*
 * Declares the status, type and option enumerations and the small interfaces that the domain's
 * documents and lines share. Several status enums add a second spelling of the cancel member with
 * the same value, so either name parses to it and the two compare equal. ProductType is a bit set
 * whose members combine. The other enums take single values, numbered from 0 in declaration order
 * unless set explicitly. Display attributes give some members the labels shown for them.
 */
using System;
using System.ComponentModel.DataAnnotations;


namespace Grassland.Enterprise.Domain
{
    /// <summary>
    /// Each member is a distinct power of two, so a product can carry several at once: Physical |
    /// Discrete | SerialTracking is 0x2 + 0x8 + 0x20 = 0x2A. Test membership with HasFlag or a
    /// bitwise and. None (0) is the empty set.
    /// </summary>
    [Flags]
    public enum ProductType
    {
        None = 0,
        Unique = 0x1,
        Physical = 0x2,
        Service = 0x4,
        Discrete = 0x8,
        Continuous = 0x10,
        SerialTracking = 0x20,
        Discontinued = 0x40,
        Material = 0x80,
        Package = 0x100,
        Label = 0x200
    }

    public enum MaterialIssueNoteStatus
    {
        Open,
        Processed,
        Canceled
    }

    public enum MaterialReturnNoteStatus
    {
        Open,Processed,Canceled,
        // Other spellings the callers use for the same member.
        Cancelled = Canceled
    }

    [Flags]
    public enum GoodsReceivedNoteStatus
    {
        Open, Received, Canceled,
        // Other spellings the callers use for the same member.
        Cancelled = Canceled
    }

    public interface IEmailSupport
    {
        string SendingEmail { get; }
    }

    public enum DebitNoteStatus
    {
        Draft, Approved, Received, Closed, Canceled
    }

    public enum CreditNoteStatus
    {
        Draft, Approved, Received, Closed, Canceled,
        // Other spellings the callers use for the same member.
        Cancelled = Canceled,
    }

    /// <summary>
    /// Values are fixed at 0 to 3, so reordering members keeps their numbers; the Display names
    /// supply labels such as "C.O.D." for COD.
    /// </summary>
    public enum InvoicePaymentTerm
    {
        [Display(Name = "C.O.D.")]
        COD = 0,
        [Display(Name = "Payment Term")]
        Payment = 1,
        [Display(Name = "Due On")]
        DueOn = 2,
        [Display(Name = "(Others)")]
        Others = 3,
    }

    public enum DeliveryNoteStatus
    {
        Open, Delivered, Canceled,
        // Other spellings the callers use for the same member.
        Cancelled = Canceled
    }

    public enum RetailDiscountTarget
    {
        Product, Item, Whole
    }

    /// <summary>
    /// Amount and Percentage take 0 and 1 implicitly, and the explicit values carry the sequence on
    /// to 4 without gaps. There is no Flags attribute, and 3 equals 1 | 2, so each value is read as
    /// one choice and never as a combination.
    /// </summary>
    public enum RetailDiscountType
    {
        Amount,
        Percentage,
        AnyAmount=0x2,
        AnyPercentage=0x3,
        Absolute = 0x4
    }

    public enum ReasonType
    {
        StockReceive,
        StockIssue,
        StockInTransfer,
        General
    }

    public enum ReceiptStatus
    {
        Paid,
        Canceled
    }

    public enum PaymentStatus
    {
        Paid,
        Canceled
    }

    public interface ITaxable
    {
        double? Quantity { get; }

        decimal? Total { get; }

        string TaxChargeCode { get; }
    }

    public enum ProductOptionType
    {
        [Display(Name="Single Selection")]
        Single,
        [Display(Name = "Multiple Selection")]
        Multiple
    }

    public enum ProductOptionStockCounting
    {
        No, Yes
    }

    public enum QuotationStatus
    {
        Draft,
        Approved,
        Canceled,
        Converted,
        Rejected,
        Open
    }

    /// <summary>
    /// The Display names are the labels offered for choosing how a quotation is totalled; SumAll is
    /// 0 and so the default.
    /// </summary>
    public enum QuotationSumType
    {
        [Display(Name = "Total everything")]
        SumAll,
        [Display(Name = "No Total")]
        NoSum,
        [Display(Name = "Total only Numbered Line(s)")]
        SumNumberedLine
    }

    public enum QuotationPaymentTerm
    {
        [Display(Name = "C.O.D.")]
        COD,
        [Display(Name = "Payment Term")]
        Payment
    }

    public interface IWithStoreSelect
    {
        int? StoreId { get; set; }
    }

    public enum IndirectMaterialIssueNoteStatus
    {
        Open, Processed, Canceled,
        // Other spellings the callers use for the same member.
        Cancelled = Canceled
    }

    public interface IStockQuantityChecking
    {
        double? Quantity { get; set; }
        int? ProductId { get; set; }
    }

    public interface ISerialTrackable
    {
        double? Quantity { get; set; }
        Foundation.IDynamic DynamicStorage { get; }
        int SerialQuantityRequired { get; }
    }

    /// <summary>
    /// Processed is labelled "In Process" and PartialPaid "Partially Paid"; values run from Draft 0
    /// to Recurring 6.
    /// </summary>
    public enum InvoiceStatus
    {
        Draft,
        Open,
        [Display(Name = "In Process")]
        Processed,
        [Display(Name ="Partially Paid")]
        PartialPaid,
        Closed,
        Canceled,
        Recurring
    }

    /// <summary>
    /// Closed is 0, the default, and Canceled is labelled "Void".
    /// </summary>
    public enum CashBillStatus
    {
        Closed,
        [Display(Name = "Void")]
        Canceled
    }

    public enum PurchaseOrderStatus
    {
        Open,
        Received,
        Closed,
        Canceled,
        Receiving,
        Paid,
        Draft
    }

    public enum PurchaseInvoiceStatus
    {
        Open,
        Received,
        Closed,
        Canceled,
        Receiving,
        Paid
    }

    public enum CreditNoteType
    {
        SalesReturn,
        SalesProtection
    }

    [Flags]
    public enum PurchaseRequisitionStatus
    {
        Draft,
        Open,
        Approved,
        Rejected,Purchasing,Purchased,
        Canceled,
        Closed
    }

    public enum RecurringFrequency
    {
        Daily,
        Weekly,
        Monthly,
        Quarterly,
        Yearly
    }

    public enum RecurringGenerateMode
    {
        Period,
        Times,
        Forever
    }

    public enum BillOfMaterialStatus
    {
        Open, Discontinued, Canceled,
        // Other spellings the callers use for the same member.
        Cancelled = Canceled
    }

    /// <summary>
    /// Here Cancelled is the declared member and Canceled the alias, the reverse of the other
    /// status enums. Cancelled is listed first, so both names equal 0, and an unset WorkOrderStatus
    /// field reads as Cancelled.
    /// </summary>
    public enum WorkOrderStatus
    {
        Cancelled, Confirmed, Closed,
        // Other spellings the callers use for the same member.
        Canceled = Cancelled
    }

    /// <summary>
    /// Cancelled and its alias Canceled both equal 2; Open is 0.
    /// </summary>
    public enum WorkSheetStatus
    {
        Open, Confirmed, Cancelled, Closed,
        // Other spellings the callers use for the same member.
        Canceled = Cancelled
    }


}
