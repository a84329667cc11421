/*
 * Exercises HtmlRenderer.RenderHtml, which returns a pair of HTML body and CSS for a FileInfo. One
 * test builds a small .docx in a temp file with the Open XML SDK (bold text, a 2x2 table and an
 * inline PNG) and checks the markup and stylesheet. The other tests cover a raw text file, an
 * unknown extension and a missing .docx. Helpers build the table cells and the picture drawing.
 */
using System.Drawing.Imaging;
using System.IO;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using WordHTMLConverter;
using Xunit;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using PIC = DocumentFormat.OpenXml.Drawing.Pictures;

public class HtmlRendererTests
{
    /// <summary>
    /// A random name keeps test runs from colliding, and none of these files are deleted
    /// afterwards.
    /// </summary>
    static string TempFile(string extension) => Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + extension);

    static TableCell Cell(string text) => new TableCell(new Paragraph(new Run(new Text(text))));

    static Drawing Picture(MainDocumentPart main)
    {
        var image = main.AddImagePart(ImagePartType.Png);
        using (var bitmap = new System.Drawing.Bitmap(2, 2))
        using (var stream = new MemoryStream())
        {
            bitmap.Save(stream, ImageFormat.Png);
            // The stream is rewound after Bitmap.Save so that FeedData reads the PNG from its
            // first byte.
            stream.Position = 0;
            image.FeedData(stream);
        }
        // 914400 EMUs make one inch, which is why the image assertion expects width and height of
        // 1in; Description becomes the alt text.
        return new Drawing(new DW.Inline(new DW.Extent { Cx = 914400, Cy = 914400 }, new DW.DocProperties { Id = 1U, Name = "pic", Description = "a dot" },
            new A.Graphic(new A.GraphicData(new PIC.Picture(new PIC.BlipFill(new A.Blip { Embed = main.GetIdOfPart(image) })))
                { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" })));
    }

    [Fact]
    public void RendersDocxToBodyAndCss()
    {
        string path = TempFile(".docx");
        using (var doc = WordprocessingDocument.Create(path, WordprocessingDocumentType.Document))
        {
            doc.AddCoreFilePropertiesPart().FeedData(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(
                "<cp:coreProperties xmlns:cp=\"http://schemas.openxmlformats.org/package/2006/metadata/core-properties\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\"><dc:title>T</dc:title></cp:coreProperties>")));
            var main = doc.AddMainDocumentPart();
            main.Document = new Document(new Body(
                new Paragraph(new Run(new Text("Hello ") { Space = SpaceProcessingModeValues.Preserve }),
                              new Run(new RunProperties(new Bold()), new Text("world"))),
                new Table(new TableRow(Cell("a1"), Cell("b1")), new TableRow(Cell("a2"), Cell("b2"))),
                new Paragraph(new Run(Picture(main)))));
        }

        var result = HtmlRenderer.RenderHtml(new FileInfo(path));
        // Whitespace between tags and the XHTML namespace are removed so the assertions can
        // compare compact markup.
        string html = System.Text.RegularExpressions.Regex.Replace(result.Item1, @">\s+<", "><").Replace(" xmlns=\"http://www.w3.org/1999/xhtml\"", "");

        Assert.Contains("<p>Hello <span class=\"pt-000000\">world</span></p>", html);
        Assert.Contains("<table><tr><td><p>a1</p></td><td><p>b1</p></td></tr><tr><td><p>a2</p></td><td><p>b2</p></td></tr></table>", html);
        Assert.Matches("<p><img src=\"data:image/gif;base64,[^\"]+\" style=\"width: 1in; height: 1in\" class=\"img-responsive\" alt=\"a dot\" /></p>", html);
        // The bold run's class, asserted above, must match a rule in the CSS string returned as
        // Item2.
        Assert.Contains("span.pt-000000 { font-weight: bold; }", result.Item2);
    }

    [Fact]
    public void TextFileComesBackRaw()
    {
        string path = TempFile(".srt");
        File.WriteAllText(path, "1\n00:00:01,000 --> 00:00:02,000\nHi\n");
        // The text comes back unchanged as the first item, and the CSS item is an empty string.
        Assert.Equal(System.Tuple.Create("1\n00:00:01,000 --> 00:00:02,000\nHi\n", ""), HtmlRenderer.RenderHtml(new FileInfo(path)));
    }

    [Fact]
    public void UnknownExtensionGivesNullAndMissingFileThrows()
    {
        // This file was never created, so a null result shows the extension is checked before the
        // file is read.
        Assert.Null(HtmlRenderer.RenderHtml(new FileInfo(TempFile(".pdf"))));
        Assert.Throws<FileNotFoundException>(() => HtmlRenderer.RenderHtml(new FileInfo(TempFile(".docx"))));
    }
}
