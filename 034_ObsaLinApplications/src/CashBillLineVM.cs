using System;
using System.Collections.Generic;
using System.ComponentModel;
using Grassland.Declarative;
using Grassland.Enterprise.Common;
using Grassland.Foundation;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Prism.ViewModel;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Wraps one cash bill line: a new item code on the line raises ItemChanged (the lines look the
    /// product up), a new price raises PriceChanged, a new quantity rechecks the serials.
    /// </summary>
    [QuickPropertyChanged]
    public class CashBillLineVM : NotificationObject, IWithSerialSelect, INotifyPropertyChangedAmendment
    {
        private bool serialEntered;

        public CashBillLineVM() : this(new CashBillLine())
        {
        }

        public CashBillLineVM(CashBillLine line)
        {
            this.Model = line;
            this.Model.PropertyChanged += this.model_PropertyChanged;
        }

        public CashBillLine Model { get; private set; }

        public event Action<CashBillLineVM> ItemChanged;

        public event Action<CashBillLineVM> PriceChanged;

        private void model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Item")
                this.ItemChanged?.Invoke(this);
            else if (e.PropertyName == "UnitValue")
                this.PriceChanged?.Invoke(this);
            else if (e.PropertyName == "Quantity")
                this.RefreshSerialRequirement();
        }

        [RaiseChanged]
        public bool IsBusy { get; set; }

        [RaiseChanged]
        public bool HasPriceHistory { get; set; }

        [RaiseChanged]
        public bool SerialTracking { get; set; }

        /// <summary>
        /// The stock on hand of the line's product, where inventory is processed.
        /// </summary>
        [RaiseChanged]
        public double? CurrentQuantity { get; set; }

        public bool SerialEntered
        {
            get { return this.serialEntered; }
            set
            {
                this.serialEntered = value;
                this.RaisePropertyChanged(() => this.SerialEntered);
                this.RaisePropertyChanged(() => this.SerialRequired);
            }
        }

        public IDynamic DynamicStorage
        {
            get { return this.Model.Dynamic; }
        }

        public int SerialQuantityRequired
        {
            get { return (int)this.Model.Quantity.GetValueOrDefault(); }
        }

        public Product SelectedProduct
        {
            get { return this.Model.Product; }
        }

        public bool SerialRequired
        {
            get { return !this.SerialEntered; }
        }

        /// <summary>
        /// Serials are entered when the line holds one per unit of its (whole) quantity.
        /// </summary>
        public void RefreshSerialRequirement()
        {
            var serials = this.Model.Dynamic.GetProperty<List<string>>("Serials");
            this.SerialEntered = serials != null && (int)this.Model.Quantity.GetValueOrDefault() == serials.Count;
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            this.RaisePropertyChanged(propertyName);
        }

        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(PropertyChangedEventArgs args)
        {
            NotifyHelper.RaiseArgEvent(this, args);
        }
    }

    /// <summary>
    /// The amount paid by one payment method on a cash bill; ManualEntered tells an amount the
    /// user typed from one the bill total filled in.
    /// </summary>
    [QuickPropertyChanged]
    public class CashBillPaymentVM : NotificationObject, INotifyPropertyChangedAmendment
    {
        public int PaymentMethodId { get; set; }

        public string PaymentMethod { get; set; }

        [RaiseChanged]
        public decimal UnitValue { get; set; }

        [RaiseChanged]
        public string PaymentDetail { get; set; }

        public bool ManualEntered { get; set; }

        public virtual void OnPropertyChanged(string propertyName)
        {
            this.RaisePropertyChanged(propertyName);
        }

        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(PropertyChangedEventArgs args)
        {
            NotifyHelper.RaiseArgEvent(this, args);
        }
    }
}
