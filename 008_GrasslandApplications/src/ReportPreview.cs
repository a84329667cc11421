/*
 * A WinForms control wrapping one ReportViewer that fills it, with the back, find, page-navigation
 * and stop controls hidden, shown in print layout at full-page zoom. Callers load reports through
 * Viewer.
 */
using Microsoft.Reporting.WinForms;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Grassland.Applications
{
    public class ReportPreview : UserControl
    {
        private System.ComponentModel.IContainer components = null;
        private ReportViewer reportViewer1;

        public ReportViewer Viewer
        {
            get { return reportViewer1; }
        }

        public ReportPreview()
        {
            InitializeComponent();
            // Print layout is set here rather than in the designer code, after InitializeComponent
            // has created the viewer.
            reportViewer1.SetDisplayMode(DisplayMode.PrintLayout);
            reportViewer1.ZoomMode = ZoomMode.FullPage;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.reportViewer1 = new Microsoft.Reporting.WinForms.ReportViewer();
            this.SuspendLayout();
            // 
            // reportViewer1
            // 
            this.reportViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportViewer1.Location = new System.Drawing.Point(0, 0);
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.ShowBackButton = false;
            this.reportViewer1.ShowFindControls = false;
            this.reportViewer1.ShowPageNavigationControls = false;
            this.reportViewer1.ShowStopButton = false;
            this.reportViewer1.Size = new System.Drawing.Size(600, 300);
            this.reportViewer1.TabIndex = 0;
            this.reportViewer1.ZoomMode = Microsoft.Reporting.WinForms.ZoomMode.FullPage;
            // 
            // ReportPreview
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.reportViewer1);
            this.Name = "ReportPreview";
            this.Size = new System.Drawing.Size(600, 300);
            this.ResumeLayout(false);

        }

        #endregion Component Designer generated code
    }
}
