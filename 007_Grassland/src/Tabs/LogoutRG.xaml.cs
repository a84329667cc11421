/*
 * Ribbon group defined entirely in XAML; the constructor only loads that markup.
 */
using Microsoft.Practices.EnterpriseLibrary.Logging;
using System.Windows.Controls.Ribbon;

namespace Grassland.Tabs
{
    /// <summary>
    /// LogoutRG.xaml 的互動邏輯
    /// </summary>
    public partial class LogoutRG : RibbonGroup
    {
        public LogoutRG()
        {
            InitializeComponent();
             
        }
    }
}
