/*
 * Code-behind for a ribbon contextual tab group that only loads its XAML markup, so all of its
 * content and layout come from that markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Controls.Ribbon;
using Microsoft.Practices.Unity;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for InvoiceContextualTabV.xaml
    /// </summary>
    public partial class InvoiceContextualTabV : RibbonContextualTabGroup
    {
        public InvoiceContextualTabV()
        {
            InitializeComponent();
            
        }
    }
}
