/*
 * Wraps a document as an email attachment record. It either renders a ReportViewer's local report
 * to PDF bytes, or takes a file name and bytes the caller already has. EmailAttachmentVM carries
 * the bytes together with the document's id, type, name and file name.
 */
using Microsoft.Reporting.WinForms;

namespace ObsaLin.Applications
{
    public class EmailAttachmentPreparer
    {
        public static EmailAttachmentVM PrepareAttachment(ReportViewer reportViewer, int id, string type, string name)
        {
            //Variables
            string[] streams;
            Warning[] warnings;
            string mimeType;
            string encoding;
            string extension;

            //Setup the report viewer object and get the array of bytes
            byte[] bytes = reportViewer.LocalReport.Render("PDF", null, out mimeType, out encoding, out extension, out streams, out warnings);

            // The file name is always the report's DisplayName with ".pdf" added, to match the PDF
            // format used for rendering.
            return new EmailAttachmentVM
            {
                DocumentId = id,
                DocumentName = name,
                DocumentType = type,

                FileName = reportViewer.LocalReport.DisplayName + ".pdf",
                Data = bytes,
            };
        }

        /// <summary>
        /// Internal, so only this assembly can pass in bytes that were rendered elsewhere; the
        /// array reference is stored as given, not copied.
        /// </summary>
        internal static EmailAttachmentVM PrepareAttachment(string file, byte[] stream, int id, string type, string name)
        {
            return new EmailAttachmentVM
            {
                DocumentId = id,
                Data = stream,

                DocumentName = name,
                DocumentType = type,

                FileName = file,
            };
        }
    }

    public class EmailAttachmentVM
    {
        public string DocumentType { get; set; }
        public string DocumentName { get; set; }

        public string FileName { get; set; }
        public byte[] Data { get; set; }
        public int DocumentId { get; set; }
    }
}
