// Stand-in for Microsoft ReportViewer's LocalReport: a plain renderer. It renders from the report
// definition: the report's own text boxes (literal text, and the values of the parameters they name),
// then each data set the definition declares, as a table of the fields it names filled from the data
// source of that name; it asks SubreportProcessing for each subreport's data. Lines go to PDF pages
// ("PDF") or page images ("Image", EMF or PNG), sized by the definition's page.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Microsoft.Reporting.WinForms
{
    public sealed class LocalReport
    {
        private XDocument definition;
        private string displayName;
        private readonly Dictionary<string, string> parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public LocalReport()
        {
            DataSources = new ReportDataSourceCollection();
        }

        public event SubreportProcessingEventHandler SubreportProcessing;

        public ReportDataSourceCollection DataSources { get; private set; }

        /// <summary>The name used for exported files; "Report" until set.</summary>
        public string DisplayName
        {
            get { return string.IsNullOrEmpty(displayName) ? "Report" : displayName; }
            set { displayName = value; }
        }

        public void LoadReportDefinition(Stream report)
        {
            definition = XDocument.Load(report);
        }

        /// <summary>
        /// Only the first value of each parameter is kept, and names are not checked against the
        /// definition; ReportViewer keeps every value of a multi-value parameter and rejects a name
        /// the report does not define.
        /// </summary>
        public void SetParameters(IEnumerable<ReportParameter> values)
        {
            foreach (var value in values)
                parameters[value.Name] = value.Values.FirstOrDefault();
        }

        public ReportPageSettings GetDefaultPageSettings()
        {
            var width = Hundredths("PageWidth", 850);
            var height = Hundredths("PageHeight", 1100);
            var margins = new Margins(Hundredths("LeftMargin", 0), Hundredths("RightMargin", 0), Hundredths("TopMargin", 0), Hundredths("BottomMargin", 0));
            return new ReportPageSettings(new PaperSize("Custom", width, height), margins, width > height);
        }

        public byte[] Render(string format, string deviceInfo, out string mimeType, out string encoding,
            out string fileNameExtension, out string[] streams, out Warning[] warnings)
        {
            var pages = new List<MemoryStream>();
            string mime = null, extension = null;
            Render(format, deviceInfo, (name, ext, enc, mt, seek) =>
            {
                mime = mt;
                extension = ext;
                var stream = new MemoryStream();
                pages.Add(stream);
                return stream;
            }, out warnings);
            mimeType = mime;
            encoding = null;
            fileNameExtension = extension;
            streams = new string[0];
            return pages.Count == 0 ? new byte[0] : pages[0].ToArray();
        }

        public void Render(string format, string deviceInfo, CreateStreamCallback createStream, out Warning[] warnings)
        {
            // Warnings always come back empty in this stub, while ReportViewer returns the
            // warnings that processing and rendering raise.
            warnings = new Warning[0];
            var settings = GetDefaultPageSettings();
            var lineHeight = 12;
            var usable = (settings.PaperSize.Height - settings.Margins.Top - settings.Margins.Bottom) * 72 / 100;
            var perPage = Math.Max(1, usable / lineHeight - 1);
            var pages = Lines().Select((line, i) => new { line, i }).GroupBy(x => x.i / perPage, x => x.line).Select(g => g.ToList()).ToList();

            // Only PDF and Image are accepted here, whereas ReportViewer also renders Excel and
            // Word.
            switch ((format ?? string.Empty).ToUpperInvariant())
            {
                case "PDF":
                    var pdf = createStream(DisplayName, "pdf", null, "application/pdf", false);
                    WritePdf(pdf, pages, settings, lineHeight);
                    break;
                case "IMAGE":
                    // PNG is the default in this stub and any OutputFormat other than EMF, TIFF
                    // included, gives PNG; ReportViewer's Image renderer defaults to TIFF.
                    var output = DeviceInfoValue(deviceInfo, "OutputFormat") ?? "PNG";
                    for (int i = 0; i < pages.Count; i++)
                    {
                        var emf = output.Equals("EMF", StringComparison.OrdinalIgnoreCase);
                        var stream = createStream(DisplayName + "_" + (i + 1), emf ? "emf" : "png", null, emf ? "image/emf" : "image/png", true);
                        WriteImage(stream, pages[i], settings, lineHeight, emf);
                    }
                    break;
                default:
                    throw new ArgumentException("Rendering format '" + format + "' is not supported; use PDF or Image.", "format");
            }
        }

        /// <summary>The text of the report: its name, its text boxes outside the tables, each data set's fields and rows, then each subreport's.</summary>
        internal List<string> Lines()
        {
            if (definition == null)
                throw new LocalProcessingException("An error occurred during local report processing.",
                    new InvalidOperationException("The report definition for report '" + DisplayName + "' has not been specified."));

            var lines = new List<string> { DisplayName };
            foreach (var textbox in Elements("Textbox").Where(t => !t.Ancestors().Any(a => a.Name.LocalName == "Tablix")))
            {
                var text = TextboxText(textbox);
                if (text != null) lines.Add(text);
            }
            foreach (var dataSet in Elements("DataSet"))
            {
                var name = (string)dataSet.Attribute("Name");
                var source = DataSources[name];
                if (source == null)
                    throw new LocalProcessingException("An error occurred during local report processing.",
                        new InvalidOperationException("A data source instance has not been supplied for the data source '" + name + "'."));
                var fields = dataSet.Descendants().Where(e => e.Name.LocalName == "Field")
                    .Select(f => new { Name = (string)f.Attribute("Name"), DataField = f.Elements().Where(e => e.Name.LocalName == "DataField").Select(e => e.Value).FirstOrDefault() })
                    .ToList();
                AddRows(lines, name, fields.Select(f => f.Name).ToList(), fields.Select(f => f.DataField ?? f.Name).ToList(), source.Value);
            }

            foreach (var subreport in Elements("Subreport"))
            {
                var reportName = subreport.Elements().Where(e => e.Name.LocalName == "ReportName").Select(e => e.Value).FirstOrDefault();
                // DataSourceNames is always empty here, whereas ReportViewer lists the data set
                // names of the subreport so that a handler can supply each one; these args also
                // lack ReportViewer's Parameters.
                var args = new SubreportProcessingEventArgs(reportName, new List<string>());
                if (SubreportProcessing != null) SubreportProcessing(this, args);
                lines.Add(string.Empty);
                lines.Add("Subreport " + reportName);
                foreach (var source in args.DataSources)
                {
                    var first = Rows(source.Value).FirstOrDefault(r => r != null);
                    var columns = first is DataRow ? ((DataRow)first).Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList()
                        : first == null ? new List<string>() : TypeDescriptor.GetProperties(first).Cast<PropertyDescriptor>().Select(p => p.Name).ToList();
                    AddRows(lines, source.Name, columns, columns, source.Value);
                }
            }
            return lines;
        }

        /// <summary>A text box's literal text, or the value of the parameter it names (=Parameters!Name.Value); null for other expressions.</summary>
        private string TextboxText(XElement textbox)
        {
            var values = textbox.Descendants().Where(e => e.Name.LocalName == "Value" && e.Parent.Name.LocalName == "TextRun").Select(e => e.Value).ToList();
            if (values.Count == 0) return null;
            var parts = new List<string>();
            foreach (var value in values)
            {
                if (!value.StartsWith("=")) { parts.Add(value); continue; }
                var expression = value.Substring(1).Trim();
                if (!expression.StartsWith("Parameters!") || !expression.EndsWith(".Value")) return null;
                parts.Add(ParameterValue(expression.Substring("Parameters!".Length, expression.Length - "Parameters!".Length - ".Value".Length)));
            }
            return string.Concat(parts);
        }

        /// <summary>The value set for a parameter, else its default value in the definition.</summary>
        private string ParameterValue(string name)
        {
            string value;
            if (parameters.TryGetValue(name, out value)) return value ?? string.Empty;
            return Elements("ReportParameter").Where(p => (string)p.Attribute("Name") == name)
                .SelectMany(p => p.Descendants().Where(e => e.Name.LocalName == "Value")).Select(e => e.Value).FirstOrDefault() ?? string.Empty;
        }

        private static List<object> Rows(object value)
        {
            if (value is DataTable) return ((DataTable)value).Rows.Cast<object>().ToList();
            return value is IEnumerable && !(value is string) ? ((IEnumerable)value).Cast<object>().ToList() : new List<object> { value };
        }

        private static void AddRows(List<string> lines, string name, List<string> headers, List<string> dataFields, object value)
        {
            lines.Add(string.Empty);
            lines.Add(name);
            lines.Add(string.Join(" | ", headers));
            foreach (var row in Rows(value))
                lines.Add(string.Join(" | ", dataFields.Select(field => Text(FieldValue(row, field)))));
        }

        private static object FieldValue(object row, string field)
        {
            var dataRow = row as DataRow;
            if (dataRow != null) return dataRow.Table.Columns.Contains(field) ? dataRow[field] : null;
            if (row == null) return null;
            var property = TypeDescriptor.GetProperties(row).Find(field, false);
            return property == null ? null : property.GetValue(row);
        }

        private static string Text(object value)
        {
            return value == null || value is DBNull ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        private IEnumerable<XElement> Elements(string localName)
        {
            return definition == null ? Enumerable.Empty<XElement>() : definition.Descendants().Where(e => e.Name.LocalName == localName);
        }

        /// <summary>A size such as "21cm", "8.5in", "210mm" or "72pt" from the definition, in hundredths of an inch.</summary>
        private int Hundredths(string element, int fallback)
        {
            var size = Elements(element).Select(e => e.Value.Trim()).FirstOrDefault();
            return size == null ? fallback : ParseSize(size, fallback);
        }

        private static int ParseSize(string size, int fallback)
        {
            var units = new Dictionary<string, double> { { "in", 100 }, { "cm", 100 / 2.54 }, { "mm", 100 / 25.4 }, { "pt", 100 / 72.0 }, { "pc", 100 / 6.0 } };
            var unit = units.Keys.FirstOrDefault(u => size.EndsWith(u, StringComparison.OrdinalIgnoreCase));
            double number;
            if (unit == null || !double.TryParse(size.Substring(0, size.Length - unit.Length), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return fallback;
            return (int)Math.Round(number * units[unit]);
        }

        private static string DeviceInfoValue(string deviceInfo, string name)
        {
            if (string.IsNullOrWhiteSpace(deviceInfo)) return null;
            return XElement.Parse(deviceInfo).Elements().Where(e => e.Name.LocalName == name).Select(e => e.Value.Trim()).FirstOrDefault();
        }

        private static void WritePdf(Stream output, List<List<string>> pages, ReportPageSettings settings, int lineHeight)
        {
            int width = settings.PaperSize.Width * 72 / 100, height = settings.PaperSize.Height * 72 / 100;
            int left = settings.Margins.Left * 72 / 100, top = settings.Margins.Top * 72 / 100;
            var objects = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                null,
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
            };
            var kids = new List<int>();
            foreach (var page in pages)
            {
                var content = new StringBuilder("BT /F1 10 Tf " + lineHeight + " TL " + (left + 20) + " " + (height - top - 30) + " Td\n");
                foreach (var line in page)
                    content.Append('(').Append(line.Replace("\r", " ").Replace("\n", " ").Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") Tj T*\n");
                content.Append("ET");
                objects.Add("<< /Length " + Encoding.GetEncoding(1252).GetByteCount(content.ToString()) + " >>\nstream\n" + content + "\nendstream");
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + width + " " + height + "] /Resources << /Font << /F1 3 0 R >> >> /Contents " + objects.Count + " 0 R >>");
                kids.Add(objects.Count);
            }
            objects[1] = "<< /Type /Pages /Kids [" + string.Join(" ", kids.Select(k => k + " 0 R")) + "] /Count " + kids.Count + " >>";

            var encoding = Encoding.GetEncoding(1252);
            var bytes = new MemoryStream();
            Action<string> write = s => { var b = encoding.GetBytes(s); bytes.Write(b, 0, b.Length); };
            write("%PDF-1.4\n");
            var offsets = new List<long>();
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(bytes.Position);
                write((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
            }
            var xref = bytes.Position;
            write("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
            foreach (var offset in offsets) write(offset.ToString("D10") + " 00000 n \n");
            write("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            bytes.Position = 0;
            bytes.CopyTo(output);
        }

        private static void WriteImage(Stream output, List<string> lines, ReportPageSettings settings, int lineHeight, bool emf)
        {
            int width = settings.PaperSize.Width * 96 / 100, height = settings.PaperSize.Height * 96 / 100;
            Action<Graphics> draw = g =>
            {
                g.Clear(Color.White);
                using (var font = new Font(FontFamily.GenericSansSerif, lineHeight * 0.75f, GraphicsUnit.Point))
                    for (int i = 0; i < lines.Count; i++)
                        g.DrawString(lines[i], font, Brushes.Black, settings.Margins.Left * 96 / 100 + 20, settings.Margins.Top * 96 / 100 + 20 + i * lineHeight * 96 / 72);
            };
            if (emf)
            {
                using (var reference = new Bitmap(1, 1))
                using (var referenceGraphics = Graphics.FromImage(reference))
                {
                    var hdc = referenceGraphics.GetHdc();
                    try
                    {
                        using (var metafile = new Metafile(output, hdc, new RectangleF(0, 0, width, height), MetafileFrameUnit.Pixel, EmfType.EmfPlusDual))
                        using (var g = Graphics.FromImage(metafile))
                            draw(g);
                    }
                    finally
                    {
                        referenceGraphics.ReleaseHdc(hdc);
                    }
                }
                return;
            }
            using (var bitmap = new Bitmap(width, height))
            {
                using (var g = Graphics.FromImage(bitmap))
                    draw(g);
                bitmap.Save(output, ImageFormat.Png);
            }
        }
    }
}
