/*
 * Builds the list of sales orders attached to an invoice. The injected search view model finds
 * candidate orders by document id. Choosing one through SelectedSalesOrder appends it to
 * AddedSalesOrders unless an order with the same Id is already there. The selection property
 * resets itself to null after each pick so it can be used again, and RemoveCommand takes an order
 * back out of the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using Grassland.Business;
using Grassland.Foundation.DTO;
using ObsaLin.Common;
using Grassland.Enterprise.Applications;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Grassland.Domain;
using AutoMapper;
using Grassland.Declarative;

namespace ObsaLin.Applications
{
    [QuickPropertyChanged]
    public class InvoiceSalesOrderSelectionVM : NotificationObject
    {
        #region Constructors

        public InvoiceSalesOrderSelectionVM()
        {
            // Created here so the setter's duplicate check and RemoveCommand have a list to work
            // on.
            AddedSalesOrders = new ObservableCollection<SalesOrder>();
        }

        #endregion

        /// <summary>
        /// Filled by Unity property injection after construction, so it is still null inside the
        /// constructor.
        /// </summary>
        [Dependency]
        public InvoiceSalesOrderSearchVM SalesOrderSearch { get; set; }

        #region Fields

        private SalesOrder selectedSalesOrder;

        #endregion

        public SalesOrder SelectedSalesOrder
        {
            get
            {
                return selectedSalesOrder;
            }
            set
            {
                // Example: picking order Id 7 adds it and clears the search text; picking Id 7
                // again adds nothing and leaves the text as typed.
                selectedSalesOrder = value;
                if (selectedSalesOrder != null && !AddedSalesOrders.Any(x => x.Id == selectedSalesOrder.Id))
                {
                    AddedSalesOrders.Add(selectedSalesOrder);
                    SelectedSalesOrderText = null;
                }
                // The field is cleared before the change notification, so bindings always read
                // back null after a pick.
                selectedSalesOrder = null;
                this.RaisePropertyChanged(() => SelectedSalesOrder);
            }
        }

        [RaiseChanged]
        public string SelectedSalesOrderText { get; set; }

        #region Implementation of INotifyPropertyChanged

        public virtual void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }

        #endregion

        #region Added Sales Orders

        public ObservableCollection<SalesOrder> AddedSalesOrders { get; set; }

        #endregion

        #region Remove Item

        private DelegateCommand<SalesOrder> removeCommand;

        public System.Windows.Input.ICommand RemoveCommand
        {
            get
            {
                // Created lazily on first read and reused afterwards.
                return removeCommand ?? (removeCommand = new DelegateCommand<SalesOrder>(remove));
            }
        }

        private void remove(SalesOrder salesOrder)
        {
            AddedSalesOrders.Remove(salesOrder);
        }

        #endregion
    }

    public class InvoiceSalesOrderSearchVM : GrasslandEntitySearchVM<SalesOrder>
    {
        #region Constructors

        public InvoiceSalesOrderSearchVM()
            : base(typeof(SalesOrderListV), typeof(SalesOrderV), null)
        {
        }

        #endregion

        #region Overrides

        protected override void query(string item)
        {
            // Empty or null search text skips the query and leaves the previous QueryCollection in
            // place.
            if (!string.IsNullOrEmpty(item))
            {
                // Returns at most 5 matches by document id and leaves out orders in Closed
                // status.
                var result = Service.Query(new QueryModel()
                {
                    PageSize = 5,
                    Type = "Document.DocumentId",
                    SearchText = item,
                    AdditionalPredicate = "it.Status != " + Grassland.Business.ESQLHelper.EnumQuery.GetFullName(SalesOrderStatus.Closed)
                });

                QueryCollection = result.List;
            }
        }

        #endregion
    }
}
