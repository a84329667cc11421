/*
 * Wraps a Product with an IsSelected flag that raises a change notification on every set, so bound
 * lists see each item's selection change.
 */
using ObsaLin.Common;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Prism.ViewModel;

namespace ObsaLin.Applications
{
    public class ItemSelectionVM : NotificationObject
    {
        public Product Model { get; set; }

        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }
    }
}
