using Grassland.Infrastructure;
using Grassland.Applications;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for DashboardBarV.xaml
    /// </summary>
    public partial class DashboardBarV : IOdysseyOutlookBarSectionMetadata
    {
        /// <summary>
        /// Outlook-bar section metadata: the header text and the icon shown for this section.
        /// </summary>
        BitmapImage logo;

        public int SortOrder { get; set; }

        public string Header
        {
            get { return "Dashboard"; }
        }

        public DashboardBarV(DashboardBarVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
            // The image is built inside BeginInit and EndInit so the UriSource is set before it
            // loads. The pack URI points to a resource inside the ObsaLin.Applications
            // assembly.
            logo = new BitmapImage();
            logo.BeginInit();
            logo.UriSource = new Uri("pack://application:,,,/ObsaLin.Applications;component/Images/32/chart_bar.png");
            logo.EndInit();
        }

        public ImageSource Icon
        {
            get { return logo; }
        }

    }
}
