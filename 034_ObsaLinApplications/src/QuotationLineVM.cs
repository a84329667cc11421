/*
 * Lets the quotation lines react to changes on one line. The view model listens to its line's own
 * change notices and turns two of them into events that carry itself, so a handler knows which
 * line changed. The parameterless constructor wraps a new, empty line.
 */
using System;
using System.ComponentModel;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Prism.ViewModel;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Wraps one quotation line: a new item code on the line raises ItemChanged (the lines look the
    /// product up), a new price raises PriceChanged.
    /// </summary>
    [QuickPropertyChanged]
    public class QuotationLineVM : NotificationObject, INotifyPropertyChangedAmendment
    {
        public QuotationLineVM() : this(new QuotationLine())
        {
        }

        public QuotationLineVM(QuotationLine line)
        {
            this.Model = line;
            this.Model.PropertyChanged += this.model_PropertyChanged;
        }

        public QuotationLine Model { get; private set; }

        public event Action<QuotationLineVM> ItemChanged;

        public event Action<QuotationLineVM> PriceChanged;

        private void model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the Item and UnitValue notices are forwarded; every other property change is
            // ignored here.
            if (e.PropertyName == "Item")
                this.ItemChanged?.Invoke(this);
            else if (e.PropertyName == "UnitValue")
                this.PriceChanged?.Invoke(this);
        }

        [RaiseChanged]
        public bool IsBusy { get; set; }

        public virtual void OnPropertyChanged(string propertyName)
        {
            this.RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// Explicit interface member: a raise that comes with ready-made event args goes through
        /// NotifyHelper.
        /// </summary>
        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(PropertyChangedEventArgs args)
        {
            NotifyHelper.RaiseArgEvent(this, args);
        }
    }
}
