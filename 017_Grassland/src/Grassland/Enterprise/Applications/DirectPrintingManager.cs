/*
 * Prints barcode labels straight to a printer. PrintingBarCode loads the BarcodeLabel report
 * template and binds the data. Export renders each page to an in-memory EMF stream, and Print
 * draws one stream per printed page in its PrintPage callback. m_streams and m_currentPageIndex
 * are shared across these steps, so Export must run before Print. Dispose closes the streams.
 */
using Grassland.Foundation;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Unity;
using Microsoft.Reporting.WinForms;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using ObsaLin.Common;
using GarbeZo.Common;

namespace Grassland.Enterprise.Applications
{
    public class DirectPrintingManager : IDisposable
    {
        /// <summary>
        /// Page settings read from the loaded report definition by PrintingBarCode.
        /// </summary>
        public ReportPageSettings defaultSettings;

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        [Dependency]
        public IServiceBase<DocumentTemplate> DocumentTemplates { get; set; }

        public void PrintingBarCode(DocumentGenerationData data, string printerName = null)
        {
            // Of the templates whose DocumentType is BarcodeLabel, the last one returned is used.
            // It is fetched again by id for its file bytes, which hold the report definition.
            var barcodeTemplate = this.DocumentTemplates.GetCollection(string.Format("it.DocumentType = '{0}'", "BarcodeLabel")).LastOrDefault();
            var stream = new MemoryStream(this.DocumentTemplates.GetItemById(barcodeTemplate.Id).FileStream);

            LocalReport report = new LocalReport();
            report.LoadReportDefinition(stream);
            // Only the first tuple in data.Data is used; its Item2 must be an IEnumerable, and it
            // is bound to the report data set named DataSet1.
            report.DataSources.Add(new ReportDataSource("DataSet1", (data.Data as List<Tuple<string, object>>).First().Item2 as IEnumerable));

            this.defaultSettings = report.GetDefaultPageSettings();

            this.Export(report);

            this.Print(printerName);
        }

        IList<Stream> m_streams;

        /// <summary>
        /// Render callback: each page gets a new memory stream, added to m_streams in page order.
        /// The name, extension, encoding and other arguments are ignored.
        /// </summary>
        Stream CreateStream(string name, string fileNameExtension, Encoding encoding, string mimeType, bool willSeek)
        {
            Stream stream = new MemoryStream();
            m_streams.Add(stream);
            return stream;
        }

        void Export(LocalReport report)
        {
            var deviceInfo = ConfigurationManager.Set<CRMConfiguration>().Get<string>(x => x.Barcode.BarcodePrinting.DeviceInfo);

            var pageWidth = ConfigurationManager.Set<ERPConfiguration>().Get<string>(x => x.SerialGeneration.PrintSettings.PageWidth);
            var pageHeight = ConfigurationManager.Set<ERPConfiguration>().Get<string>(x => x.SerialGeneration.PrintSettings.PageHeight);
            var marginTop = ConfigurationManager.Set<ERPConfiguration>().Get<string>(x => x.SerialGeneration.PrintSettings.MarginTop);
            var marginLeft = ConfigurationManager.Set<ERPConfiguration>().Get<string>(x => x.SerialGeneration.PrintSettings.MarginLeft);
            var marginRight = ConfigurationManager.Set<ERPConfiguration>().Get<string>(x => x.SerialGeneration.PrintSettings.MarginRight);
            var marginBottom = ConfigurationManager.Set<ERPConfiguration>().Get<string>(x => x.SerialGeneration.PrintSettings.MarginBottom);

            // A configured DeviceInfo is used as it stands. Otherwise an EMF DeviceInfo is built
            // from the serial generation print settings, placed in the order width, height, top,
            // left, right, bottom, using the configured strings unchanged.
            if (string.IsNullOrEmpty(deviceInfo))
            {
                deviceInfo =
                    @"<DeviceInfo>
                    <OutputFormat>EMF</OutputFormat>
                    <PageWidth>{0}</PageWidth>
                    <PageHeight>{1}</PageHeight>
                    <MarginTop>{2}</MarginTop>
                    <MarginLeft>{3}</MarginLeft>
                    <MarginRight>{4}</MarginRight>
                    <MarginBottom>{5}</MarginBottom>
                </DeviceInfo>";

                deviceInfo = string.Format(deviceInfo, pageWidth, pageHeight, marginTop, marginLeft, marginRight, marginBottom);
            }

            // A fresh list is needed because CreateStream appends to it; reusing the old list
            // would mix pages from an earlier export into this one.
            m_streams = new List<Stream>();

            Warning[] warnings;
            report.Render("Image", deviceInfo, CreateStream, out warnings);
            // Rewinds each stream so Metafile reads its page from the start.
            foreach (Stream stream in m_streams)
                stream.Position = 0;
        }

        int m_currentPageIndex;

        void PrintPage(object sender, PrintPageEventArgs ev)
        {
            ev.PageSettings.Landscape = false;

            // Shifting by the hard margins moves the image to the paper's edge, because the
            // graphics origin sits at the corner of the printable area.
            Metafile pageImage = new Metafile(m_streams[m_currentPageIndex]);
            Rectangle adjustedRect = new Rectangle(ev.PageBounds.Left - (int)ev.PageSettings.HardMarginX,
                ev.PageBounds.Top - (int)ev.PageSettings.HardMarginY,
                ev.PageBounds.Width,
                ev.PageBounds.Height);

            ev.Graphics.FillRectangle(Brushes.White, adjustedRect);
            ev.Graphics.DrawImage(pageImage, adjustedRect);

            m_currentPageIndex++;
            // With three pages, the index reaches 3 after the third call and printing stops.
            ev.HasMorePages = (m_currentPageIndex < m_streams.Count);
        }

        void Print(string printerName = null)
        {
            try
            {
                if (m_streams == null || m_streams.Count == 0)
                {
                    throw new Exception("Error: no stream to print.");
                }

                PrintDocument printDoc = new PrintDocument();

                if (!string.IsNullOrEmpty(printerName))
                {
                    printDoc.PrinterSettings.PrinterName = printerName;
                }

                // Fails when the named printer, or the default printer if none was named, is not
                // usable.
                if (!printDoc.PrinterSettings.IsValid)
                {
                    throw new Exception("Error: cannot find the default printer.");
                }
                else
                {
                    printDoc.PrintPage += new PrintPageEventHandler(PrintPage);
                    // Reset so every print job starts at the first page.
                    m_currentPageIndex = 0;
                    printDoc.Print();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        
        /// <summary>
        /// A second call finds the list null and does nothing.
        /// </summary>
        public void Dispose()
        {
            if (m_streams != null)
            {
                foreach (Stream stream in m_streams)
                    stream.Close();
                m_streams = null;
            }
        }
    }
}
