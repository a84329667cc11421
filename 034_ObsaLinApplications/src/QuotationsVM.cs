/*
 * Lists quotations in a collection that filters loaded items in memory with predicates, each
 * paired with a caption. The status query excludes canceled quotations. The filters match by
 * quotation number and customer name. A third filter on the WorkInProgressDocument dynamic
 * property is added only when the Quotation work-in-progress auto-fill setting is on. Selecting in
 * View mode requests the contextual action menu, and leaving removes it. ViewCustomerCommand
 * navigates to the quotation's customer.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Display kind is Fully Information
    /// </summary>
    public class QuotationsVM : GrasslandCollectionVM<Quotation>
    {
        /// <summary>
        /// This field caches the command after it is first created by ViewCustomerCommand.
        /// </summary>
        DelegateCommand<Quotation> viewCustomerCommand;

        public bool EnableWorkInProgress { get; set; }

        public QuotationsVM(IEventAggregator eventService, IConfigurationManager configurationManager)
            : base(eventService)
        {

            // Each tuple pairs a predicate over (quotation, entered text) with the caption shown
            // for that filter.
            FilterActions = new List<Tuple<Func<Quotation, string, bool>, string>> {
            {Tuple.Create<Func<Quotation,string,bool>,string>((x,y)=>{
                // Empty text matches every quotation.
                if(string.IsNullOrEmpty(y))
                    return true;
                else
                {
                    int value=0;
                    // A failed parse leaves value at 0. So "12" matches serial 12, while "abc"
                    // matches only serial 0.
                    int.TryParse(y,out value);
                    return x.Document.Serial == value;
                }} ,"Quotation No") },
            {Tuple.Create<Func<Quotation,string,bool>,string>((x,y)=>x.CustomerName.TextFilter(y),"Customer") },
        };

            // Lists every quotation whose status is not Canceled.
            query = DocumentStatusQuery.GenerateNot(QuotationStatus.Canceled);

            // Reads the Quotation section's WorkInProgressAutoFill setting.
            EnableWorkInProgress = configurationManager.Set<CRMConfiguration>().Get(x => x.Quotation.WorkInProgressAutoFill);
            if (EnableWorkInProgress)
            {
                // Reads the named dynamic property as a string and applies the same TextFilter
                // used for customer names.
                FilterActions.Add(Tuple.Create<Func<Quotation, string, bool>, string>((x, y) => x.Dynamic.GetProperty<string>("WorkInProgressDocument").TextFilter(y), "Service"));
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

            // The menu is requested only for a real item in View mode, after the base selection
            // handling runs.
            if (item != null && Mode == DisplayMode.View)
            {
                UriQuery query = new UriQuery();
                query.Add("id", item.Id.ToString());
                NavigationService.RequestContextualMenu(typeof(QuotationActionV), query);
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // The action menu is removed on every navigation away.
            base.OnNavigatedFrom(navigationContext);
            //remove action menu
            NavigationService.RemoveContextualMenu(typeof(QuotationActionV));
        }

        #region ViewCustomerCommand
        public ICommand ViewCustomerCommand
        {
            get
            {
                // The command is created once and reused by every binding.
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
        /// Returns false for a null item or for a missing CustomerId.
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
