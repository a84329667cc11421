/*
 * Hosts a WinForms report viewer inside a WPF user control and fills it with a report definition
 * and data from the view model. The view model gets a reference to this view so it can call
 * SetUpLocalReport, which loads the report, binds its data and refreshes it.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using Grassland.Foundation;
using Microsoft.Reporting.WinForms;
using Grassland.Applications;

namespace Grassland
{
    /// <summary>
    /// Interaction logic for DocumentTemplateEditV.xaml
    /// </summary>
    public partial class DocumentTemplateEditV : UserControl
    {
        public ReportViewer ReportViewer { get; set; }
        private DocumentGenerationData result;

        public DocumentTemplateEditV(DocumentTemplateEditVM vm)
        {
            this.InitializeComponent ();

            this.DataContext = vm;
            ReportViewer = (this.formHost.Child as ReportPreview).Viewer;
            ReportViewer.ProcessingMode = ProcessingMode.Local;

            vm.View = this;
        }

        /// <summary>
        /// Gives each subreport the same named data sources as the main report, taken from the data
        /// stored by SetUpLocalReport.
        /// </summary>
        private void LocalReport_SubreportProcessing(object sender, SubreportProcessingEventArgs e)
        {            
            result.Data.ForEach(x =>
            {
                e.DataSources.Add(new ReportDataSource(x.Item1,x.Item2 ));
            });
        }

        internal void SetUpLocalReport(byte[] fileStream, DocumentGenerationData documentGenerationData)
        {
            // Stored first because RefreshReport starts report processing, and the subreport
            // handler reads this field.
            result = documentGenerationData;
            MemoryStream stream = new MemoryStream(fileStream);
            ReportViewer.LocalReport.LoadReportDefinition(stream);
            documentGenerationData.Data.ForEach(x =>
            {
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource(x.Item1, x.Item2));
            });
            ReportViewer.LocalReport.SubreportProcessing += new SubreportProcessingEventHandler(LocalReport_SubreportProcessing);
            ReportViewer.RefreshReport();
        }
    }
}
