/*
 * Declares the authorization settings as a tree of boolean flags grouped by area. StandardVCUD
 * ties its four flags to AccessPermission values through attributes. PurchasingRules and
 * StockRules inherit those four and add their own, and PurchaseInvoice uses the base set directly.
 * StockRules also nests process flags in StockProcessRules.
 */
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;

namespace GarbeZo.Common
{
    [AuthorizationRules]
    public class ERPAuthorizationRules
    {
        public PurchasingRules Purchasing { get; set; }
        public StockRules Stock { get; set; }
        public StockTransactionRules StockTransaction { get; set; }

        public StandardVCUD PurchaseInvoice { get; set; }
    }


    /// <summary>
    /// Carries a single View flag with no PermissionAccess mapping, unlike StandardVCUD.View.
    /// </summary>
    public class StockTransactionRules
    {
        public bool View { get; set; }
    }

    public class StandardVCUD
    {
        /// <summary>
        /// This one flag covers both the View and Search permissions.
        /// </summary>
        [PermissionAccess(AccessPermission.View, AccessPermission.Search)]
        public bool View { get; set; }
        [PermissionAccess(AccessPermission.Create)]
        public bool Create { get; set; }
        [PermissionAccess(AccessPermission.Update)]
        public bool Update { get; set; }
        [PermissionAccess(AccessPermission.Delete)]
        public bool Delete { get; set; }
    }

    public class PurchasingRules : StandardVCUD
    {
        public bool Enable { get; set; }
        public bool Authorize { get; set; }
        public bool ChangeStatus { get; set; }
        public bool Delivery { get; set; }
        public bool ApplyPayment { get; set; }
        public bool Close { get; set; }
        public bool Cancel { get; set; }

        public bool ViewVendor { get; set; }
        public bool CreateVendor { get; set; }
    }

    /// <summary>
    /// Unlike the other rule classes, this one also carries a class-level PermissionAccess that
    /// names the Stock type.
    /// </summary>
    [PermissionAccess(typeof(Stock))]
    public class StockRules : StandardVCUD
    {
        public bool Enable { get; set; }

        public bool CreateStockIssue { get; set; }

        public bool CreateStockReceive { get; set; }

        public bool CreateStockTransfer { get; set; }

        public StockProcessRules Process { get; set; }
    }

    public class StockProcessRules
    {
        public bool Unpack { get; set; }

        public bool ChangeStatus { get; set; }
    }
}
