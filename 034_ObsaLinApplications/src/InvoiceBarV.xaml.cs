/*
 * Outlook-bar section for invoices. The view takes InvoiceBarVM as its data context and reports a
 * fixed "Invoice" header, a settable SortOrder and an icon decoded in the constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.Regions;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for InvoiceBarV.xaml
    /// </summary>
    public partial class InvoiceBarV : UserControl, IOdysseyOutlookBarSectionMetadata
    {
        BitmapImage logo = new BitmapImage();
        public InvoiceBarV(InvoiceBarVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
            
            // BitmapImage accepts UriSource only between BeginInit and EndInit, and EndInit
            // applies it. Icon returns this same instance every time.
            logo.BeginInit();
            logo.UriSource = new Uri("pack://application:,,,/ObsaLin.Applications;component/Images/32/doc_blue.png");
            logo.EndInit();
        }

        #region IOdysseyOutlookBarSectionMetadata
        public int SortOrder { get; set; }

        public string Header
        {
            get { return "Invoice"; }
        }

        public ImageSource Icon
        {
            get { return logo; }
        }

        #endregion
    }
}
