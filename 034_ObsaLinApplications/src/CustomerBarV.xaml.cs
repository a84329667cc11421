using Grassland.Infrastructure;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for CustomerBarV.xaml
    /// </summary>
    public partial class CustomerBarV : UserControl, IOdysseyOutlookBarSectionMetadata, IHeaderMetadata, IIconMetadata
    {

        BitmapImage logo = new BitmapImage();

        public CustomerBarV(CustomerBarVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
            // UriSource must be set between BeginInit and EndInit; the image is created from the
            // URI when EndInit runs.
            logo.BeginInit();
            // The pack URI loads from the ObsaLin.Applications assembly, so the image must
            // be built there as a resource.
            logo.UriSource = new Uri("pack://application:,,,/ObsaLin.Applications;component/Images/32/user_suit.png");
            logo.EndInit();
        }
        #region IHeaderMetadata Members
        public int SortOrder { get; set; }

        public string Header { get { return "Customer"; } }
        #endregion
        #region IIconMetadata Members
        public ImageSource Icon { get { return logo; } }
        #endregion

    }

}
