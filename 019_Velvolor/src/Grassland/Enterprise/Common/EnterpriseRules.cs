/*
 * Lays out authorization rules as a tree of bool flags, grouped by area under the
 * AuthorizationRules-tagged root. StandardVCUD ties its View, Create, Update and Delete flags to
 * AccessPermission values through PermissionAccess, and View covers both View and ViewOwn.
 * ProductRules inherits those four flags and adds Cost. StockTransfer holds one nested process
 * flag.
 */
using Grassland.Declarative;
using Grassland.Foundation;

namespace Grassland.Enterprise.Common
{
    /// <summary>
    /// Tenants can decide which modules required in their subscription
    /// based on the modules enabled, corresponding rules will be appeared
    /// </summary>
    [AuthorizationRules]
    public class EnterpriseAuthorizationRules
    {
        public ProductRules Product { get; set; }
        public SettingsRules Settings { get; set; }
        public StockTransferRules StockTransfer { get; set; }
    }

    public class SettingsRules
    {
        public bool Configure { get; set; }
    }

    public class StandardVCUD
    {
        [PermissionAccess(AccessPermission.View, AccessPermission.ViewOwn)]
        public bool View { get; set; }

        [PermissionAccess(AccessPermission.Create)]
        public bool Create { get; set; }

        [PermissionAccess(AccessPermission.Update)]
        public bool Update { get; set; }

        [PermissionAccess(AccessPermission.Delete)]
        public bool Delete { get; set; }
    }

    /// <summary>
    /// Product gets the four standard permission flags through inheritance, plus a Cost flag that
    /// carries no PermissionAccess attribute.
    /// </summary>
    public class ProductRules: StandardVCUD
    {
        public bool Cost { get; set; }
    }

    public class StockTransferRules
    {
        public StockTransferProcessRules Process { get; set; }
    }

    public class StockTransferProcessRules
    {
        public bool AllowEditEveryStockTransfer { get; set; }
    }
}
