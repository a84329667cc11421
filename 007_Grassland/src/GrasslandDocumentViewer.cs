using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms.Integration;
using Grassland.Applications;
using Grassland.Foundation;
using Microsoft.Reporting.WinForms;

namespace Grassland
{
    /// <summary>
    /// A window previewing a generated report (.rdl/.rdlc): the template with the data sets and
    /// parameters the document generator prepared.
    /// </summary>
    public class GrasslandDocumentViewer : Window
    {
        private readonly ReportPreview preview = new ReportPreview();
        private DocumentGenerationData generationData;

        public GrasslandDocumentViewer()
        {
            Width = 900;
            Height = 700;
            Content = new WindowsFormsHost { Child = preview };
            preview.Viewer.ProcessingMode = ProcessingMode.Local;
            preview.Viewer.LocalReport.SubreportProcessing += (sender, e) =>
                generationData.Data.ForEach(x => e.DataSources.Add(new ReportDataSource(x.Item1, x.Item2)));
        }

        public void GenerateReportingDocument(DocumentGenerationData data, DocumentViewData viewData)
        {
            generationData = data;
            Title = viewData.DocumentName ?? data.DocumentName;
            preview.Viewer.LocalReport.LoadReportDefinition(new MemoryStream(data.TemplateStream));
            data.Data.ForEach(x => preview.Viewer.LocalReport.DataSources.Add(new ReportDataSource(x.Item1, x.Item2)));
            preview.Viewer.LocalReport.SetParameters(data.Parameters.Select(x => new ReportParameter(x.Item1, x.Item2 == null ? null : x.Item2.ToString())));
            preview.Viewer.RefreshReport();
        }
    }
}
