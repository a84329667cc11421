/*
 * Hosts the report viewer that previews a report-definition template with sample data.
 * `DocumentTemplateSelectorVM` receives this view in the constructor and calls `SetUpLocalReport`
 * whenever it selects a reporting template. That method stores the data so that subreports are fed
 * the same named data sources as the main report.
 */
using System.Windows.Controls;
using Microsoft.Reporting.WinForms;
using Grassland.Foundation;
using System.IO;

namespace Grassland.Applications
{
    /// <summary>
    /// DocumentTemplateSelectorV.xaml 的交互逻辑
    /// </summary>
    public partial class DocumentTemplateSelectorV : UserControl
    {
        public ReportViewer ReportViewer { get; set; }

        public DocumentTemplateSelectorV(DocumentTemplateSelectorVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
            // The viewer comes from the `ReportPreview` control held by the WinForms host
            // `formHost`.
            this.ReportViewer = (formHost.Child as ReportPreview).Viewer;
            ReportViewer.ProcessingMode = ProcessingMode.Local;
            // The view model needs this reference before it selects any template, because its
            // `SelectedTemplate` setter calls `SetUpLocalReport`.
            vm.View = this;
        }

        DocumentGenerationData result;

        private void LocalReport_SubreportProcessing(object sender, SubreportProcessingEventArgs e)
        {
            // Every subreport gets all the data sets of the last loaded report, each matched by
            // name.
            result.Data.ForEach(x => e.DataSources.Add(new ReportDataSource(x.Item1, x.Item2)));
        }

        internal void SetUpLocalReport(byte[] fileStream, DocumentGenerationData documentGenerationData)
        {
            // This must be stored before `RefreshReport`, because subreport processing reads it
            // while the report renders.
            result = documentGenerationData;
            MemoryStream ms = new MemoryStream(fileStream);
            ReportViewer.LocalReport.LoadReportDefinition(ms);

            ReportViewer.LocalReport.DataSources.Clear();
            documentGenerationData.Data.ForEach(x => ReportViewer.LocalReport.DataSources.Add(new ReportDataSource(x.Item1, x.Item2)));
            // The handler is removed and then added, so repeated template selections leave exactly
            // one subscription.
            ReportViewer.LocalReport.SubreportProcessing -= new SubreportProcessingEventHandler(LocalReport_SubreportProcessing);
            ReportViewer.LocalReport.SubreportProcessing += new SubreportProcessingEventHandler(LocalReport_SubreportProcessing);
            ReportViewer.RefreshReport();
        }
    }
}
