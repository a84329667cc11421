/*
 * Menu model for the invoice bar section. The constructor fills Items with keyed StandardMenu
 * entries, and MenuNavigate turns a chosen key into a request on NavigationService. List screens
 * go through RequestNavigateData, while creating or generating goes through RequestNavigateAction,
 * with a UriQuery carrying flags such as "new". Entering the section opens the invoice list
 * straight away.
 */
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using Grassland.Applications;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism;

namespace ObsaLin.Applications
{
    public class InvoiceBarVM : MenuItemVM
    {
        /// <summary>
        /// The first StandardMenu argument is the key that MenuNavigate switches on and the second
        /// is the label. Credit Notes nests a History entry keyed CreditNoteArchive.
        /// </summary>
        public InvoiceBarVM()
        {
            Items = new List<StandardMenu>
            { 
                new StandardMenu("ViewInvoice", "View Invoices"), 
                new StandardMenu("NewInvoice", "New Invoice"), 
                new StandardMenu("InvoiceArchive", "Invoice History"),
                new StandardMenu("ViewRecurring", "View Recurring"),
                new StandardMenu("GenerateInvoices", "Generate Invoices"),
                new StandardMenu("", ""),
                new StandardMenu("ViewCreditNote", "Credit Notes")
                {
                    ChildMenus = 
                    {
                        new StandardMenu("CreditNoteArchive", "History")
                    }
                }
            };
        }

        protected override void MenuNavigate(string menu)
        {
            UriQuery query = new UriQuery();
            // Keys must match a case exactly, including letter case. There is no default case, so
            // any other key does nothing.
            switch (menu)
            {
                case "ViewInvoice":
                    NavigationService.RequestNavigateData(typeof(InvoicesV));
                    break;
                case "ViewRecurring":
                    // Recurring invoices open the same InvoicesV list as View Invoices, in View
                    // mode. Only the "recurring" query parameter tells the two apart.
                    query = new UriQuery();
                    query.Add("recurring", "recurring");
                    NavigationService.RequestNavigateData(typeof(InvoicesV), DisplayMode.View, query);
                    break;
                case "NewInvoice":
                    query = new UriQuery();
                    query.Add("new", "new");
                    NavigationService.RequestNavigateAction(typeof(InvoiceNewV), query);
                    break;
                case "InvoiceArchive":
                    NavigationService.RequestNavigateData(typeof(InvoicesAsyncV));
                    break;
                case "GenerateInvoices":
                    NavigationService.RequestNavigateAction(typeof(InvoiceGenerationV));
                    break;
                case "DeliveryNoteHistory":
                    NavigationService.RequestNavigateData(typeof(DeliveryNotesAsyncV));
                    break;
                case "NewDeliveryNote":
                    query = new UriQuery();
                    query.Add("new", "new");
                    NavigationService.RequestNavigateAction(typeof(DeliveryNoteEditV), query);
                    break;
                case "ViewCreditNote":
                    NavigationService.RequestNavigateData(typeof(CreditNotesV));
                    break;
                case "CreditNoteArchive":
                    NavigationService.RequestNavigateData(typeof(CreditNotesAsyncV));
                    break;
            }
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Base handling runs first, then the invoice list is requested. Each navigation to the
            // section therefore lands on InvoicesV.
            base.OnNavigatedTo(navigationContext);
            NavigationService.RequestNavigateData(typeof(InvoicesV));
        }
    }
}
