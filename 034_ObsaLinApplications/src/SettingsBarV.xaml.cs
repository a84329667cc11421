/*
 * Outlook-bar section view for settings: the constructor builds the XAML tree, binds the injected
 * settings view model as DataContext and loads a wrench icon into one BitmapImage. Icon returns
 * that same image on each call, and Header is a constant caption.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Unity;

namespace ObsaLin.Applications
{
	/// <summary>
	/// Interaction logic for SettingsBarV.xaml
	/// </summary>
	public partial class SettingsBarV : UserControl, Grassland.Infrastructure.IOdysseyOutlookBarSectionMetadata
	{
        BitmapImage logo = new BitmapImage();

        public SettingsBarV(SettingsBarVM vm)
        {
            this.InitializeComponent();
            this.DataContext = vm;

            // UriSource is set between BeginInit and EndInit because a BitmapImage throws if its
            // properties change after EndInit.
            logo.BeginInit();
            // The pack URI points at a resource in the ObsaLin.Applications assembly; a wrong
            // path fails when the image loads.
            logo.UriSource = new Uri("pack://application:,,,/ObsaLin.Applications;component/Images/32/wrench.png");
            logo.EndInit();
        }

        /// <summary>
        /// Nothing in this class sets SortOrder, so it stays 0 unless a caller assigns it.
        /// </summary>
        public int SortOrder { get; set; }

        public string Header
        {
            get { return "Settings"; }
        }

        public ImageSource Icon
        {
            get { return logo; }
        }
	}
}
