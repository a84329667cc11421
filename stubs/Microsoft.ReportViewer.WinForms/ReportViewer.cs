// Stand-in for Microsoft ReportViewer's WinForms ReportViewer: a control that shows its LocalReport's
// plain text rendering (or the processing error) when RefreshReport is called.
using System;
using System.Windows.Forms;

namespace Microsoft.Reporting.WinForms
{
    public class ReportViewer : UserControl
    {
        private readonly TextBox surface = new TextBox
        {
            Multiline = true,
            ReadOnly = true,
            ScrollBars = ScrollBars.Both,
            WordWrap = false,
            Dock = DockStyle.Fill,
        };

        public ReportViewer()
        {
            LocalReport = new LocalReport();
            ProcessingMode = ProcessingMode.Local;
            Controls.Add(surface);
        }

        public LocalReport LocalReport { get; private set; }

        public ProcessingMode ProcessingMode { get; set; }

        public ZoomMode ZoomMode { get; set; }

        public DisplayMode DisplayMode { get; private set; }

        public bool ShowBackButton { get; set; }

        public bool ShowFindControls { get; set; }

        public bool ShowPageNavigationControls { get; set; }

        public bool ShowStopButton { get; set; }

        public void SetDisplayMode(DisplayMode mode)
        {
            DisplayMode = mode;
        }

        /// <summary>
        /// Renders the whole report at once as plain text; ZoomMode, DisplayMode and the Show
        /// settings are only stored, unlike ReportViewer's, which change its toolbar and view.
        /// </summary>
        public void RefreshReport()
        {
            try
            {
                surface.Text = string.Join(Environment.NewLine, LocalReport.Lines());
            }
            catch (LocalProcessingException ex)
            {
                surface.Text = ex.Message + Environment.NewLine + (ex.InnerException != null ? ex.InnerException.Message : string.Empty);
            }
        }
    }
}
