/*
 * Exposes a Product for inventory input together with a fixed lookup that labels each ProductType
 * for a choice list, separating untracked service items from stock-tracked physical ones.
 */
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Prism.ViewModel;
using System.Collections.Generic;

namespace Grassland.Enterprise.Applications
{
    public class BasicInventoryInputVM : NotificationObject
    {
        private Product model;
        private Dictionary<ProductType, string> stockTypeList;

        public Product Model
        {
            get
            {
                return model;
            }
            set
            {
                model = value;
                RaisePropertyChanged(() => Model);
            }
        }
        public Dictionary<ProductType, string> StockTypeList
        {
            get
            {
                // Built on first read and cached, so every later read returns the same two-entry
                // dictionary; there is no setter.
                return stockTypeList ?? (stockTypeList = new Dictionary<ProductType, string>()
                {
                    { ProductType.Service, "No Stock Tracking" },
                    { ProductType.Physical, "Stock Tracking" }
                }
                );
            }
        }
    }
}
