using System.Collections.Generic;
using System.Collections.ObjectModel;
using Grassland.Enterprise.Common;
using System.Linq;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;

namespace ObsaLin.Applications
{
    /// <summary>
    /// The lines of the delivery note being edited, each wrapped with the stock on hand of its
    /// product; setting Model wraps its lines in their stored order.
    /// </summary>
    public class DeliveryNoteLinesVM : NotificationObject
    {
        private DeliveryNote model;

        [Dependency]
        public IServiceBase<Product> Products { get; set; }

        public ObservableCollection<DeliveryNoteLineVM> DeliveryNoteLines { get; private set; }

        public DeliveryNoteLine SelectedLine { get; set; }

        public DeliveryNote Model
        {
            get { return this.model; }
            set
            {
                this.model = value;
                this.DeliveryNoteLines = new ObservableCollection<DeliveryNoteLineVM>(value.DeliveryNoteLines.OrderBy(x => x.Order).Select(x => new DeliveryNoteLineVM(x)));
                this.RaisePropertyChanged(() => this.Model);
                this.RaisePropertyChanged(() => this.DeliveryNoteLines);
            }
        }
    }

    public class DeliveryNoteLineVM : NotificationObject
    {
        private double? currentQuantity;

        public DeliveryNoteLineVM(DeliveryNoteLine line)
        {
            this.Model = line;
        }

        public DeliveryNoteLine Model { get; private set; }

        public double? Quantity
        {
            get { return this.Model.Quantity; }
        }

        public double? Balance
        {
            get { return this.Model.Balance; }
        }

        public bool SerialTracking { get; set; }

        /// <summary>
        /// Serials are still wanted until the line holds one per unit of its (whole) quantity.
        /// </summary>
        public bool SerialRequired
        {
            get
            {
                var serials = this.Model.Dynamic.GetProperty<List<string>>("Serials");
                return serials == null || serials.Count != (int)this.Model.Quantity.GetValueOrDefault();
            }
        }

        /// <summary>
        /// The stock on hand of the line's product; null where it is not known (virtual products).
        /// </summary>
        public double? CurrentQuantity
        {
            get { return this.currentQuantity; }
            set
            {
                this.currentQuantity = value;
                this.RaisePropertyChanged(() => this.CurrentQuantity);
            }
        }
    }
}
