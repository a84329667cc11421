// Stand-in for the DocX library (Novacode): loads a .docx with the Open XML SDK, exposes its paragraphs,
// headers, footers and tables, replaces text across runs, inserts/removes table rows and saves.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Novacode
{
    public enum ContainerType { None, Body, Cell, Header, Footer }

    public class DocX : IDisposable
    {
        private readonly MemoryStream stream;
        private readonly WordprocessingDocument package;

        private DocX(MemoryStream stream)
        {
            this.stream = stream;
            package = WordprocessingDocument.Open(stream, true);
            var main = package.MainDocumentPart;
            var headers = main.Document.Body.Descendants<W.HeaderReference>().ToList<W.HeaderFooterReferenceType>();
            var footers = main.Document.Body.Descendants<W.FooterReference>().ToList<W.HeaderFooterReferenceType>();
            Func<W.HeaderFooterValues, OpenXmlPartRootElement> header = type => Find(main, headers, type);
            Func<W.HeaderFooterValues, OpenXmlPartRootElement> footer = type => Find(main, footers, type);
            Headers = new Headers { odd = Wrap(header(W.HeaderFooterValues.Default), r => new Header(r)), even = Wrap(header(W.HeaderFooterValues.Even), r => new Header(r)), first = Wrap(header(W.HeaderFooterValues.First), r => new Header(r)) };
            Footers = new Footers { odd = Wrap(footer(W.HeaderFooterValues.Default), r => new Footer(r)), even = Wrap(footer(W.HeaderFooterValues.Even), r => new Footer(r)), first = Wrap(footer(W.HeaderFooterValues.First), r => new Footer(r)) };
        }

        // A reference without a type is the default (odd-page) one.
        private static OpenXmlPartRootElement Find(MainDocumentPart main, List<W.HeaderFooterReferenceType> references, W.HeaderFooterValues type)
        {
            var reference = references.FirstOrDefault(r => (r.Type?.HasValue == true ? r.Type.Value : W.HeaderFooterValues.Default) == type);
            return reference == null ? null : main.GetPartById(reference.Id.Value).RootElement;
        }

        private static T Wrap<T>(OpenXmlPartRootElement root, Func<OpenXmlPartRootElement, T> wrap) where T : class
        {
            return root == null ? null : wrap(root);
        }

        public static DocX Load(string filename)
        {
            using (var file = File.OpenRead(filename))
            {
                return Load(file);
            }
        }

        public static DocX Load(Stream source)
        {
            var copy = new MemoryStream();
            source.CopyTo(copy);
            copy.Position = 0;
            return new DocX(copy);
        }

        public Headers Headers { get; }
        public Footers Footers { get; }

        private W.Body Body => package.MainDocumentPart.Document.Body;

        public List<Paragraph> Paragraphs => Body.Descendants<W.Paragraph>().Select(p => new Paragraph(p)).ToList();

        public List<Table> Tables => Body.Descendants<W.Table>().Select(t => new Table(t)).ToList();

        public void SaveAs(string filename)
        {
            package.Save();
            using (var clone = package.Clone(filename)) { }
        }

        public void Dispose()
        {
            package.Dispose();
            stream.Dispose();
        }
    }

    public class Headers
    {
        public Header odd;
        public Header even;
        public Header first;
    }

    public class Footers
    {
        public Footer odd;
        public Footer even;
        public Footer first;
    }

    public class Header
    {
        private readonly OpenXmlElement root;
        internal Header(OpenXmlElement root) { this.root = root; }
        public List<Paragraph> Paragraphs => root.Descendants<W.Paragraph>().Select(p => new Paragraph(p)).ToList();
    }

    public class Footer
    {
        private readonly OpenXmlElement root;
        internal Footer(OpenXmlElement root) { this.root = root; }
        public List<Paragraph> Paragraphs => root.Descendants<W.Paragraph>().Select(p => new Paragraph(p)).ToList();
    }

    public class Paragraph
    {
        private readonly W.Paragraph element;
        internal Paragraph(W.Paragraph element) { this.element = element; }

        public ContainerType ParentContainer
        {
            get
            {
                if (element.Ancestors<W.TableCell>().Any()) return ContainerType.Cell;
                if (element.Ancestors<W.Header>().Any()) return ContainerType.Header;
                if (element.Ancestors<W.Footer>().Any()) return ContainerType.Footer;
                return element.Ancestors<W.Body>().Any() ? ContainerType.Body : ContainerType.None;
            }
        }

        public string Text => string.Concat(element.Descendants<W.Text>().Select(t => t.Text));

        // Replaces each literal occurrence of searchValue, even where it spans several runs: the new text
        // goes into the run where the match starts, the rest of the match is cut from the following runs.
        public void ReplaceText(string searchValue, string newValue, bool trackChanges = false, RegexOptions options = RegexOptions.None)
        {
            // trackChanges is never read in this stub, so text is always overwritten in place;
            // DocX itself, given true, records the edit as a tracked insertion and deletion.
            var texts = element.Descendants<W.Text>().ToList();
            var starts = new List<int>();
            var all = new StringBuilder();
            foreach (var t in texts)
            {
                starts.Add(all.Length);
                all.Append(t.Text);
            }
            var matches = Regex.Matches(all.ToString(), Regex.Escape(searchValue), options).OfType<Match>().Where(m => m.Length > 0).Reverse();
            foreach (Match match in matches)
            {
                int end = match.Index + match.Length;
                bool first = true;
                for (int i = 0; i < texts.Count; i++)
                {
                    int from = starts[i], to = from + texts[i].Text.Length;
                    if (to <= match.Index || from >= end) continue;
                    string text = texts[i].Text;
                    string before = first ? text.Substring(0, match.Index - from) : string.Empty;
                    string after = end < to ? text.Substring(end - from) : string.Empty;
                    SetText(texts[i], before + (first ? newValue : string.Empty) + after);
                    first = false;
                }
            }
        }

        private static void SetText(W.Text text, string value)
        {
            text.Text = value;
            text.Space = SpaceProcessingModeValues.Preserve;
        }
    }

    public class Table
    {
        private readonly W.Table element;
        internal Table(W.Table element) { this.element = element; }

        public List<Row> Rows => element.Elements<W.TableRow>().Select(r => new Row(r)).ToList();

        // Inserts a copy of row at index and returns it.
        public Row InsertRow(Row row, int index)
        {
            var copy = (W.TableRow)row.Element.CloneNode(true);
            var rows = element.Elements<W.TableRow>().ToList();
            if (index < rows.Count)
                rows[index].InsertBeforeSelf(copy);
            else if (rows.Count > 0)
                rows[rows.Count - 1].InsertAfterSelf(copy);
            else
                element.AppendChild(copy);
            return new Row(copy);
        }

        public void RemoveRow(int index)
        {
            element.Elements<W.TableRow>().ElementAt(index).Remove();
        }
    }

    public class Row
    {
        internal Row(W.TableRow element) { Element = element; }
        internal W.TableRow Element { get; }
        public List<Cell> Cells => Element.Elements<W.TableCell>().Select(c => new Cell(c)).ToList();
    }

    public class Cell
    {
        private readonly W.TableCell element;
        internal Cell(W.TableCell element) { this.element = element; }
        public List<Paragraph> Paragraphs => element.Elements<W.Paragraph>().Select(p => new Paragraph(p)).ToList();
    }
}
