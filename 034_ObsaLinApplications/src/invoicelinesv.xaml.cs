/*
 * Code-behind for a WPF user control whose constructor only builds the layout declared in its
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Grassland.Dynamics.Controls;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace ObsaLin.Applications
{
    public partial class InvoiceLinesV : UserControl
    {
        public InvoiceLinesV()
        {
            this.InitializeComponent();
        }
    }
}
