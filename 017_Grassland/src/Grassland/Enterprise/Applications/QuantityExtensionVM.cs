/*
 * Holds per-line stock-check state for a document line and decides when to recompute it. SetModel
 * casts the parent document and the line into three interfaces and runs a check at once. After
 * that, a product change on the line or a store change on the document repeats the check through
 * the QuantityExtension held in Controller. A quantity change is compared against the
 * CurrentQuantity already fetched. Validate passes only while HasError is false.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.Practices.Prism.ViewModel;
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Applications;
using Grassland.Domain;
using Grassland.Enterprise.Domain;

namespace Grassland.Enterprise.Applications
{
    [QuickPropertyChanged]
    public class QuantityExtensionVM : NotificationObject,ILineExtension
    {
        
        /// <summary>
        /// Set by SetModel through as casts. They are public because QuantityExtension reads
        /// storeSelect and stockChecking.
        /// </summary>
        public IWithStoreSelect storeSelect;
        public IWithStockChecking stockChecking;
        public IId documentModel;

        [RaiseChanged]
        public bool StockChecking
        {
            get;
            set;
        }
        [RaiseChanged]
        public double CurrentQuantity
        {
            get;
            set;
        }

        [RaiseChanged("NoError")]
        public bool HasError { get; set; }
        /// <summary>
        /// Derived from HasError, so it has no setter.
        /// </summary>
        public bool NoError{get{return !HasError;} }

        [RaiseChanged]
        public bool StoreEntered
        {
            get;
            set;
        }


        [RaiseChanged]
        public string Message
        {
            get;
            set;
        }

        [RaiseChanged]
        public bool StoreRequired
        {
            get;
            set;
        }
        public virtual void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }
        public void SetModel<TParent,TLine>(TParent model,TLine line)
        {
            storeSelect = model as IWithStoreSelect;
            stockChecking = line as IWithStockChecking;
            documentModel = model as IId;
            updateStockQuantity();
        }

        public object Controller { get; set; }

        public bool Validate()
        {
            return NoError;
        }

        public void LinePropertyChanged (object line, string propertyName)
        {
            // nameof yields only the last member name, e.g. "ProductId", so any property with that
            // name triggers a recheck.
            if (propertyName == nameof(stockChecking.StockCheckingLine.ProductId))
            {
                updateStockQuantity();
            }
            else if (propertyName == nameof(stockChecking.StockCheckingLine.Quantity))
            {
                // For a document that already has an Id, quantity edits skip the check, clear the
                // error and show a message instead.
                if (documentModel.Id != 0)
                {
                    HasError = false;
                    Message = "Please update stock manually";
                    return;
                }
                // While HasError is set, quantity edits return here. An existing error is
                // recomputed only by a product or store change.
                if (HasError) return;
                if (StockChecking)
                {
                    // Equal stock passes: with CurrentQuantity 7, a quantity of 7 clears the error
                    // and 8 sets "Not Enough Stock".
                    if (CurrentQuantity < (stockChecking.StockCheckingLine.Quantity ?? 0))
                    {
                        HasError = true;
                        Message = "Not Enough Stock";
                    }
                    else
                    {
                        HasError = false;
                    }
                }
            }
        }
        public void ModelPropertyChanged(string propertyName)
        {
            if (propertyName == nameof(storeSelect.StoreId))
            {
                updateStockQuantity();
            }
        }
        void updateStockQuantity()
        {
            // Without a product there is nothing to query, so the error and StoreEntered are reset
            // without calling the controller.
            if (!stockChecking.StockCheckingLine.ProductId.HasValue)
            {
                HasError = false;
                StoreEntered = false;
                return;
            }
            (Controller as QuantityExtension).UpdateStockQuantity(this);
        }
    }
}
