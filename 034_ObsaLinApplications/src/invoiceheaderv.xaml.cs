/*
 * Code-behind for a WPF user control with no logic of its own; its constructor only loads the
 * control's XAML layout.
 */
using Grassland.Dynamics.Controls;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    public partial class InvoiceHeaderV : UserControl
    {
        #region "初始化"

        public InvoiceHeaderV()
        {
            this.InitializeComponent();
        }

        #endregion
    }
}
