/*
 * Navigation bar section for the start page. The constructor binds StartHereMenuVM as DataContext
 * and loads a 32-pixel tiles image. Through IOdysseyOutlookBarSectionMetadata the section reports
 * the fixed header Start Here, that image and a settable sort order.
 */
#region Using Directives

using Grassland.Infrastructure;
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

#endregion

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for StartHereBarV.xaml
    /// </summary>
    public partial class StartHereBarV : UserControl, IOdysseyOutlookBarSectionMetadata
    {
        #region Fields

        /// <summary>
        /// Created here and initialized once in the constructor; Icon hands out this same instance.
        /// </summary>
        BitmapImage logo = new BitmapImage();

        #endregion

        #region Constructors

        public StartHereBarV(StartHereMenuVM vm)
        {
            InitializeComponent();

            this.DataContext = vm;

            // show us the horizontal, large image for the outlook nav bar
            logo.BeginInit();
            logo.UriSource = new Uri("pack://application:,,,/ObsaLin.Applications;component/Images/32/large_tiles.png");
            logo.EndInit();

        }

        #endregion

        #region IOdysseyOutlookBarSectionMetadata Members

        #region IHeaderMetadata Members

        public string Header
        {
            get
            {
                return "Start Here";
            }
        }

        #endregion

        #region IIconMetadata Members

        public ImageSource Icon
        {
            get
            {
                return logo;
            }
        }

        #endregion

        #region ISortOrderMetadata Members

        /// <summary>
        /// Defaults to 0 and is never set in this class.
        /// </summary>
        public int SortOrder
        {
            set;
            get;
        }

        #endregion

        #endregion
    }
}
