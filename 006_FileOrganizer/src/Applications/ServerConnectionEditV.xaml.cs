using System.Windows.Controls;

namespace FileOrganizer.Applications
{
    public partial class ServerConnectionEditV : UserControl
    {
        public ServerConnectionEditV()
        {
            InitializeComponent();
        }
    }
}
