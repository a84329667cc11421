using Grassland.Declarative;
using System.ComponentModel;
using System.Windows.Input;

namespace FileOrganizer.Applications
{
    partial class PortalShortcutVM
    {
        #region Commands

        internal ICommand dropCommand;
        public ICommand DropCommand
        {
            get
            {
                if (dropCommand == null)
                {
                    dropCommand = CommandAmender<PortalShortcutVM>.Initialize(this, "DropCommand");
                }

                return dropCommand;
            }
            set { dropCommand = value; }
        }

        internal ICommand selectCommand;
        public ICommand SelectCommand
        {
            get
            {
                if (selectCommand == null)
                {
                    selectCommand = CommandAmender<PortalShortcutVM>.Initialize(this, "SelectCommand");
                }

                return selectCommand;
            }
            set { selectCommand = value; }
        }

        #endregion

        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(PropertyChangedEventArgs arg0)
        {
            NotifyHelper.RaiseArgEvent(this, arg0);
        }
    }
}
