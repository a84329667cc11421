/*
 * Lists purchase order lines as purchase history. Its columns show product, quantity and vendor
 * details, the issue date, and a link on the order's document id. The link invokes
 * ViewPurchaseOrderCommand, built lazily through CommandAmender, which navigates to PurchaseOrderV
 * with the line's PurchaseOrderId. processQuery adds the Product and PurchaseOrder includes so
 * those column paths can be read.
 */
using System.Windows;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;
using Grassland.Infrastructure;
using System.Data.SqlClient;
using Microsoft.Practices.Unity;
using Grassland.Foundation;
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Prism;

namespace GarbeZo.Applications {
    [AutoCommands]
    public class PurchasedHistoryListVM : ListVM<PurchaseOrderLine> {
        /// <summary>
        /// Backing field for the command; it stays null until the property getter first runs or the
        /// setter assigns it.
        /// </summary>
        internal ICommand viewPurchaseOrderCommand;

        public PurchasedHistoryListVM()
            : base(typeof(PurchaseOrderV), null, null) {
            // Each SetColumn returns the builder, so the calls chain; columns without a width use
            // the default.
            SetColumn(x => x.Product.Name, "Product Name")
                .SetColumn(x => x.Product.ItemCode, "Item Code", width: 70)
                .SetColumn(x => x.Product.TypicalUnit, "Unit", width: 70)
                .SetColumn(x => x.UnitValue, "Unit Value", width: 60)
                .SetColumn(x => x.Quantity, "Quantity", width: 60)
                .SetColumn(x => x.PurchaseOrder.VendorName, "Vendor Name")
                .SetColumn(x => x.PurchaseOrder.Audit.UpdatedDate, "Issue Date")
                .SetColumn(x => x.PurchaseOrder.Document.DocumentId, "Document", columnTemplate: DataGridColumnHelper.GenerateLink("Purchase Order", "PurchaseOrder.Document.DocumentId", "ViewPurchaseOrderCommand"));
        }

        protected override Grassland.Foundation.DTO.QueryModel processQuery(Grassland.Foundation.DTO.QueryModel model) {
            var r = base.processQuery(model);

            // Replaces any includes set by the base so each line arrives with its Product and
            // PurchaseOrder loaded.
            r.Includes = new string[] { "Product", "PurchaseOrder" };

            return r;
        }

        [AutoCommand]
        private void ViewPurchaseOrder(PurchaseOrderLine item) {
            // A null row does nothing.
            if (item == null) return;

            var uriQuery = new UriQuery();
            uriQuery.Add("id",item.PurchaseOrderId.ToString());

            NavigationService.RequestNavigateAction(typeof(PurchaseOrderV), uriQuery);
        }

        /// <summary>
        /// Returns true for any non-null line.
        /// </summary>
        private bool CanViewCustomer(PurchaseOrderLine item) {
            return (item != null);
        }

        public ICommand ViewPurchaseOrderCommand {
            get {
                // The command is built on first access and cached; the setter can replace it.
                if (viewPurchaseOrderCommand == null) {
                    viewPurchaseOrderCommand = CommandAmender<PurchasedHistoryListVM>.Initialize((IAutoCommandAmendment)this, "ViewPurchaseOrderCommand");
                }
                return viewPurchaseOrderCommand;
            }
            set { viewPurchaseOrderCommand = value; }
        }
    }
}
