/*
 * Supplies two fixed attachment rows, for example as sample data for the attachment view. The
 * first row's icon is built from the system exclamation icon and set through the Icon setter, so
 * the getter returns it without touching any file. The second row builds its icon on first read,
 * like any other row.
 */
using Grassland.Enterprise.Applications;
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Windows.Media.Imaging;
using System.Drawing.Imaging;
using Grassland.Enterprise.Domain;

namespace ObsaLin.Applications
{
    public class AttachmentsVSample
    {
        private AttachmentVM attachment1;

        private AttachmentVM attachment2;

        public AttachmentsVSample()
        {
            
            attachment1 = new AttachmentVM(new Attachment(){ Name = "Test0012.pdf", Path = "Test0012.pdf" }, localSystem: true);
            MemoryStream memoryStream = new MemoryStream();

            // Encoded to PNG and rewound so BitmapImage reads it from the start.
            System.Drawing.SystemIcons.Exclamation.ToBitmap().Save(memoryStream, ImageFormat.Png);
            BitmapImage iconBitmapImage = new BitmapImage();
            iconBitmapImage.BeginInit();
            memoryStream.Seek(0, SeekOrigin.Begin);
            iconBitmapImage.StreamSource = memoryStream;
            iconBitmapImage.EndInit();
            attachment1.Icon = iconBitmapImage;
            attachment1.Model.Extension.AddedOn = DateTime.Now;
            attachment2 = new AttachmentVM(new Attachment() { Name = "Test0012.xls", Path = "Test0012.xls" }, localSystem: true);
        }

        public IEnumerable<AttachmentVM> AttachmentList
        {
            get
            {
                // A new list on each read, holding the same two rows.
                return new List<AttachmentVM>() {attachment1,attachment2 };

            }

        }
    }
}
