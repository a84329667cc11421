/*
 * Wraps one WorkOrderLine domain line in a child-line view model whose property-change
 * notifications are handled through the QuickPropertyChanged attribute and the amendment
 * interface.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.MRP.Common;
using System;

namespace Grassland.MRP.Applications
{
    [QuickPropertyChanged]
    public class WorkOrderLineVM : ChildLineVM<Grassland.Enterprise.Domain.WorkOrderLine>, Grassland.Declarative.INotifyPropertyChangedAmendment
    {
        public WorkOrderLineVM(Grassland.Enterprise.Domain.WorkOrderLine line)
            : base(line)
        { }

        #region Functions
        /// <summary>
        /// Forwards a changed property name to RaisePropertyChanged so bound views refresh.
        /// </summary>
        public virtual void OnPropertyChanged(String propertyName)
        {
            this.RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// Explicit interface member: the event argument goes to NotifyHelper.RaiseArgEvent with
        /// this object as sender.
        /// </summary>
        void Grassland.Declarative.INotifyPropertyChangedAmendment.NotifyPropertyChanged(System.ComponentModel.PropertyChangedEventArgs arg)
        {
            NotifyHelper.RaiseArgEvent((INotifyPropertyChangedAmendment)this, arg);
        }
        #endregion
    }
}
