using System.ComponentModel;
using Grassland.Declarative;

namespace FileOrganizer.Applications
{
    partial class ReferenceInputVM
    {
        #region notify: Id
        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(PropertyChangedEventArgs arg0)
        {
            NotifyHelper.RaiseArgEvent(this, arg0);
        }
        #endregion
    }
}
