/*
 * Hosts the asynchronous credit note list. The view model passed in becomes the DataContext right
 * after InitializeComponent, so the XAML bindings resolve against it.
 */
#region Using Directives

using System.Windows.Controls;

#endregion

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for CreditNotesAsyncV.xaml
    /// </summary>
    public partial class CreditNotesAsyncV : UserControl
    {
        #region Constructors

        public CreditNotesAsyncV(CreditNotesAsyncVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }

        #endregion

    }
}
