using Velvolor.Applications;
using Velvolor.Controls;
using Velvolor.Declarative;
using Velvolor.Domain;
using Velvolor.Enterprise.Domain;
using Velvolor.Enterprise.Utilities;
using Velvolor.Foundation;
using Velvolor.Infrastructure;
using Velvolor.MRP.Common;
using System;

namespace Velvolor.MRP.Applications
{
    [QuickPropertyChanged]
    public class WorkOrderLineVM : ChildLineVM<Velvolor.Enterprise.Domain.WorkOrderLine>, Velvolor.Declarative.INotifyPropertyChangedAmendment
    {
        public WorkOrderLineVM(Velvolor.Enterprise.Domain.WorkOrderLine line)
            : base(line)
        { }

        #region Functions
        /// <summary>
        /// Virtual, so a derived line view model can intercept every raised property name before it
        /// reaches RaisePropertyChanged.
        /// </summary>
        public virtual void OnPropertyChanged(String propertyName)
        {
            this.RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// Implemented explicitly, so it is reachable only through an
        /// INotifyPropertyChangedAmendment reference.
        /// </summary>
        void Velvolor.Declarative.INotifyPropertyChangedAmendment.NotifyPropertyChanged(System.ComponentModel.PropertyChangedEventArgs arg)
        {
            NotifyHelper.RaiseArgEvent((INotifyPropertyChangedAmendment)this, arg);
        }
        #endregion
    }
}
