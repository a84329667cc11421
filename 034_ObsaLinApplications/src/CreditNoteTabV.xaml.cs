/*
 * Ribbon tab view for credit notes: the attribute pairs it with CreditNoteContextualTabV, and the
 * constructor loads the XAML layout, then binds it to the injected CreditNoteTabVM.
 */
using Grassland.Declarative;
using System.Windows;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for CreditNoteTabV.xaml
    /// </summary>
    [RibbonContextualAttribute(typeof(CreditNoteContextualTabV))]
    public partial class CreditNoteTabV
    {
        public CreditNoteTabV(CreditNoteTabVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
