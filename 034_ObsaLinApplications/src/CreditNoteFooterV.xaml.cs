using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for CreditNoteFooterV.xaml
    /// </summary>
    public partial class CreditNoteFooterV : UserControl
    {
        /// <summary>
        /// Only loads the XAML; this footer has no logic of its own here.
        /// </summary>
        public CreditNoteFooterV()
        {
            InitializeComponent();
        }
    }
}
