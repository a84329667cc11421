/*
 * Backs the customer detail screen. When the screen is navigated to, it shows the CustomerActionV
 * contextual menu for the loaded customer. It then loads that customer's statement of account
 * lines and aging summary through two injected services, and raises change notifications so bound
 * views refresh. ViewCommand opens the document behind a statement line, choosing the target view
 * from the line's Type text. Leaving the screen removes the contextual menu again, so
 * OnNavigatedTo and OnNavigatedFrom act as a pair. Model is read only after the base OnNavigatedTo
 * call has run.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObsaLin.Applications
{
    public class CustomerVM : GrasslandDetailVM<Customer>
    {
        private List<Grassland.Enterprise.Domain.DTO.CustomerStatementofAccountItem> statements;
        private DelegateCommand<Grassland.Enterprise.Domain.DTO.CustomerStatementofAccountItem> viewCommand;

        /// <summary>
        /// Unity fills [Dependency] properties after the constructor runs, so these services cannot
        /// be used from a constructor.
        /// </summary>
        [Dependency]
        public Grassland.Foundation.IServiceBase<Grassland.Enterprise.Domain.DTO.CustomerStatementofAccountItem> CustomerStatementofAccountItems { get; set; }

        [Dependency]
        public Grassland.Foundation.IServiceBase<Grassland.Enterprise.Domain.DTO.AgingAccountItem> AgingAccountItems { get; set; }

        public List<Grassland.Enterprise.Domain.DTO.CustomerStatementofAccountItem> Statements
        {
            get { return statements; }
            set
            {
                statements = value;
                RaisePropertyChanged(() => Statements);
            }
        }

        public System.Windows.Input.ICommand ViewCommand
        {
            get 
            {
                // The command is created on first read and cached, so every binding gets the same
                // instance.
                return viewCommand ?? (viewCommand = new DelegateCommand<Grassland.Enterprise.Domain.DTO.CustomerStatementofAccountItem>(View, CanView));
            }
        }

        private void View(Grassland.Enterprise.Domain.DTO.CustomerStatementofAccountItem item)
        {
            Microsoft.Practices.Prism.UriQuery arguments = new Microsoft.Practices.Prism.UriQuery();
            arguments.Add("id", item.Id.ToString());
            // Matching is exact and case-sensitive on the Type string; a null Type, or any Type
            // not listed, matches no case, and the command then does nothing.
            switch (item.Type)
            {
                case "Invoice":
                    NavigationService.RequestNavigateAction(typeof(InvoiceV), arguments);
                    break;
                // A plain credit note and a sales-return credit note both open CreditNoteV, while
                // a "CreditNote SalesProtection" line opens SalesProtectionV instead.
                case "CreditNote SalesReturn":
                case "CreditNote":
                    NavigationService.RequestNavigateAction(typeof(CreditNoteV), arguments);
                    break;
                case "CreditNote SalesProtection":
                    NavigationService.RequestNavigateAction(typeof(SalesProtectionV), arguments);
                    break;
                case "Payment":
                    NavigationService.RequestNavigateAction(typeof(PaymentV), arguments);
                    break;
            }
        }

        /// <summary>
        /// Always true, so every statement line can be opened, even one whose Type matches no case
        /// in View.
        /// </summary>
        private bool CanView(Grassland.Enterprise.Domain.DTO.CustomerStatementofAccountItem item)
        {
            return true;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // The contextual Customer actions are requested only when a customer has been loaded.
            if (Model != null)
            {
                Microsoft.Practices.Prism.UriQuery arguments = new Microsoft.Practices.Prism.UriQuery();
                arguments.Add("id", this.Model.Id.ToString());
                NavigationService.RequestContextualMenu(typeof(CustomerActionV), arguments);
            }

            // Past this point Model is dereferenced, so both the context and Model must be
            // present.
            if (navigationContext == null || Model == null) { return; }
            // Each navigation queries the statement again by customer Id and replaces the whole
            // list; ToList copies the query result into the List the property needs, and the
            // setter raises one notification.
            Statements = CustomerStatementofAccountItems.Query(new Grassland.Enterprise.Domain.DTO.CustomerStatementofAccountItemQueryModel
            {
                CustomerId = Model.Id,
            }).List.ToList();

            // Generate Aging
            this.Aging = AgingAccountItems.GetItem(this.Model.Id.ToString());
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            // Removes the menu that OnNavigatedTo requested; this also runs when no customer was
            // loaded and no menu was requested.
            NavigationService.RemoveContextualMenu(typeof(CustomerActionV));
        }

        /// <summary>
        /// The aging item is fetched with the customer Id as a string key, while the statement
        /// lines come from a query model.
        /// </summary>
        private Grassland.Enterprise.Domain.DTO.AgingAccountItem aging;
        public Grassland.Enterprise.Domain.DTO.AgingAccountItem Aging
        {
            get { return aging; }
            set
            {
                aging = value;
                RaisePropertyChanged(() => Aging);
            }
        }
    }
}
