/*
 * Code-behind for the online resources tab, which only loads its XAML.
 */
using Microsoft.Practices.Unity;
using System.Windows;

namespace Grassland.Tabs
{
    public partial class OnlineResourcesRG
    {
        public OnlineResourcesRG()
        {
            InitializeComponent();
        }
    }
}
