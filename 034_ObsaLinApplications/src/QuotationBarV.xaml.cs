/*
 * Outlook-bar section view for quotations: the constructor builds the XAML tree, binds the
 * injected view model as DataContext and loads a fixed icon into one image, which Icon returns
 * alongside a constant Header.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace ObsaLin.Applications
{
	/// <summary>
	/// Interaction logic for QuotationBarV.xaml
	/// </summary>
	public partial class QuotationBarV : UserControl, Grassland.Infrastructure.IOdysseyOutlookBarSectionMetadata
	{
        BitmapImage logo = new BitmapImage();

        public QuotationBarV(QuotationBarVM vm)
        {
            this.InitializeComponent();
            this.DataContext = vm;

            // UriSource must be set between BeginInit and EndInit, since a BitmapImage rejects
            // property changes after EndInit; Icon then hands out this same instance on each call.
            logo.BeginInit();
            logo.UriSource = new Uri("pack://application:,,,/ObsaLin.Applications;component/Images/32/doc_aqua.png");
            logo.EndInit();
        }

        public int SortOrder { get; set; }

        public string Header
        {
            get { return "Quotation"; }
        }

        public ImageSource Icon
        {
            get { return logo; }
        }
	}
}
