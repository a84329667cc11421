/*
 * Code-behind for the stock list view; it only loads its XAML-defined component and leaves all
 * other behaviour to the ListV base.
 */
using System.Windows;
using System.Windows.Media.Animation;

namespace GarbeZo.Applications
{
    using Grassland.Dynamics.Controls;
    using Grassland.Infrastructure;
    using Microsoft.Win32;
    using Grassland.Utilities;
    using Grassland.Applications;
    using System.Linq.Expressions;
    /// <summary>
    /// Interaction logic for StockListV.xaml
    /// </summary>
    public partial class StockListV : ListV
    {
        public StockListV()
        {
            InitializeComponent();
        }

        
    }
}
