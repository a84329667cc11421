/*
 * Builds the invoice section of the sidebar. Each entry is registered in the menu view model's
 * constructor with a navigation action and a flag from security rules, configuration or both. All
 * of these flags are computed once, at construction. Entries open invoice, credit note, sales
 * protection or delivery views, and query flags such as "new", "archive" or "salesProtection" tell
 * the target what mode to open in. The whole menu is enabled only when invoicing is turned on and
 * the user may view invoices, and entering the menu opens the invoice list by default.
 */
using Grassland.Declarative;
using System.Collections.Generic;
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Commands;
using System.Windows.Controls;
using Grassland.Enterprise.Business;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Common;

namespace ObsaLin.Applications
{
    /// <summary>
    /// The attribute ties this otherwise empty view to the Invoice domain type. Its behavior comes
    /// from MenuItemV.
    /// </summary>
    [SideBar(Domain = typeof(Grassland.Enterprise.Domain.Invoice))]
    public class InvoiceMenuV : MenuItemV
    {
    }

    public class InvoiceMenuVM : MenuItemVM
    {
        public InvoiceMenuVM(IConfigurationManager configurationManager, IGrasslandSecurityGuard secGuard)
        {
            // The third argument is evaluated here, once, so a later change in the user's rights
            // does not update this entry.
            SetMenuAction("View Invoices", () =>
                {
                    this.NavigationService.RequestNavigateData(typeof(InvoicesListV), DisplayMode.View);
                }, secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.Invoice.View)));

            SetMenuAction("New Invoice", newInvoice, secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.Invoice.Create)));

            // A single query object, shared by the invoice Archive and the Credit Note Archive
            // entries, so both send the same "archive" flag.
            var archiveI = new Microsoft.Practices.Prism.UriQuery();
            archiveI.Add("archive", "archive");
            SetMenuAction("Archive", () =>
            {
                this.NavigationService.RequestNavigateData(typeof(InvoicesListV), DisplayMode.View, archiveI);
            }, secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.Invoice.View))).SetMenuSeparator();


            // A group entry with no action of its own, shown through its children. It needs both
            // the credit note setting and view rights. "View Credit Note" and "Credit Note
            // Archive" pass no rule of their own, while both "New" children need the
            // CreditNote.Create right.
            SetMenuAction("Credit Notes", null, configurationManager.Set<CRMConfiguration>().Get<bool>(x => x.CreditNote.Enable) &&
                secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.CreditNote.View)),
                x => x.SetChildMenuAction("View Credit Note", () =>
                        {
                            this.NavigationService.RequestNavigateData(typeof(CreditNoteListV), DisplayMode.View);
                        })
                    .SetChildMenuAction("New Credit Note", newCreditNote,
                        secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(y => y.CreditNote.Create)))
                    .SetChildMenuAction("New Sales Protection", newSalesProtection,
                        secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(y => y.CreditNote.Create)))
                    .SetChildMenuAction("Credit Note Archive", () =>
                            {
                                this.NavigationService.RequestNavigateData(typeof(CreditNoteListV), DisplayMode.View, archiveI);
                            })
            ).SetMenuSeparator();

            // Gated only by the multiple-delivery setting, with no authorization rule at this
            // level or on its child.
            SetMenuAction("Delivery", null,
                configurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Delivering.EnableMultipleDelivery),
                x => x.SetChildMenuAction("Delivery Notes", () =>
                {
                    this.NavigationService.RequestNavigateData(typeof(DeliveryNoteListV), DisplayMode.View);
                }));

            // Both conditions must hold. With invoicing disabled, the menu is off even for users
            // who may view invoices.
            Enabled = configurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Invoicing.Enable) &&
                secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.Invoice.View));
        }

        /// <summary>
        /// The "new" flag opens InvoiceNewV for a blank invoice rather than an existing one.
        /// </summary>
        private void newInvoice()
        {
            var para = new Microsoft.Practices.Prism.UriQuery();
            para.Add("new", "new");
            this.NavigationService.RequestNavigateAction(typeof(InvoiceNewV), para);
        }
        private void newCreditNote()
        {
            var para = new Microsoft.Practices.Prism.UriQuery();
            para.Add("new", "new");
            this.NavigationService.RequestNavigateAction(typeof(CreditNoteNewV), para);
        }
        private void viewRecurring()
        {
            var para = new Microsoft.Practices.Prism.UriQuery();
            para.Add("recurring", "recurring");
            this.NavigationService.RequestNavigateData(typeof(InvoicesListV), DisplayMode.View, para);
        }

        /// <summary>
        /// Sends both "new" and "salesProtection" to the same edit view, so that view can tell a
        /// new sales protection apart from other uses.
        /// </summary>
        private void newSalesProtection()
        {
            var para = new Microsoft.Practices.Prism.UriQuery();
            para.Add("new", "new");
            para.Add("salesProtection", "salesProtection");
            this.NavigationService.RequestNavigateAction(typeof(SalesProtectionEditV), para);
        }


        /// <summary>
        /// The base handling runs first, then the invoice list is requested, so entering the menu
        /// always shows a list.
        /// </summary>
        public override void OnNavigatedTo(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            //Default
            this.NavigationService.RequestNavigateData(typeof(InvoicesListV), DisplayMode.View);
        }
    }
}
