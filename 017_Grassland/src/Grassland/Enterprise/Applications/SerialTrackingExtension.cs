/*
 * Handles serial numbers on document lines. For a line's product, it loads the stock records,
 * limited to the document's store when one is set, and flattens all their serials into one list.
 * That list goes into the shared SerialSelectVM, which is shown in a pop-up window. When the
 * pop-up closes, the line's serial requirement is rechecked and the window is closed.
 * UpdateSerialTracking decides whether a line is tracked. Payload pairs the view type with the
 * line view-model type.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Unity;
namespace Grassland.Enterprise.Applications
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    public class SerialTrackingExtension : LineExtension
    {
        private DelegateCommand<SerialTrackingLineExtensionVM> enterSerialCommand;
        [Dependency]
        public IServiceBase<Stock> Stocks { get; set; }
        [Dependency]
        public IServiceBase<Product> Products { get; set; }

        /// <summary>
        /// This one selection view model, supplied by the constructor, is reused for every line
        /// that opens the pop-up.
        /// </summary>
        private SerialSelectVM serialSelectVM { get; set; }

        public SerialTrackingExtension(SerialSelectVM serialSelectVM)
        {
            this.serialSelectVM = serialSelectVM;
        }

        public override Tuple<Type, Type> Payload
        {
            get { return new Tuple<Type, Type>(typeof(SerialTrackingExtensionV), typeof(SerialTrackingLineExtensionVM)); }
        }

        public ICommand EnterSerialCommand
        {
            get
            {
                // The command is created on first access and the same instance is returned
                // afterwards.
                return enterSerialCommand ?? (enterSerialCommand = new DelegateCommand<SerialTrackingLineExtensionVM>(enterSerial));
            }
        }

        void enterSerial(SerialTrackingLineExtensionVM item)
        {
            List<Stock> stocks = new List<Stock>();

            // With a store set, only that store's stock for the product is used; otherwise stock
            // from every store is included.
            if (item.storeSelect.StoreId.HasValue)
                stocks = Stocks.GetCollection(string.Format("it.ProductId = {0} AND it.StoreId = {1}", item.SerialSelect.SelectedProduct.Id, item.storeSelect.StoreId), "Product", "Serials").ToList();
            else
                stocks = Stocks.GetCollection(string.Format("it.ProductId = {0}", item.SerialSelect.SelectedProduct.Id), "Product", "Serials").ToList();

            SerialTrackingSelectV vv = new SerialTrackingSelectV();
            // Serials from all matching stock records are merged, e.g. stocks holding {A, B} and
            // {C} give [A, B, C].
            serialSelectVM.SetModelandSelection(item.SerialSelect, stocks.SelectMany(x => x.Serials.Select(y => y.Serial)).ToList());
            vv.DataContext = serialSelectVM;
            // Closed is replaced on each call, so the shared view model only calls back into the
            // line that opened it last.
            serialSelectVM.Closed = () =>
                                        {
                                            item.RefreshSerialRequirement();
                                            CloseActionWindow();
                                        };
            ShowActionWindow(vv);
        }

        private void closeSelection(SerialTrackingLineExtensionVM item)
        {
            item.RefreshSerialRequirement();
            CloseActionWindow();
        }

        internal void UpdateSerialTracking(SerialTrackingLineExtensionVM serialTrackingLineExtensionVM)
        {
            if (serialTrackingLineExtensionVM.SerialSelect.SelectedProduct != null)
            {
                var lineProduct = Products.GetItemById(serialTrackingLineExtensionVM.SerialSelect.SelectedProduct.Id);

                // Both the SerialTracking and Physical flags are required; a product with only one
                // of them, or one the service does not return, is left untracked.
                if (lineProduct != null && lineProduct.Type.HasFlag(ProductType.SerialTracking) && lineProduct.Type.HasFlag(ProductType.Physical))
                {
                    serialTrackingLineExtensionVM.SerialTracking = true;
                }
                else
                {
                    serialTrackingLineExtensionVM.SerialTracking = false;
                }
            }
            else
                serialTrackingLineExtensionVM.SerialTracking = false;
        }

    }
}
