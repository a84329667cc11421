/*
 * WinForms control holding a docked report viewer, set to print-layout display at page-width zoom
 * and exposed through Viewer.
 */
using System.Windows.Forms;

namespace ObsaLin.Applications
{
    public partial class ReportPreview : UserControl
    {
        public ReportPreview()
        {
            InitializeComponent();
            reportViewer1.SetDisplayMode(Microsoft.Reporting.WinForms.DisplayMode.PrintLayout);
            reportViewer1.ZoomMode = Microsoft.Reporting.WinForms.ZoomMode.PageWidth;
        }

        /// <summary>
        /// Returns the hosted viewer itself, so changes made through it show in this control.
        /// </summary>
        public Microsoft.Reporting.WinForms.ReportViewer Viewer
        {
            get { return reportViewer1; }
        }
    }
}
