/*
 * Code-behind for the contextual ribbon tab of credit notes; it only loads the XAML layout and
 * sets no data context.
 */
using Grassland.Declarative;
using System.Windows;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for CreditNoteContextualTabV.xaml
    /// </summary>
    public partial class CreditNoteContextualTabV
    {
        public CreditNoteContextualTabV()
        {
            InitializeComponent();
        }
    }
}
