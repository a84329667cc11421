using System.Windows.Controls;

namespace FileOrganizer
{
    /// <summary>
    /// A short message shown in the root dialog host.
    /// </summary>
    public partial class Notification : UserControl
    {
        public Notification()
        {
            InitializeComponent();
        }
    }
}
