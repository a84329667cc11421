/*
 * Wraps one goods received note line for binding and tracks whether its serial numbers are
 * complete. The constructor subscribes to the line's PropertyChanged, so a Quantity change both
 * recomputes SerialEntered and announces a new BalanceQuantity. Completeness compares the whole
 * part of Quantity with the count of the "Serials" list kept in the line's dynamic storage, and
 * SerialRequired is always the negation of SerialEntered.
 */
using Grassland.Declarative;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using GarbeZo.Common;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.ViewModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Grassland.Infrastructure;

namespace GarbeZo.Applications
{
    [QuickPropertyChanged]
    public class GoodsReceivedNoteLineVM : NotificationObject, IWithSerialEnter
    {

        public GoodsReceivedNoteLine Model
        {
            get;
            private set;
        }
        private string balanceQuantityValueFormat;

        public string BalanceQuantityValueFormat
        {
            get { return balanceQuantityValueFormat; }
        }

        /// <summary>
        /// The line must be non-null, because its PropertyChanged event is subscribed right away.
        /// </summary>
        public GoodsReceivedNoteLineVM(GoodsReceivedNoteLine line)
        {
            this.Model = line;
            Model.PropertyChanged += GoodsReceivedNoteLineVM_PropertyChanged;
        }

        void GoodsReceivedNoteLineVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Quantity affects serial completeness and the balance, so other property changes
            // are ignored.
            if (e.PropertyName == "Quantity")
            {
                RefreshSerialRequirement();
                this.RaisePropertyChanged(() => this.BalanceQuantity);
            }
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }

        [RaiseChanged]
        public bool SerialTracking { get; set; }

        private bool serialEntered;

        public bool SerialEntered
        {
            get { return serialEntered; }
            // Also raises SerialRequired, since that property is derived from this flag and has no
            // setter of its own.
            set
            {
                serialEntered = value;
                this.RaisePropertyChanged(() => SerialEntered);
                this.RaisePropertyChanged(() => SerialRequired);
            }
        }

        public bool SerialRequired
        {
            get
            {
                return !SerialEntered;
            }
        }

        public IDynamic DynamicStorage
        {
            get
            {
                return Model == null ? null : Model.Dynamic;
            }
        }
        public int SerialQuantityRequired
        {
            // Truncates the quantity, so 2.9 gives 2; a missing model or quantity gives 0.
            get { return Model == null ? 0 : (int)(Model.Quantity ?? 0); }
        }

        public void RefreshSerialRequirement()
        {
            // With a serial list present, entry is complete when the truncated quantity equals the
            // list count: quantity 3.5 and three serials gives true, quantity 4 and three serials
            // gives false.
            if (Model.Dynamic.GetProperty<List<string>>("Serials") != null)
            {
                this.SerialEntered = (int)Model.Quantity.GetValueOrDefault() == Model.Dynamic.GetProperty<List<string>>("Serials").Count;
            }
            else
            {
                // Without a serial list, nothing is left to enter only when Quantity is null or
                // zero.
                if (Model.Quantity.GetValueOrDefault() == 0)
                {
                    this.SerialEntered = true;
                }
                else
                {
                    this.SerialEntered = false;
                }
            }
        }

        public int ProductId
        {
            get { return Model != null && Model.ProductId.HasValue ? Model.ProductId.Value : 0; }
        }

        public double? BalanceQuantity
        {
            get
            {
                // Balance is purchased minus received minus this receipt's quantity, for example
                // 10 - 4 - 3 = 3; a null Quantity counts as zero, while a null purchased or
                // received quantity makes the result null.
                return (Model.PurchasedQuantity != null && Model.ReceivedQuantity != null) ? (Model.Quantity != null ? Model.PurchasedQuantity - Model.ReceivedQuantity - Model.Quantity : Model.PurchasedQuantity - Model.ReceivedQuantity) : null;
            }
        }
    }

}
