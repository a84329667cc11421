/*
 * View models for choosing serials for an item from a supplied list. SetModelandSelection wraps
 * each candidate in a SerialSelectionVM and preselects those found in the model's stored
 * "Serials". It also installs a text filter and a selected-first sort on the default view. Typing
 * into SerialSelect refreshes that filter. SelectSerial marks an exact match, or adds the typed
 * text as a new selected entry when UnrestrictedCheckout is configured. close stores only the
 * selected serials on the model, asks it to refresh, and then calls Closed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using Grassland.Declarative;
using Microsoft.Practices.Prism.ViewModel;
using System.Collections.ObjectModel;
using Grassland.Infrastructure;
using Microsoft.Practices.Unity;
using System.Windows.Input;
using Grassland.Enterprise.Common;
namespace Grassland.Enterprise.Applications
{
    [QuickPropertyChanged]
    public class SerialSelectVM : NotificationObject, INotifyPropertyChangedAmendment
    {
        string serialSelect;

        IWithSerialSelect model;

        private DelegateCommand closeCommand;
        private DelegateCommand selectionChangedCommand;
        private ICollectionView view;

        [RaiseChanged]
        public bool ShowSerialSelect { get; set; }
        [RaiseChanged]
        public ObservableCollection<SerialSelectionVM> Serials { get; set; }
        [RaiseChanged]
        public int SerialRequired { get; set; }
        [RaiseChanged]
        public int SerialSelected { get; set; }
        public string SerialSelect
        {
            get
            {
                return this.serialSelect;
            }
            set
            {
                this.serialSelect = value;
                RaisePropertyChanged(() => this.SerialSelect);
                // Re-runs the filter on each change of text. View reads Serials, so Serials must
                // be set before this setter runs, as SetModelandSelection does.
                this.View.Refresh();
            }
        }

        [Dependency]
        public Foundation.IConfigurationManager ConfigurationManager { get; set; }

        /// <summary>
        /// Optional callback run at the end of close; it may be null.
        /// </summary>
        public Action Closed { get; set; }

        public ICommand CloseCommand
        {
            get { return closeCommand = new DelegateCommand(close); }
        }

        void close()
        {
            // Replaces the stored list with the selected serials only. model must already be set
            // by SetModelandSelection.
            Foundation.GrasslandDynamicHelper.SetProperty(model.DynamicStorage, "Serials", this.Serials.Where(x => x.IsSelected).Select(x => x.Serial).ToList());
            ShowSerialSelect = false;
            model.RefreshSerialRequirement();
            if (this.Closed != null)
                this.Closed();
        }
        public virtual void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }

        public void SetModelandSelection(IWithSerialSelect model, List<string> serials)
        {
            this.model = model;
            this.SerialRequired = model.SerialQuantityRequired;
            // Each candidate starts unselected.
            this.Serials = new ObservableCollection<SerialSelectionVM>(serials.Select(x => new SerialSelectionVM{ Serial = x}));
            this.SerialSelect = string.Empty;
            List<string> serialsRetrieved = Foundation.GrasslandDynamicHelper.GetProperty<List<string>>(model.DynamicStorage,"Serials");
            if (serialsRetrieved != null)
                this.Serials.Where(x => serialsRetrieved.Contains(x.Serial)).ToList().ForEach(x => x.IsSelected = true);
            this.SerialSelected = this.Serials.Where(x => x.IsSelected).Count();
            // Ordinal, case-sensitive substring match; the empty search text matches every item.
            this.View.Filter = x => (x as SerialSelectionVM).Serial.Contains(this.SerialSelect);
            // Selected serials sort to the top.
            this.View.SortDescriptions.Add(new SortDescription("IsSelected", ListSortDirection.Descending));
        }

        public ICommand SelectionChangedCommand
        {
            get { return selectionChangedCommand = new DelegateCommand(selectionChanged); }
        }

        void selectionChanged()
        {
            // Recounts the selection, because toggling an item's IsSelected does not update
            // SerialSelected by itself.
            this.SerialSelected = this.Serials.Where(x => x.IsSelected).Count();
        }

        public void SelectSerial()
        {
            // Only an exact match is selected; typing "A1" marks "A1" but not "A10". Unmatched
            // text is discarded unless UnrestrictedCheckout is on.
            var serialSelection = this.Serials.FirstOrDefault(x => x.Serial == SerialSelect);
            if (serialSelection != null)
            {
                serialSelection.IsSelected = true;
            }
            else if (this.ConfigurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Serial.UnrestrictedCheckout))
                this.Serials.Add(new SerialSelectionVM {Serial = this.SerialSelect, IsSelected = true});
            // Clearing the text also resets the filter to show every item.
            this.SerialSelect = string.Empty;
            this.SerialSelected = this.Serials.Where(x => x.IsSelected).Count();
        }

        public ICollectionView View
        {
            get
            {
                // Looked up on each read, so after Serials is replaced this returns the default
                // view of the new collection.
                this.view = CollectionViewSource.GetDefaultView(this.Serials);
                return this.view;
            }
        }

        public SerialSelectVM()
        {
        }

        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(PropertyChangedEventArgs args)
        {
            NotifyHelper.RaiseArgEvent(this, args);
        }
    }

    [AutoNotifyPropertyChanged]
    public class SerialSelectionVM : INotifyPropertyChanged, INotifyPropertyChangedAmendment
    {
        /// <summary>
        /// Backing delegate for the explicitly implemented PropertyChanged event;
        /// NotifyPropertyChanged invokes it.
        /// </summary>
        private PropertyChangedEventHandler propertyChanged;

        public bool IsSelected { get; set; }

        public string Serial { get; set; }

        void INotifyPropertyChangedAmendment.OnPropertyChanged(string propertyName)
        {
            NotifyHelper.RaiseEvent(this, propertyName);
        }

        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(PropertyChangedEventArgs args)
        {
            // Copying to a local first means an unsubscribe between the null check and the call
            // cannot leave a null delegate to invoke.
            var handler = propertyChanged;
            if (handler != null)
                handler(this, args);
        }

        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add { propertyChanged += value; }
            remove { propertyChanged -= value; }
        }
    }
}
