using Grassland.Declarative;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace GarbeZo.Applications
{
    /// <summary>
    /// One purchase order line in the lines editor. A code typed into Item raises ItemChanged so
    /// the lines view model looks it up; while the lookup writes the line, SystemSet is false and
    /// no ItemChanged is raised.
    /// </summary>
    [QuickPropertyChanged]
    public class PurchaseOrderLineVM : NotificationObject, IWithSerialEnter
    {
        public PurchaseOrderLine Model
        {
            get;
            private set;
        }

        public event Action<PurchaseOrderLineVM> ItemChanged;

        public PurchaseOrderLineVM(PurchaseOrderLine line)
        {
            this.Model = line;
            this.SystemSet = true;
            Model.PropertyChanged += PurchaseOrderLineVM_PropertyChanged;
        }

        void PurchaseOrderLineVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Item" && SystemSet && ItemChanged != null)
            {
                ItemChanged(this);
            }
            if (e.PropertyName == "Quantity")
            {
                RefreshSerialRequirement();
            }
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// True while the line's code is being looked up.
        /// </summary>
        [RaiseChanged]
        public bool IsBusy { get; set; }

        /// <summary>
        /// False while the lookup writes the line, so its own writes to Item start no lookup.
        /// </summary>
        public bool SystemSet { get; set; }

        [RaiseChanged]
        public bool SerialTracking { get; set; }

        private bool serialEntered;

        public bool SerialEntered
        {
            get { return serialEntered; }
            set
            {
                serialEntered = value;
                this.RaisePropertyChanged(() => SerialEntered);
                this.RaisePropertyChanged(() => SerialRequired);
            }
        }

        public bool SerialRequired
        {
            get { return !SerialEntered; }
        }

        public IDynamic DynamicStorage
        {
            get { return Model == null ? null : Model.Dynamic; }
        }

        public int SerialQuantityRequired
        {
            get { return Model == null ? 0 : (int)(Model.Quantity ?? 0); }
        }

        /// <summary>
        /// Serials count as entered when the "Serials" list holds as many as the truncated
        /// quantity, or, with no list, when the quantity is zero.
        /// </summary>
        public void RefreshSerialRequirement()
        {
            var serials = Model.Dynamic.GetProperty<List<string>>("Serials");
            if (serials != null)
            {
                this.SerialEntered = (int)Model.Quantity.GetValueOrDefault() == serials.Count;
            }
            else
            {
                this.SerialEntered = Model.Quantity.GetValueOrDefault() == 0;
            }
        }

        public int ProductId
        {
            get { return Model != null && Model.ProductId.HasValue ? Model.ProductId.Value : 0; }
        }
    }
}
