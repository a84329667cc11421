using Grassland.Declarative;
using System.ComponentModel;
namespace FileOrganizer.Applications
{
    partial class SettingsModel
    {
        #region notify: Id
        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(PropertyChangedEventArgs arg0)
        {
            NotifyHelper.RaiseArgEvent(this, arg0);
        }
        #endregion
    }

    partial class GroupSettingModel
    {
        #region notify: Id
        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(PropertyChangedEventArgs arg0)
        {
            NotifyHelper.RaiseArgEvent(this, arg0);
        }
        #endregion
    }
}
