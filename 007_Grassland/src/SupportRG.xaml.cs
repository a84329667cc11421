/*
 * Ribbon group whose content comes entirely from its XAML markup; the constructor only loads that
 * markup through InitializeComponent.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using System.Windows.Controls.Ribbon;

namespace Grassland
{
    /// <summary>
    /// SupportRG.xaml 的互動邏輯
    /// </summary>
    public partial class SupportRG : RibbonGroup
    {
        public SupportRG()
        {
            InitializeComponent();
             
        }
    }
}
