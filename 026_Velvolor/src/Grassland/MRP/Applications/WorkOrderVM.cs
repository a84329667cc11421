/*
 * Shows a work order's details along with how much has been produced against it. The constructor
 * has the order's lines and worksheets loaded with the model. After retrieval, modelRetrieved sums
 * the confirmed worksheet quantities into QuantityProduced.
 */
namespace Grassland.MRP.Applications
{
    using Grassland.Applications;
    using Grassland.Declarative;
    using Grassland.Enterprise.Domain;
    using Microsoft.Practices.Prism;
    using System.Linq;

    [QuickPropertyChanged]
    public class WorkOrderVM : GrasslandDetailVM<WorkOrder>, INotifyPropertyChangedAmendment
    {
        public WorkOrderVM()
        {
            // WorkSheets must be loaded for the produced total.
            includes = new string[] { "WorkOrderLines", "WorkSheets" };
        }

        /// <summary>
        /// Holds 0 until modelRetrieved first sets it.
        /// </summary>
        private double quantityProduced;

        [RaiseChanged]
        public double QuantityProduced
        {
            get { return quantityProduced; }
            set { quantityProduced = value; }
        }

        protected override void modelRetrieved(UriQuery query)
        {
            // Only confirmed worksheets count, and with none the total is 0. Confirmed 10 and 5 plus
            // an unconfirmed 7 give 15.
            QuantityProduced = Model.WorkSheets
                .Where(x => x.Status == WorkSheetStatus.Confirmed)
                .Sum(x => x.Quantity);
        }

        /// <summary>
        /// Passes a property name on to RaisePropertyChanged. Because it is virtual, subclasses can
        /// intercept these notices.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName) { RaisePropertyChanged(propertyName); }
        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args) { NotifyHelper.RaiseArgEvent(this, args); }
    }
}
