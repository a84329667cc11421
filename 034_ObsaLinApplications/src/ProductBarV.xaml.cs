/*
 * Outlook-bar section for products, built the same way as the invoice section. It binds
 * ProductBarVM as data context, reports a fixed "Product" header and a settable SortOrder, and
 * serves an icon loaded once from an embedded pack resource in the constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Grassland.Infrastructure;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for ProductBarV.xaml
    /// </summary>
    public partial class ProductBarV : UserControl, IOdysseyOutlookBarSectionMetadata
    {
        BitmapImage logo = new BitmapImage();
        public ProductBarV(ProductBarVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
            
            logo.BeginInit();
            logo.UriSource = new Uri("pack://application:,,,/ObsaLin.Applications;component/Images/32/bricks.png");
            logo.EndInit();
        }

        #region IOdysseyOutlookBarSectionMetadata
        public int SortOrder { get; set; }

        public string Header
        {
            get { return "Product"; }
        }

        public ImageSource Icon
        {
            get { return logo; }
        }

        #endregion
    }
}
