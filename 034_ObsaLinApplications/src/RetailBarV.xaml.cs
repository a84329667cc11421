/*
 * Supplies the Retail section of an outlook-style navigation bar: the view gives the header text
 * and a cash-register icon, and its view model lists the retail menu entries. When an entry is
 * chosen, MenuNavigate maps its key to a navigation request through the inherited navigation
 * service, sometimes followed by rearranging panes. For today's settlement it instead raises an
 * interaction document through the injected interaction service.
 */
using System;
using System.Collections.Generic;
using Grassland.Infrastructure;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Unity;
using Grassland.Applications;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Navigation;
using Grassland.Enterprise.Domain;

namespace ObsaLin.Applications
{
    public partial class RetailBarV : UserControl, IOdysseyOutlookBarSectionMetadata
    {

        /// <summary>
        /// Created empty, initialised in the constructor and returned as the section icon.
        /// </summary>
        BitmapImage logo = new BitmapImage();

        public RetailBarV(RetailBarVM vm)
        {
            InitializeComponent();
            // The view model is injected through the constructor and becomes the binding source.
            this.DataContext = vm;

            // BitmapImage properties such as UriSource only take effect when set between BeginInit
            // and EndInit.
            logo.BeginInit();
            logo.UriSource =
                new Uri("pack://application:,,,/ObsaLin.Applications;component/Images/32/cash_register.png");
            logo.EndInit();
        }

        #region IOdysseyOutlookBarSectionMetadata Members

        public int SortOrder { get; set; }

        public string Header
        {
            get { return "Retail"; }
        }

        public System.Windows.Media.ImageSource Icon
        {
            get { return logo; }
        }

        public object RetailBarVM { get; set; }
        #endregion
    }

    public class RetailBarVM : MenuItemVM
    {
        public RetailBarVM()
        {
            // Each entry pairs the key that MenuNavigate switches on with its display text; the
            // entry with an empty key matches no case, so choosing it does nothing.
            Items = new List<StandardMenu>()
            {
                new StandardMenu("SalesRegister","Sales Register"),
                new StandardMenu("TodaySales","Today Sales"),
                new StandardMenu("YesterdaySales","Yesterday Sales"),
                new StandardMenu("ViewSales","View Sales"),
                new StandardMenu("",""),
                new StandardMenu("TodaySettlement","Today Settlement"),
                new StandardMenu("SettlementReport","Settlement Report"),
            };

        }

        protected override void MenuNavigate(string menu)
        {
            // Built for every key but only sent with SettlementReport, where it carries the key
            // under documentType.
            var parameters = new UriQuery();
            parameters.Add("documentType", menu);

            switch (menu)
            {
                case "SalesRegister":
                    NavigationService.RequestNavigate(typeof(SalesRegisterV));
                    break;
                case "TodaySales":
                    // SalesV receives a flag key ("today" here, "yesterday" below) rather than
                    // dates, and the pane is then arranged with MaxDown.
                    var query = new UriQuery();
                    query.Add("today", "today");
                    NavigationService.RequestNavigateData(typeof(SalesV), DisplayMode.View, query);
                    NavigationService.ArrangeView(PaneView.MaxDown);
                    break;
                case "YesterdaySales":
                    var x = new UriQuery();
                    x.Add("yesterday", "yesterday");
                    NavigationService.RequestNavigateData(typeof(SalesV), DisplayMode.View, x);
                    NavigationService.ArrangeView(PaneView.MaxDown);
                    break;
                case "ViewSales":                                       
                    NavigationService.RequestNavigateData(typeof(RetailSalesAsyncV), DisplayMode.View, null);
                    NavigationService.ArrangeView(PaneView.MaxDown);
                    break;
                case "TodaySettlement" :
                    issueTodaySettlementReport();
                    break;
                case "SettlementReport":
                    NavigationService.RequestNavigateAction(typeof(GenericReportGeneratorV), parameters);
                    break;
            }
        }

        /// <summary>
        /// Set by the Unity container through property injection; only issueTodaySettlementReport
        /// uses it.
        /// </summary>
        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }
        void issueTodaySettlementReport()
        {
            var document = new InteractionDocument();
            document.Parameters.DocumentName = "Today Settlement";
            document.Parameters.DocumentType = "SettlementReport";
            // The label is "Today" followed by the current culture's short date.
            document.Parameters.Data.DateRange = string.Format("{0} {1:d}", "Today", DateTime.Today);
            document.Parameters.Data.Start = DateTime.Today;
            // End is the next midnight, so the range spans the whole current day, from midnight to
            // midnight.
            document.Parameters.Data.End = DateTime.Today.AddDays(1);
            
            InteractionService.Raise(document);
        }
    }


}
