/*
 * Code-behind for the dashboard view, plus a class of fixed sample values. The view receives its
 * DashboardVM in the constructor, makes it the DataContext, and calls Start on it when the control
 * raises Loaded. DashboardVSample returns constant data: five chart points, five product and value
 * pairs, and fixed Total and Average.
 */
using Grassland.Infrastructure;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for DashboardV.xaml
    /// </summary>
    public partial class DashboardV : UserControl
    {
        /// <summary>
        /// DataContext must be set before Loaded fires, because the handler reads the view model
        /// back from it.
        /// </summary>
        public DashboardV(DashboardVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
            this.Loaded += DashboardV_Loaded;
        }

        /// <summary>
        /// WPF raises Loaded each time the control enters a loaded visual tree, so Start can run
        /// more than once. If DataContext has been replaced with something other than a
        /// DashboardVM, the as-cast yields null and the call throws.
        /// </summary>
        private void DashboardV_Loaded(object sender, RoutedEventArgs e)
        {
            (this.DataContext as DashboardVM).Start();
        }

        private void DateTimeFilterV_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Tuple<DateTime?, DateTime?>> e)
        {
        }
    }

    public class DashboardVSample
    {
        /// <summary>
        /// Returns a new DateTimeFilterVM on every read.
        /// </summary>
        public DateTimeFilterVM DateTimeFilter { get { return new DateTimeFilterVM(); } }
        public List<DashboardChartDataPoint> Sales
        {
            get
            {
                // A new list is built on every read, so callers never share or mutate one
                // instance.
                var list = new List<DashboardChartDataPoint>
                {
                    new DashboardChartDataPoint("January", 10, 80, -10, 30),
                    new DashboardChartDataPoint("February", 33, 20, -20, 60),
                    new DashboardChartDataPoint("March", 63, 12, -12, 50),
                    new DashboardChartDataPoint("April", 23, 10, -8, 21),
                    new DashboardChartDataPoint("May", 88, 16, -3, 13)
                };
                return list;
            }
        }

        public List<Tuple<string, double>> SalesProduct
        {
            get
            {
                var list = new List<Tuple<string, double>>
                {
                    new Tuple<string, double>("Product 1", 45),
                    new Tuple<string, double>("Product 2", 33),
                    new Tuple<string, double>("Product A", 63),
                    new Tuple<string, double>("Product B", 23),
                    new Tuple<string, double>("Product C", 88)
                };
                return list;
            }
        }

        /// <summary>
        /// Constant values of 1000 and 100; they are never null despite the nullable type.
        /// </summary>
        public decimal? Total { get { return 1000; } }
        public decimal? Average { get { return 100; } }
    }
}
