using System.Windows.Controls;

namespace FileOrganizer.Applications
{
    public partial class MainV : UserControl
    {
        public MainV()
        {
            InitializeComponent();
        }
    }
}
