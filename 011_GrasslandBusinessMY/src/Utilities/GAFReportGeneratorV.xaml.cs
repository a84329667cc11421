/*
 * Screen for exporting a GAF file for a chosen period. Navigating to it with a documentType
 * parameter sets the view's title. Its Accept command asks for a save path and builds a date-range
 * filter from DateTimeFilter. It then passes that filter to GAFService to get the data, and
 * GAFSerializer writes the data as a bar-delimited file.
 */
using Grassland.Declarative;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System;
using System.Windows;
using System.Windows.Controls;

using Grassland.Applications;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Business.MY.GST.Services;
using System.Windows.Forms;
using Grassland.Business.MY.GST.Controllers;
using System.IO;
using System.Data.SqlClient;



namespace Grassland.Business.MY.Utilities
{
    /// <summary>
    /// Interaction logic for GAFReportGeneratorV.xaml
    /// </summary>
    public partial class GAFReportGeneratorV : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// The view model is injected, so the view must be resolved from the container and not
        /// created in XAML.
        /// </summary>
        public GAFReportGeneratorV(GAFReportGeneratorVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    } 

    [AutoCommands]
    public class GAFReportGeneratorVM: NotificationObject, INavigationAware
    {
        private string viewName;

        [Dependency] 
        public GrasslandInteractionService InteractionService { get; set; }

        [Dependency]
        public GAFService GAFService { get; set; }

        public GAFReportGeneratorVM()
        {
            DateTimeFilter = new DateTimeFilterVM();
        } 

        public string ViewName
        {
            get
            {
                return viewName;
            }

            set
            {
                viewName = value;
                RaisePropertyChanged(() => ViewName);
            }
        }

        public DateTimeFilterVM DateTimeFilter { get; set; }

        /// <summary>
        /// The value is fixed at false; the export runs on the calling thread and raises no busy
        /// notification.
        /// </summary>
        public bool IsBusy
        {
            get { return false; }
        } 

        [AutoCommand]
        private void Accept()
        {
            var dialog = new SaveFileDialog();
            // Both dates are cut to minutes and BETWEEN includes both ends, so documents dated
            // exactly at ToDate are exported.
            string filter = String.Format("(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}')",
                DateTimeFilter.FromDate,
                DateTimeFilter.ToDate);

            dialog.Filter = "GAF files (*.gaf)|*.gaf|All files (*.*)|*.*";
            dialog.FilterIndex = 1;
            dialog.RestoreDirectory = true;
            // The default name is the view title followed by a timestamp. In that timestamp, hh is
            // the hour on a 12-hour clock with no AM or PM marker.
            dialog.FileName = ViewName + " " + DateTime.Now.ToString("yyyyMMddhhmm");

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // Any existing file at the chosen path is removed first, so the serializer starts
                // from an empty file.
                if (File.Exists(dialog.FileName))
                {
                    File.Delete(dialog.FileName);
                }

                GAFSerializer serializer = new GAFSerializer();
                serializer.WriteBarDelimitedFile(GAFService.GetContainer(filter), dialog.FileName);
            }
        } 

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning false makes Prism create a new instance of this view for each navigation
            // request, not reuse an open one.
            return false;
        }

        private string documentType { get; set; }

        private string documentName { get; set; }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // A null context leaves the title and document type as they were.
            if (navigationContext == null)
            {
                return;
            }

            var type = navigationContext.Parameters["documentType"];

            // If the parameter is missing or empty, the view keeps its earlier title, which is
            // null on a new instance.
            if (!string.IsNullOrEmpty(type))
            {
                this.documentType = type;
                this.documentName = type.ToSeparatedWords();
                // ViewName both titles the view and begins the default file name in Accept.
                this.ViewName = documentName;
            }
        }
    }
}
