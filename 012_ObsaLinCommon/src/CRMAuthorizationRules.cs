/*
 * Declares the permission tree for the CRM area. CRMAuthorizationRules, marked with the
 * AuthorizationRules attribute, holds one rules object per screen or document kind. Each rules
 * object holds bool flags directly or in a nested Process object. Most document rule classes
 * derive from StandardVCUD and add only a Process property, so they keep its members and add
 * process-specific flags. Every member is an auto-property without initializer, so a new instance
 * has false bools and null nested objects.
 */
using Grassland.Enterprise.Common;
using Grassland.Declarative;

namespace ObsaLin.Common
{
    [AuthorizationRules]
    public class CRMAuthorizationRules
    {
        /// <summary>
        /// Each property is null on a fresh instance, so reading a path such as
        /// Invoice.Process.Cancel needs both levels assigned first.
        /// </summary>
        public DashboardRules Dashboard { get; set; }
        public CashBillRules CashBill { get; set; }
        public InvoiceRules Invoice { get; set; }
        public CreditNoteRules CreditNote { get; set; }
        public QuotationRules Quotation { get; set; }
        public ReceiptRules Receipt { get; set; }
        public CustomerRules Customer { get; set; }
        public SalesOrderRules SalesOrder { get; set; }
        public RetailRules Retail { get; set; }
    }

    public class DashboardRules
    {
        public bool View { get; set; }
    }

    /// <summary>
    /// Like the other document rule classes below, this inherits the StandardVCUD members and keeps
    /// its extra flags in a separate Process object.
    /// </summary>
    public class CashBillRules : StandardVCUD
    {
        public CashBillProcessRules Process { get; set; }
    }

    public class CashBillProcessRules
    {
        public bool Cancel { get; set; }
        public bool EditWithoutSameDayOnly { get; set; }
    }

    public class CustomerRules : StandardVCUD
    {
        /// <summary>
        /// CustomerLimit reuses StandardVCUD as a nested set, so customer-limit permissions carry
        /// the same members that CustomerRules itself inherits.
        /// </summary>
        public StandardVCUD CustomerLimit { get; set; }
    }

    public class InvoiceRules : StandardVCUD
    {
        public InvoiceProcessRules Process { get; set; }
    }

    public class InvoiceProcessRules
    {
        public bool ChangeStatus { get; set; }
        public bool Close { get; set; }
        public bool Cancel { get; set; }
        public bool AllowEditEveryInvoice { get; set; }
    }

    public class CreditNoteRules : StandardVCUD
    {
        public CreditNoteProcessRules Process { get; set; }
    }

    public class CreditNoteProcessRules
    {
        public bool Approve { get; set; }
        public bool Received { get; set; }
        public bool ChangeStatus { get; set; }
        public bool Cancel { get; set; }
    }

    public class QuotationRules : StandardVCUD
    {
        public QuotationProcessRules Process { get; set; }
    }

    public class QuotationProcessRules
    {
        public bool ChangeStatus { get; set; }
        public bool Cancel { get; set; }
        public bool Approve { get; set; }
    }

    public class ReceiptRules : StandardVCUD
    {
        public ReceiptProcessRules Process { get; set; }
    }

    public class ReceiptProcessRules
    {
        public bool ChangeStatus { get; set; }
        public bool Cancel { get; set; }
    }

    public class SalesOrderRules : StandardVCUD
    {
        public SalesOrderProcessRules Process { get; set; }
    }

    public class SalesOrderProcessRules
    {
        public bool ChangeStatus { get; set; }
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Retail and Dashboard are the only top-level entries not derived from StandardVCUD; each
    /// carries a single flag.
    /// </summary>
    public class RetailRules
    {
        public bool VoidRetail { get; set; }
    }

}
