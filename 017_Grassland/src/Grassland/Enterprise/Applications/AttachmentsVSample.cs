/*
 * Sample data with two attachment view models, a PDF with an icon and an added-on time and a
 * spreadsheet without either, for showing the attachment list.
 */
namespace Grassland.Enterprise.Applications
{
    using Grassland.Domain;
    using Grassland.Enterprise.Domain;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Windows.Media.Imaging;

    public class AttachmentsVSample
    {
        private AttachmentVM attachment1;

        private AttachmentVM attachment2;

        public AttachmentsVSample()
        {
            this.attachment1 = new AttachmentVM(new Attachment()
            {
                Name = "Test0012.pdf",
                Path = "Test0012.pdf"
            }, true);
            MemoryStream memoryStream = new MemoryStream();
            SystemIcons.Exclamation.ToBitmap().Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            // Save leaves the stream position at its end; rewinding lets BitmapImage read the PNG
            // bytes from the start.
            memoryStream.Seek(0, System.IO.SeekOrigin.Begin);
            bitmapImage.StreamSource = memoryStream;
            bitmapImage.EndInit();
            this.attachment1.Icon = bitmapImage;
            ((dynamic)((GrasslandStandardEntity)this.attachment1.Model).Extension).AddedOn = DateTime.Now;
            this.attachment2 = new AttachmentVM(new Attachment()
            {
                Name = "Test0012.xls",
                Path = "Test0012.xls"
            }, true);
        }

        public IEnumerable<AttachmentVM> AttachmentList
        {
            get
            {
                // Builds a new list on each read, always holding the same two items.
                return new List<AttachmentVM>()
                {
                    this.attachment1,
                    this.attachment2
                };
            }
        }
    }
}
