/*
 * A ribbon tab bound to the view model passed to its constructor. After the XAML loads, it merges
 * the tab resource dictionary and takes its style from the "rTabStyle" key; FindResource throws if
 * that key is absent.
 */
using System.Windows.Controls;

namespace Grassland
{
    /// <summary>
    /// Interaction logic for MainTabV.xaml
    /// </summary>
    public partial class MainTabV : System.Windows.Controls.Ribbon.RibbonTab
    {
        public MainTabV(MainTabVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
            System.Windows.ResourceDictionary dict = new System.Windows.ResourceDictionary();
            dict.Source = new System.Uri("/Grassland;component/RibbonTabResources.xaml", System.UriKind.Relative);
            this.Resources.MergedDictionaries.Add(dict);
            var tabStyle = this.FindResource("rTabStyle");
            this.Style = (System.Windows.Style)tabStyle;
        }
    }
}
