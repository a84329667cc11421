using System.Windows.Controls;

namespace FileOrganizer.Applications
{
    public partial class NorrilorUserEditV : UserControl
    {
        public NorrilorUserEditV()
        {
            InitializeComponent();
        }
    }
}
