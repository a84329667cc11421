using System.Windows.Controls;

namespace FileOrganizer.Applications
{
    public partial class ClientSetupV : UserControl
    {
        public ClientSetupV()
        {
            InitializeComponent();
        }
    }
}
