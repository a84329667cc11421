using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for CreditNoteLinesV.xaml
    /// </summary>
    public partial class CreditNoteLinesV : UserControl
    {
        /// <summary>
        /// Only loads the XAML; this view has no logic of its own here.
        /// </summary>
        public CreditNoteLinesV()
        {
            InitializeComponent();
        }
    }
}
