/*
 * Code-behind for a ribbon contextual tab group; the constructor only loads the content defined in
 * its XAML.
 */
using System.Windows.Controls.Ribbon;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for DeliveryNoteContextualTabV.xaml
    /// </summary>
    public partial class DeliveryNoteContextualTabV : RibbonContextualTabGroup
    {
        public DeliveryNoteContextualTabV()
        {
            InitializeComponent();
        }
    }
}
