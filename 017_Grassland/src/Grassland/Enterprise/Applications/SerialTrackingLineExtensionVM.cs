/*
 * Keeps the serial-number state of one document line: whether its product is tracked and whether
 * enough serials have been entered. SetModel links the line as IWithSerialSelect and the parent
 * document as IWithStoreSelect, then refreshes the requirement. A product change can re-run the
 * tracking decision through Controller, which is cast to SerialTrackingExtension. A store change
 * clears the entered serials. Entered serials are kept in the line's DynamicStorage under
 * "Serials". Validate passes lines that are untracked or have the full serial count.
 */
using Grassland.Applications;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Prism.ViewModel;
using System.Collections.Generic;
using Grassland.Enterprise.Domain.DTO;
using System.ComponentModel;
using Grassland.Declarative;
using System.Runtime.CompilerServices;

namespace Grassland.Enterprise.Applications
{
    [QuickPropertyChanged]
    public class SerialTrackingLineExtensionVM : NotificationObject, ILineExtension, INotifyPropertyChangedAmendment
    {
        /// <summary>
        /// Null when the parent model does not implement IWithStoreSelect.
        /// </summary>
        public IWithStoreSelect storeSelect;

        public virtual void OnPropertyChanged(string propertyName)
        {
            this.RaisePropertyChanged(propertyName);
        }

        [RaiseChanged]
        public bool SerialTracking
        {
            get
            {
                return _SerialTracking;
            }

            set
            {
                bool oldValue = this._SerialTracking;
                this._SerialTracking = value;
                NotificationAmender<SerialTrackingLineExtensionVM>.OnQuickPropertyChanged(this, "SerialTracking", oldValue, value, this._SerialTracking);
            }
        }

        bool _SerialTracking;


        /// <summary>
        /// SerialRequired is computed from this field, so it is named here to be notified together
        /// with it.
        /// </summary>
        [RaiseChanged(new string[]{"SerialRequired"})]
        public bool SerialEntered
        {
            get
            {
                return _SerialEntered;
            }

            set
            {
                bool oldValue = this._SerialEntered;
                this._SerialEntered = value;
                NotificationAmender<SerialTrackingLineExtensionVM>.OnQuickPropertyChanged(this, "SerialEntered", oldValue, value, this._SerialEntered);
            }
        }

        bool _SerialEntered;

        /// <summary>
        /// This is the negation of SerialEntered and does not check SerialTracking, so an untracked
        /// line can still report true.
        /// </summary>
        public bool SerialRequired
        {
            get
            {
                return !this._SerialEntered;
            }
        }


        public bool Validate()
        {
            // Fails only when a line is tracked and its serials are not complete.
            return SerialEntered || !SerialTracking ;
        }
        public IWithSerialSelect SerialSelect { get; set; }

        public void SetModel<TParent, TLine>(TParent model, TLine line)
        {
            SerialSelect = line as IWithSerialSelect;
            storeSelect = model as IWithStoreSelect;
            RefreshSerialRequirement();
        }

        public void RefreshSerialRequirement()
        {
            // On untracked lines SerialEntered keeps its previous value.
            if (SerialTracking)
            {
                // The count must match exactly: with 3 required, 2 or 4 stored serials give false
                // and 3 give true.
                if (SerialSelect.DynamicStorage.GetProperty<List<string>>("Serials") != null)
                    SerialEntered = SerialSelect.SerialQuantityRequired == SerialSelect.DynamicStorage.GetProperty<List<string>>("Serials").Count;
                else
                    SerialEntered = false ;

            }
        }


        #region ILineExtension 实现

        public object Controller { get; set; }

        [Unity.Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        public void LinePropertyChanged(object line, string propertyName)
        {

            // Rechecks the product on every product change while serial tracking in invoices is
            // on (or the line is already tracked), so tracking follows the new product.
            if ("ProductId" == propertyName && (SerialTracking || ConfigurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.SerialTrackingInInvoice)))
            {
                (Controller as SerialTrackingExtension).UpdateSerialTracking(this);
            }

            // Runs after every line property change, not only after ProductId changes.
            RefreshSerialRequirement();
        }

        public void ModelPropertyChanged(string propertyName)
        {
            if (propertyName == "StoreId")
            {
                verifySerial();
            }
        }

        #endregion

        private void verifySerial()
        {
            // Swaps in an empty list, so a tracked line counts as not entered again unless its
            // required quantity is 0.
            SerialSelect.DynamicStorage.SetProperty("Serials", new List<string>());
            RefreshSerialRequirement();
        }

        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(PropertyChangedEventArgs args)
        {
            NotifyHelper.RaiseArgEvent(this, args);
        }

    }


}
