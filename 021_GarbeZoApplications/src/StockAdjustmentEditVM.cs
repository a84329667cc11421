/*
 * Edits a Stock record by cost or by quantity, and logs each change as a StockTransaction. The
 * user enters the new value, and saving stores the difference from the old value in the
 * transaction. The updated stock is then submitted, followed by the transaction.
 */
using System;
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System.ComponentModel.DataAnnotations;

namespace GarbeZo.Applications
{
    [QuickPropertyChanged]
    public class StockAdjustmentEditVM : GrasslandEditVM<Stock>, INotifyPropertyChangedAmendment
    {
        [Dependency]
        public IServiceBase<StockTransaction> StockTransactions { get; set; }

        public StockAdjustmentEditVM()
        {
            // includes holds the two names "Product" and "Serials".
            includes = "Product,Serials".Split(new char[] { ',' });
        }

        [RaiseChanged]
        [UIHint("Radio")]
        public StockAdjustmentType AdjustmentType { get; set; }

        public double NewQuantity { get; set; }

        [UIHint("StringFormat", null, "Format", "F4")]
        public decimal NewUnitCost { get; set; }

        [RaiseChanged]
        public string NewSerial { get; set; }

        [DataType(DataType.MultilineText)]
        public string Remark { get; set; }

        public virtual void OnPropertyChanged(string propertyName) { this.RaisePropertyChanged(propertyName); }
        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args) { NotifyHelper.RaiseArgEvent(this, args); }

        /// <summary>
        /// The transaction copies the stock's identifiers first. The deltas are computed before the
        /// model is overwritten, because they subtract the old value. Cost example: UnitCost 5.00
        /// changed to 5.25 logs UnitCost 0.25 with the current quantity. Quantity example: 10
        /// changed to 8 logs Quantity -2 with the current unit cost.
        /// </summary>
        protected override Stock saving(Stock model)
        {
            StockTransaction transaction = new StockTransaction
            {
                ProductId = model.ProductId,
                Unit = model.Unit,
                Remark = this.Remark,
                TransactionType = AdjustmentType == StockAdjustmentType.Cost ? StockTransactionType.CostAdjustment : StockTransactionType.QuantityAdjustment,
                StockId = model.Id,
                StoreId = model.StoreId,
                StockStateId = model.StockStateId,
            };

            switch (AdjustmentType)
            {
                case StockAdjustmentType.Cost:

                    transaction.UnitCost = NewUnitCost - model.UnitCost;
                    transaction.Quantity = model.Quantity;

                    model.UnitCost = NewUnitCost;

                    break;
                case StockAdjustmentType.Quantity:

                    transaction.Quantity = NewQuantity - model.Quantity;
                    transaction.UnitCost = model.UnitCost;

                    model.Quantity = NewQuantity;

                    break;
            }

            // Model is set to the result of Submit, but the method returns the model it was given.
            // The transaction is submitted only after the stock submit returns.
            this.Model = Service.Submit(model);

            StockTransactions.Submit(transaction);//Log

            return model;
        }

        public bool ShowSerial { get; set; }

        protected override void onModelChanged(Stock model)
        {
            base.onModelChanged(model);
        }
    }

    /// <summary>
    /// Cost is the zero value, so a new view model starts with AdjustmentType set to Cost.
    /// </summary>
    public enum StockAdjustmentType
    {
        Cost = 0,//UnitCost only
        Quantity = 1//Quantity only
    }
}
