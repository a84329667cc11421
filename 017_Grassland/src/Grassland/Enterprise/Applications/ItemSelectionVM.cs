/*
 * Represents one selectable product tile with its quantity, image and highlight brush; selection
 * state and brush changes are announced, while Model, Quantity and Image are plain properties
 * without notification.
 */
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Prism.ViewModel;
using System.Windows.Media.Imaging;

namespace Grassland.Enterprise.Applications
{
    public class ItemSelectionVM : NotificationObject
    {
        public ItemSelectionVM()
        {
            // The fallback brush is parsed from a hex color string once per instance.
            defaultColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)(System.Windows.Media.ColorConverter.ConvertFromString("#FF71D60B")));
        }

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

        private System.Windows.Media.Brush defaultColor;
        private System.Windows.Media.Brush selectionColor;
        public System.Windows.Media.Brush SelectionColor
        {
            get
            {
                // An unset or null selection brush yields the default, so setting null restores
                // it.
                return selectionColor ?? defaultColor;
            }
            set
            {
                selectionColor = value;
                RaisePropertyChanged(() => SelectionColor);
            }
        }

        public double Quantity { get; set; }

        public BitmapSource Image { get; set; }
    }
}
