/*
 * Defines a purchase invoice ribbon contextual menu as an empty view class that carries the ribbon
 * label and color, plus a view model with three action tabs. The tabs open the payment editor for
 * this invoice, open the invoice editor, or cancel the invoice. Every action reads Model, so Model
 * must be set before any action runs.
 */
using System.Data;
using System.Windows.Media;
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Infrastructure;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using GarbeZo.Common;

namespace GarbeZo.Applications
{
    [RibbonContextual("Purchase Invoice", "CadetBlue")]
    public class PurchaseInvoiceActionV : ActionV
    {
        public PurchaseInvoiceActionV()
        {
        }
    }

    [AutoCommands]
    public class PurchaseInvoiceActionVM : ActionVM<PurchaseInvoice>
    {
        public bool EnableEdit { get; set; }

        public PurchaseInvoiceActionVM(IGrasslandSecurityGuard secGuard)
            : base()
        {
            // The permission is checked once, when the view model is built, so later changes to
            // the user's rights are not picked up by this instance.
            EnableEdit = secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.PurchaseInvoice.Update));
        }

        [AutoCommand, GrasslandActionTab("ApplyPayment", GroupName = "Operation", Icon="Money", Color="MediumSeaGreen")]
        void ApplyPayment()
        {
            var uri = new Microsoft.Practices.Prism.UriQuery();
            uri.Add("new", "new");
            // The invoice id goes in the query alongside the "new" entry, which lets the payment
            // editor know which invoice the payment is for.
            uri.Add("purchaseInvoiceId", Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(PurchaseInvoicePaymentEditV), uri);
        }

        [AutoCommand, GrasslandActionTab("Edit", GroupName = "Edit", Icon = "Edit", Color = "#fa981c")]
        void Edit()
        {
            var uri = new Microsoft.Practices.Prism.UriQuery();
            uri.Add("id", Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(PurchaseInvoiceEditV), uri);
        }

        bool canEdit()
        {
            if (!EnableEdit)
                return false;

            // Editing is refused if the user lacks update rights or if the invoice has been
            // canceled.
            return Model.Status != PurchaseInvoiceStatus.Canceled;
        }

        [AutoCommand, GrasslandActionTab("Cancel", GroupName = "Operation", Icon = "Times", Color = "#ea5238")]
        void Cancel()
        {
            Model.Status = PurchaseInvoiceStatus.Canceled;
            SaveOperation();
        }

        /// <summary>
        /// Unlike canEdit, this check ignores EnableEdit and only compares the status.
        /// </summary>
        bool canCancel()
        {
            return Model.Status != PurchaseInvoiceStatus.Canceled;
        }
    }
}
