/*
 * Start page view; the StartHereVM given to the constructor becomes the DataContext once
 * InitializeComponent has built the XAML.
 */
#region Using Directives

using System.Windows;
using System.Windows.Controls;

#endregion

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for StartHereV.xaml
    /// </summary>
    public partial class StartHereV : UserControl
    {
        public StartHereV(StartHereVM vm)
        {
            InitializeComponent();

            this.DataContext = vm;
        }
    }
}
