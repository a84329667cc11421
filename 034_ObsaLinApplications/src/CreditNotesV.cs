/*
 * Credit note list view whose DataContext is the CreditNotesVM handed to the constructor.
 */
#region Using Directives

using System.Windows.Controls;

#endregion

namespace ObsaLin.Applications
{
    public partial class CreditNotesV : UserControl
    {
        public CreditNotesV(CreditNotesVM vm)
        {
            this.InitializeComponent();

            this.DataContext = vm;
        } 
    }
}
