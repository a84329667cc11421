using System.Windows.Controls;

namespace Velvolor.Enterprise.Applications
{
    public partial class ActionWindowV : UserControl
    {
        public ActionWindowV()
        {
            // Named parts like dialogWindow stay null until this call.
            InitializeComponent();
        }
    }
}
