/*
 * Outlook-style navigation bar section for credit notes. The constructor binds the supplied view
 * model as DataContext and loads a 32-pixel icon from the assembly's resources. Through
 * IOdysseyOutlookBarSectionMetadata the section exposes a fixed header, that icon and a settable
 * sort order.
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
    /// Interaction logic for CreditNoteBarV.xaml
    /// </summary>
    public partial class CreditNoteBarV : UserControl, IOdysseyOutlookBarSectionMetadata
    {
        #region Fields

        BitmapImage logo = new BitmapImage();

        #endregion

        #region Constructors

        public CreditNoteBarV(CreditNoteBarVM vm)
        {
            InitializeComponent();

            this.DataContext = vm;

            // A new image replaces the one from the field initializer. UriSource is set between
            // BeginInit and EndInit so it is applied as one initialization, and Icon returns this
            // instance.
            logo = new BitmapImage();
            logo.BeginInit();
            logo.UriSource = new Uri("pack://application:,,,/ObsaLin.Applications;component/Images/32/doc_orange.png");
            logo.EndInit();
        }

        #endregion

        #region IOdysseyOutlookBarSectionMetadata Members

        #region IHeaderMetadata Members

        public string Header
        {
            get
            {
                return "Credit Note";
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
        /// Stays 0 until a caller assigns it; nothing in this class sets it.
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
