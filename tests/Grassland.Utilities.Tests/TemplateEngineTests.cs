/*
 * Tests the Word template engine on a document built in memory with the Open XML SDK. The document
 * has a paragraph whose runs may split a placeholder, and a two-row table whose second row holds a
 * list placeholder. Each test passes a dictionary of named values to ProcessTemplate, saves the
 * result to a temp file and reads it back to check the filled text. The invariant culture is set,
 * so number and date filters give the same text on any machine.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Grassland.Foundation;
using Grassland.Utilties;
using Xunit;

namespace Grassland.Utilities.Tests
{
    public class Order
    {
        public int Qty { get; set; }
        public decimal Price { get; set; }
        public DateTime Placed { get; set; }
    }

    public class Line
    {
        public string Name { get; set; }
    }

    public class TemplateEngineTests
    {
        public TemplateEngineTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        // A body paragraph whose placeholders are split over runs, then a table: a header row and a row for the list.
        private static byte[] MakeTemplate(params string[] bodyRuns)
        {
            // The WordprocessingDocument must be disposed before ToArray, so the whole package has
            // been written to the stream.
            using (var stream = new MemoryStream())
            {
                using (var doc = WordprocessingDocument.Create(stream, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                {
                    Func<string, TableCell> cell = text => new TableCell(new Paragraph(new Run(new Text(text))));
                    doc.AddMainDocumentPart().Document = new Document(new Body(
                        new Paragraph(bodyRuns.Select(r => new Run(new Text(r) { Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve }))),
                        new Table(new TableRow(cell("Item")), new TableRow(cell("{{lines.Name}}")))));
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// A new dictionary on each call, so no test sees another's changes.
        /// </summary>
        private static Dictionary<string, object> Bag() => new Dictionary<string, object>
        {
            { "order", new Order { Qty = 3, Price = 2.5m, Placed = new DateTime(2021, 3, 10, 14, 0, 0) } },
            { "lines", new List<Line> { new Line { Name = "Bolt" }, new Line { Name = "Nut" } } },
        };

        [Fact]
        public void FillsExpressionsFiltersAndListRows()
        {
            // The expression is split mid-name across two runs; 3 times 2.5 gives 7.5, and the
            // Format:N2 filter prints 7.50.
            var engine = new TemplateEngine(MakeTemplate("Total: {{order.Qty*ord", "er.Price|Format:N2}} on {{order.Placed|Date}}"));
            engine.ProcessTemplate(Bag());
            string file = Path.GetTempFileName();
            engine.SaveAs(file);

            using (var doc = WordprocessingDocument.Open(file, false))
            {
                var body = doc.MainDocumentPart.Document.Body;
                // Under the invariant culture, the Date filter prints month/day/year.
                Assert.Equal("Total: 7.50 on 03/10/2021", body.Elements<Paragraph>().First().InnerText);
                // The list row repeats once per line and the template row itself is gone, leaving
                // the header and two filled rows.
                Assert.Equal(new[] { "Item", "Bolt", "Nut" }, body.Descendants<TableRow>().Select(r => r.InnerText));
            }
            File.Delete(file);
        }

        [Fact]
        public void PrintsATextValueWholeBesideAnEmptyArray()
        {
            var engine = new TemplateEngine(MakeTemplate("Customer: {{customer}}"));
            // A string is enumerable but is printed whole, not char by char; the empty array and
            // empty list sit beside it in the same dictionary.
            engine.ProcessTemplate(new Dictionary<string, object> { { "customer", "Acme" }, { "notes", new string[0] }, { "lines", new List<Line>() } });
            string file = Path.GetTempFileName();
            engine.SaveAs(file);

            using (var doc = WordprocessingDocument.Open(file, false))
                Assert.Equal("Customer: Acme", doc.MainDocumentPart.Document.Body.Elements<Paragraph>().First().InnerText);
            File.Delete(file);
        }

        [Fact]
        public void ABadExpressionStopsWithTheSyntaxInTheMessage()
        {
            var engine = new TemplateEngine(MakeTemplate("{{order.Missing}}"));
            // A member that Order lacks makes processing throw, and the message quotes the
            // placeholder as it was written.
            var error = Assert.Throws<GrasslandApplicationException>(() => engine.ProcessTemplate(Bag()));
            Assert.Equal("Error occurred when processing expression: {{order.Missing}}", error.Message);
        }
    }
}
