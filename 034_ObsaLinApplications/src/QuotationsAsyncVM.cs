/*
 * Lists quotations in an asynchronously loaded collection that searches with text query templates
 * rather than in-memory predicates. The constructor sets the status query and the search
 * templates. A "Service" search is added only when the CashBill work-in-progress auto-fill setting
 * is on. Selecting an item in View mode requests a contextual action menu for that quotation, and
 * leaving the view removes it. ViewCustomerCommand opens a quotation's customer when it has a
 * CustomerId.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Grassland.Applications;
using Grassland.Infrastructure;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using ObsaLin.Common;
using Grassland.Foundation;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Display kind is Fully Information
    /// </summary>
    public class QuotationsAsyncVM : GrasslandAsyncCollectionVM<Quotation>
    {
        /// <summary>
        /// This field caches the command after it is first created by ViewCustomerCommand.
        /// </summary>
        DelegateCommand<Quotation> viewCustomerCommand;

        /// <summary>
        /// Set once in the constructor. It decides whether the Service search template is offered.
        /// </summary>
        public bool EnableWorkInProgress { get; set; }

        public QuotationsAsyncVM(IEventAggregator eventService, IConfigurationManager configurationManager)
            : base(eventService)
        {
            // Unlike QuotationsVM, this uses Generate rather than GenerateNot for the Canceled status.
            query = DocumentStatusQuery.Generate(QuotationStatus.Canceled);

            // Reads the CashBill section's WorkInProgressAutoFill setting.
            EnableWorkInProgress = configurationManager.Set<CRMConfiguration>().Get(x => x.CashBill.WorkInProgressAutoFill);

            // Each query template has the entered text substituted at {0}, paired with its
            // caption; "12" gives "it.Document.Serial = CAST('12' AS System.Int32)".
            QueryActions = new List<Tuple<string, string>>()
            {
                Tuple.Create("it.Document.Serial = CAST('{0}' AS System.Int32)","Quotation No"),
                Tuple.Create("it.CustomerName LIKE '%{0}%'","Customer"),
            };

            if (EnableWorkInProgress)
            {
                // Matches the entered text inside the serialized Expansion text at the
                // "WorkInProgressDocument" key. For "S-5" the condition becomes LIKE
                // '%"WorkInProgressDocument":"%S-5%"%'.
                QueryActions.Add(Tuple.Create("it.Dynamic.Expansion LIKE '%\"WorkInProgressDocument\":\"%{0}%\"%'", "Service"));
            }
        }

        /// <summary>
        /// Editing and creating share QuotationNewV, while details use QuotationV.
        /// </summary>
        public override Type ItemEditView
        {
            get { return typeof(QuotationNewV); }
        }

        public override Type ItemNewView
        {
            get { return typeof(QuotationNewV); }
        }

        public override Type ItemDetailView
        {
            get { return typeof(QuotationV); }
        }

        /// <summary>
        /// update action menu
        /// </summary>
        /// <param name="item"></param>
        protected override void SelectItem(Quotation item)
        {
            base.SelectItem(item);

            // The menu is requested only for a real item in View mode. In any other mode,
            // selection only updates the base state.
            if (item != null && Mode == DisplayMode.View)
            {
                UriQuery query = new UriQuery();
                query.Add("id", item.Id.ToString());
                NavigationService.RequestContextualMenu(typeof(QuotationActionV), query);
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // The menu is removed on every navigation away, whether or not one was requested.
            base.OnNavigatedFrom(navigationContext);
            //remove action menu
            NavigationService.RemoveContextualMenu(typeof(QuotationActionV));
        }

        #region ViewCustomerCommand
        public ICommand ViewCustomerCommand
        {
            get
            {
                // The command is created once, so every binding shares the same instance.
                if (viewCustomerCommand == null)
                {
                    viewCustomerCommand = new DelegateCommand<Quotation>(ViewCustomer, CanViewCustomer);
                }
                return viewCustomerCommand;
            }
        }
        private void ViewCustomer(Quotation item)
        {
            if (item == null) return;
            UriQuery query = new UriQuery();
            // CanViewCustomer disables the command for quotations without a CustomerId, so Value
            // is read only where one exists.
            query.Add("id", item.CustomerId.Value.ToString());

            NavigationService.RequestNavigateAction(typeof(CustomerV), query);
        }
        /// <summary>
        /// Returns false for a null item or for a quotation with no CustomerId.
        /// </summary>
        private bool CanViewCustomer(Quotation item)
        {
            if (item != null)
            {
                return item.CustomerId.HasValue;
            }
            else
            {
                return false;
            }
        }
        #endregion
    }
}
