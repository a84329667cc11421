// Stand-in for OpenXmlPowerTools: a plain Word-to-XHTML converter (paragraphs, runs with bold/italic,
// tables, images handed to the caller's ImageHandler).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;

namespace OpenXmlPowerTools
{
    public class ImageInfo
    {
        public Bitmap Bitmap;
        public XAttribute ImgStyleAttribute;
        public string ContentType;
        public string AltText;
    }

    public class HtmlConverterSettings
    {
        public string PageTitle;
        public string CssClassPrefix = "pt-";
        public bool FabricateCssClasses = true;
        /// <summary>
        /// Neither Restrict setting is read by this stub. In OpenXmlPowerTools, turning them on
        /// makes the conversion throw on languages or numbering formats it does not support.
        /// </summary>
        public bool RestrictToSupportedLanguages;
        public bool RestrictToSupportedNumberingFormats;
        public Func<ImageInfo, XElement> ImageHandler;
    }

    public static class HtmlConverter
    {
        public static XElement ConvertToHtml(WordprocessingDocument wordDoc, HtmlConverterSettings settings)
        {
            var conversion = new Conversion(wordDoc.MainDocumentPart, settings);
            var body = new XElement(Xhtml.body, wordDoc.MainDocumentPart.Document.Body.Elements().Select(conversion.Block));
            return new XElement(Xhtml.html,
                new XElement(Xhtml.head,
                    new XElement(Xhtml.meta, new XAttribute(NoNamespace.charset, "UTF-8")),
                    new XElement(Xhtml.title, settings.PageTitle ?? ""),
                    new XElement(Xhtml.style, conversion.Css())),
                body);
        }

        private class Conversion
        {
            private readonly MainDocumentPart main;
            private readonly HtmlConverterSettings settings;
            private readonly Dictionary<string, string> classes = new Dictionary<string, string>();

            public Conversion(MainDocumentPart main, HtmlConverterSettings settings)
            {
                this.main = main;
                this.settings = settings;
            }

            public string Css() =>
                string.Concat(classes.Select(c => "span." + c.Value + " { " + c.Key + " }" + Environment.NewLine));

            public object Block(OpenXmlElement element)
            {
                // Every paragraph becomes a bare p holding its runs, whatever its style. The
                // library also turns paragraphs into headings, list numbering, hyperlink anchors
                // and paragraph CSS, and none of that happens here. Any block that is neither a
                // paragraph nor a table yields nothing.
                if (element is Paragraph paragraph)
                    return new XElement(Xhtml.p, "", paragraph.Descendants<Run>().Select(Run));
                // Cells carry no colspan, borders or widths here. The library derives these from
                // the table and cell properties.
                if (element is Table table)
                    return new XElement(Xhtml.table,
                        table.Elements<TableRow>().Select(row => new XElement(Xhtml.tr,
                            row.Elements<TableCell>().Select(cell => new XElement(Xhtml.td, "", cell.Elements().Select(Block))))));
                return null;
            }

            private object Run(Run run)
            {
                var content = new List<object>();
                foreach (var child in run.Elements())
                {
                    if (child is Text text) content.Add(text.Text);
                    else if (child is TabChar) content.Add("\t");
                    else if (child is Break) content.Add(new XElement(Xhtml.br));
                    else if (child is Drawing drawing) content.Add(Image(drawing));
                }
                var properties = run.RunProperties;
                // Only bold and italic reach the output. Other run formatting, such as fonts,
                // sizes and colours, is dropped, while OpenXmlPowerTools turns it into CSS.
                string css = (On(properties?.Bold) ? "font-weight: bold;" : "") +
                             (On(properties?.Italic) ? (On(properties?.Bold) ? " " : "") + "font-style: italic;" : "");
                if (css.Length == 0)
                    return content;
                return new XElement(Xhtml.span, StyleAttribute(css), content);
            }

            private static bool On(OnOffType value) => value != null && (value.Val == null || value.Val.Value);

            private XAttribute StyleAttribute(string css)
            {
                if (!settings.FabricateCssClasses)
                    return new XAttribute(NoNamespace.style, css);
                if (!classes.TryGetValue(css, out string name))
                    classes[css] = name = settings.CssClassPrefix + classes.Count.ToString("000000");
                return new XAttribute(NoNamespace.@class, name);
            }

            private XElement Image(Drawing drawing)
            {
                string id = drawing.Descendants<A.Blip>().FirstOrDefault()?.Embed?.Value;
                if (settings.ImageHandler == null || id == null || !(main.GetPartById(id) is ImagePart part))
                    return null;
                var extent = drawing.Descendants<DW.Extent>().FirstOrDefault();
                var buffer = new MemoryStream();
                using (Stream stream = part.GetStream())
                    stream.CopyTo(buffer);
                using (buffer)
                using (var bitmap = new Bitmap(buffer))
                {
                    return settings.ImageHandler(new ImageInfo
                    {
                        Bitmap = bitmap,
                        ContentType = part.ContentType,
                        AltText = drawing.Descendants<DW.DocProperties>().FirstOrDefault()?.Description?.Value,
                        ImgStyleAttribute = extent == null ? null : new XAttribute(NoNamespace.style, string.Format(CultureInfo.InvariantCulture,
                            "width: {0}in; height: {1}in", extent.Cx.Value / 914400.0, extent.Cy.Value / 914400.0))
                    });
                }
            }
        }
    }
}
