/*
 * Ribbon group whose content comes entirely from its XAML markup; the constructor only loads that
 * markup through InitializeComponent.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using System.Windows.Controls.Ribbon;

namespace Grassland.Tabs
{
    /// <summary>
    /// AccountRG.xaml 的互動邏輯
    /// </summary>
    public partial class AccountRG : RibbonGroup
    {
        public AccountRG()
        {
            InitializeComponent();
             
        }
    }
}
