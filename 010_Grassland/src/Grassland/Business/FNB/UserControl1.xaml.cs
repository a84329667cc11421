using System.Windows;
using System.Windows.Controls;

namespace Grassland.Business.FNB
{
    /// <summary>
    /// Interaction logic for UserControl1.xaml
    /// </summary>
    public partial class UserControl1 : UserControl
    {
        /// <summary>
        /// Its XAML declares only an empty Grid, so this control renders nothing.
        /// </summary>
        public UserControl1()
        {
            InitializeComponent();
        }
    }    
}
