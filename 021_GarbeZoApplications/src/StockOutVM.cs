/*
 * View model for the stock-out form. Stock ids arrive from the id box, through
 * AddingStockRemovingList or AddCommand, or from a confirmed-stock event. Each stock is reloaded
 * with its Product and added to StocksOutList at most once. AcceptCommand hands a copy of the
 * whole list to StockService.StockOut, shows a success or error alert, and closes the form only
 * when the call returns. RejectCommand closes the form without calling the service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using Grassland.Foundation;
using GarbeZo.Services;
using Grassland.Declarative;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.Events;
using Grassland.Infrastructure.Event;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Prism.Regions;
using Grassland.Enterprise.Applications;
using GarbeZo.Common;
using ObsaLin.Common;
using Grassland.Enterprise.Common;
using System.Windows.Input;
using Microsoft.Practices.Prism.Interactivity;
using Grassland.Infrastructure.Interaction;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using System.Collections.ObjectModel;
using Grassland.Infrastructure.Navigation;
using Grassland.Applications;
using Grassland.Enterprise.Common;
using Grassland.Domain;

namespace GarbeZo.Applications
{
    public class StockOutVM : Microsoft.Practices.Prism.ViewModel.NotificationObject
    {
        [Dependency]
        public IAsyncServiceBase<Stock> Stocks { get; set; }

        [Dependency]
        public StockService Service { get; set; }

        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }
        private string stockID;
        public StockOutVM(IEventAggregator eventAggregator)
        {
            StocksOutList = new ObservableCollection<Stock>();
            // Every confirmed stock reaches stockConfirmed, and HandleEvent decides whether this
            // instance acts on it.
            eventAggregator.GetEvent<ItemConfirmEvent<Stock>>().Subscribe(stockConfirmed);
        }


        public bool HandleEvent
        {
            get
            {
                // HandleEvent takes the first active view in "ActionRegion" and is true only when
                // that view's DataContext is this instance; with no active view it is false.
                var view = this.NavigationService.DataActionManager.Regions["ActionRegion"].ActiveViews.FirstOrDefault();

                return view != null && (view as FrameworkElement).DataContext == this;
            }
        }

        private void stockConfirmed(Stock item)
        {
            if (!HandleEvent) return;

            // The stock from the event is reloaded by id with its Product, so the list holds
            // entries that have Product filled rather than the event's instance.
            var stock = Stocks.GetItem(item.Id.ToString(), "Product");

            if (stock != null)
            {
                // Duplicates are found by Id, not by reference, so confirming or scanning the same
                // stock twice leaves one entry.
                if (!StocksOutList.Any(x => x.Id == stock.Id))
                {
                    StocksOutList.Add(stock);
                }

            }
        }

        public string StockID
        {
            get { return stockID; }
            set { stockID = value; RaisePropertyChanged(()=>StockID); }
        }

        public ObservableCollection<Stock> StocksOutList { get; set; }

        private DelegateCommand addCommand;

        public ICommand AddCommand
        {
            get { return addCommand ?? (addCommand = new DelegateCommand(add, canAdd)); }
        }

        private void add()
        {
            // An empty id skips the lookup. StockID is cleared in every case, including when no
            // stock matches, so the box is empty for the next scan.
            if (!string.IsNullOrEmpty(StockID))
            {
                var stock = Stocks.GetItem(StockID, "Product");

                if (stock != null)
                {
                    if (!StocksOutList.Any(x => x.Id == stock.Id))
                    {
                        StocksOutList.Add(stock);
                    }

                }
            }
            StockID = string.Empty;
        }
        
        private bool canAdd()
        {
            return true;
        }

        public void AddingStockRemovingList(string text)
        {

           // All is true for an empty string, so an empty Return calls add, which only clears
           // StockID. Any other character, as in "12A", clears the box without a lookup.
           // char.IsNumber also accepts Unicode numeric characters other than 0 to 9.
           if(text.All(x => char.IsNumber(x))){
                 StockID =  text;
                add();
            }
            else
            {
                StockID = string.Empty;
            }
        }

        private DelegateCommand<Stock> removeCommand;

        public ICommand RemoveCommand
        {
            get { return removeCommand ?? (removeCommand = new DelegateCommand<Stock>(remove, canRemove)); }
        }

        private void remove(Stock item)
        {
            // This removes whichever instance the command parameter carries.
            StocksOutList.Remove(item);
        }

        private bool canRemove(Stock item)
        {
            // Remove is disabled while the command parameter is null.
            return item != null;
        }

        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }

        private DelegateCommand acceptCommand;

        public ICommand AcceptCommand
        {
            get { return acceptCommand ?? (acceptCommand = new DelegateCommand(accept, canAccept)); }
        }

        /// <summary>
        /// The form closes after StockOut returns. If it throws, an error alert is shown and the
        /// form stays open with the list kept. The success alert shows only when it returns.
        /// </summary>
        private void accept()
        {

            try
            {
                // ToList passes a copy to StockOut, not StocksOutList itself.
                Service.StockOut(StocksOutList.ToList());
                InteractionService.Raise(new Alert { Title = "Success 完成", Content = "Stock Out Completed. 交货完成" });

            }
            catch (Exception ex)
            {
                InteractionService.Raise(new Alert { Title = "Error", Content = "Stock Out Failed. " + ex.Message });
                return;
            }

            NavigationService.RemoveActionView(this);
        }

        private bool canAccept()
        {
            return true;
        }

        private DelegateCommand rejectCommand;

        public ICommand RejectCommand
        {
            get { return rejectCommand ?? (rejectCommand = new DelegateCommand(reject, canReject)); }
        }

        private void reject()
        {
            // Closing this way sends nothing to the service, and the collected list goes with the
            // form.
            NavigationService.RemoveActionView(this);
        }

        private bool canReject()
        {
            return true;
        }

        /// <summary>
        /// This is not an override, unlike in the edit view models, because this class derives
        /// directly from NotificationObject.
        /// </summary>
        public string ViewName
        {
            get { return "Stock Out Form"; }
        }
    }
}
