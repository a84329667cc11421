using System.Windows.Controls;

namespace FileOrganizer.Applications
{
    public partial class AccessRightEditV : UserControl
    {
        public AccessRightEditV()
        {
            InitializeComponent();
        }
    }
}
