using Grassland.Infrastructure;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows;
using System;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for PaymentBarV.xaml
    /// </summary>
    public partial class PaymentBarV : UserControl, IOdysseyOutlookBarSectionMetadata
    {
        BitmapImage logo = new BitmapImage();
        /// <summary>
        /// The icon is loaded from a pack URI inside this assembly, so the image must be built into
        /// ObsaLin.Applications under Images/32.
        /// </summary>
        public PaymentBarV(PaymentBarVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
            logo.BeginInit();
            logo.UriSource = new Uri("pack://application:,,,/ObsaLin.Applications;component/Images/32/doc_forestgreen.png");
            logo.EndInit();
        }

        /// <summary>
        /// The header and icon satisfy IOdysseyOutlookBarSectionMetadata for the outlook bar
        /// section.
        /// </summary>
        public int SortOrder { get; set; }

        public string Header
        {
            get { return "Receipt"; }
        }

        public System.Windows.Media.ImageSource Icon
        {
            get { return logo; }
        }
    }
}
