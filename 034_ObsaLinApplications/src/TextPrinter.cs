using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Lays out receipt text for a fixed-width (character) thermal printer: Header and Footer are
    /// centred, PrintLine is a rule the full width, and Formatter lays out the document parts.
    /// </summary>
    public class TextPrinter
    {
        public TextPrinter(int width)
        {
            this.Width = width;
            this.Header = new List<string>();
            this.Footer = new List<string>();
            this.Formatter = new ReceiptFormatter(new ThermalPrinterHelper(width));
        }

        public int Width { get; private set; }

        public List<string> Header { get; set; }

        public List<string> Footer { get; set; }

        public ReceiptFormatter Formatter { get; private set; }

        public List<string> PrintHeader()
        {
            return this.Header.Select(this.Formatter.Helper.PrintCenter).ToList();
        }

        public List<string> PrinterFooter()
        {
            return this.Footer.Select(this.Formatter.Helper.PrintCenter).ToList();
        }

        public string PrintLine()
        {
            return this.Formatter.Helper.PrintLine();
        }
    }

    /// <summary>
    /// The receipt's parts: document heading, item lines and the summaries below them.
    /// </summary>
    public class ReceiptFormatter
    {
        public ReceiptFormatter(ThermalPrinterHelper helper)
        {
            this.Helper = helper;
        }

        public ThermalPrinterHelper Helper { get; private set; }

        public string PrintDocumentDescription(string description)
        {
            return this.Helper.PrintCenter(description);
        }

        public string PrintDocumentInfo(DateTime date, string documentId)
        {
            return this.Helper.PrintLeftRight(date.ToString("dd/MM/yyyy hh:mm tt", CultureInfo.InvariantCulture), documentId ?? string.Empty);
        }

        /// <summary>
        /// One item: its name (and code), then "quantity x unit price" with the line total (and
        /// tax code); the extra text, the price adjustment and the description follow when given.
        /// </summary>
        public List<string> Print(int quantity, string name, decimal unitPrice, decimal total, string code, string extra, decimal? priceAdjust, string taxCode, string description)
        {
            var lines = new List<string>();
            lines.AddRange(this.Helper.PrintLeftWrap(string.IsNullOrEmpty(code) ? name : name + " (" + code + ")"));
            lines.Add(this.Helper.PrintLeftRight(quantity + " x " + unitPrice.ToString("F2"), total.ToString("F2") + (string.IsNullOrEmpty(taxCode) ? string.Empty : " " + taxCode)));
            if (!string.IsNullOrEmpty(extra))
                lines.AddRange(this.Helper.PrintLeftWrap("  " + extra));
            if (priceAdjust.HasValue && priceAdjust != 0)
                lines.Add(this.Helper.PrintLeftRight("  Adjust", priceAdjust.Value.ToString("F2")));
            if (!string.IsNullOrEmpty(description))
                lines.AddRange(this.Helper.PrintLeftWrap("  " + description));
            return lines;
        }

        public List<string> PrintSummary(List<Tuple<string, decimal>> items)
        {
            return items.Select(x => this.Helper.PrintLeftRight(x.Item1, x.Item2.ToString("F2"))).ToList();
        }

        /// <summary>
        /// The summary with the item named separateItem set apart below a rule, its value written
        /// with separateFormat (e.g. "{0:F2}") when one is given.
        /// </summary>
        public List<string> PrintSeparateSummary(List<Tuple<string, decimal>> items, string separateItem, string separateFormat)
        {
            var lines = this.PrintSummary(items.Where(x => x.Item1 != separateItem).ToList());
            foreach (var item in items.Where(x => x.Item1 == separateItem))
            {
                lines.Add(this.Helper.PrintLine());
                lines.Add(this.Helper.PrintLeftRight(item.Item1, string.IsNullOrEmpty(separateFormat) ? item.Item2.ToString("F2") : string.Format(separateFormat, item.Item2)));
            }
            return lines;
        }

        /// <summary>
        /// A three-column table: each row's description, taxable amount and tax.
        /// </summary>
        public List<string> PrintTaxableSummary(Tuple<string, string, string> header, List<Tuple<string, decimal, decimal>> rows)
        {
            var lines = new List<string> { this.Helper.PrintLeftCenterRight(header.Item1, header.Item2, header.Item3), this.Helper.PrintLine() };
            lines.AddRange(rows.Select(x => this.Helper.PrintLeftCenterRight(x.Item1, x.Item2.ToString("F2"), x.Item3.ToString("F2"))));
            return lines;
        }
    }

    /// <summary>
    /// Column layout within the printer's width: text on the left, in the centre column
    /// (CenterWidth, after LeftWidth) and right-aligned at the end; what does not fit is cut.
    /// </summary>
    public class ThermalPrinterHelper
    {
        public ThermalPrinterHelper(int width)
        {
            this.Width = width;
            this.CenterWidth = width / 4;
            this.LeftWidth = width / 2;
        }

        public int Width { get; private set; }

        public int LeftWidth { get; set; }

        public int CenterWidth { get; set; }

        public string PrintLine()
        {
            return new string('-', this.Width);
        }

        public string PrintLeft(string text)
        {
            return cut(text, this.Width);
        }

        public string PrintCenter(string text)
        {
            text = cut(text, this.Width);
            return new string(' ', (this.Width - text.Length) / 2) + text;
        }

        public string PrintLeftRight(string left, string right)
        {
            right = cut(right, this.Width);
            left = cut(left, Math.Max(0, this.Width - right.Length - 1));
            return left + new string(' ', this.Width - left.Length - right.Length) + right;
        }

        public string PrintLeftCenterRight(string left, string center, string right)
        {
            left = cut(left, Math.Max(0, this.LeftWidth - 1)).PadRight(this.LeftWidth);
            center = cut(center, this.CenterWidth).PadLeft(this.CenterWidth);
            var rest = Math.Max(0, this.Width - this.LeftWidth - this.CenterWidth);
            return left + center + cut(right, rest).PadLeft(rest);
        }

        /// <summary>
        /// The left text wrapped over as many lines as it needs; the right text ends the last.
        /// </summary>
        public List<string> PrintLeftRightWrap(string left, string right)
        {
            right = right ?? string.Empty;
            var lines = wrap(left ?? string.Empty, Math.Max(1, this.Width - right.Length - 1));
            lines[lines.Count - 1] = this.PrintLeftRight(lines[lines.Count - 1], right);
            return lines;
        }

        public List<string> PrintLeftWrap(string text)
        {
            return wrap(text ?? string.Empty, this.Width);
        }

        private static List<string> wrap(string text, int width)
        {
            var lines = new List<string>();
            for (var i = 0; i < text.Length; i += width)
                lines.Add(text.Substring(i, Math.Min(width, text.Length - i)));
            if (lines.Count == 0)
                lines.Add(string.Empty);
            return lines;
        }

        private static string cut(string text, int width)
        {
            text = text ?? string.Empty;
            return text.Length > width ? text.Substring(0, width) : text;
        }
    }
}
