/*
 * Keeps one picture per product in a ProductPictures folder under the local data folder. Each file
 * is named by the product id padded to five digits plus the original extension, so id 42 with a
 * PNG is stored as 00042.png. SetModel creates the folder if needed and loads the matching
 * picture, the drop command validates and copies a dropped file in, and RemoveImage deletes it. A
 * product not yet saved has id 0, so its picture is stored as 00000 with its extension.
 * SavingModel records that the product is new, and ModelSaved, which must run after it, renames
 * that file to the id the product has after saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Grassland.Applications;
using Microsoft.Practices.Prism.ViewModel;
using ObsaLin.Common;
using Grassland.Infrastructure;
using System.IO;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using Grassland.Enterprise.Domain;
using Grassland.Domain;
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Infrastructure.Interaction;
using System.Windows.Forms;
using MessageBox = System.Windows.Forms.MessageBox;
using IDataObject = System.Windows.IDataObject;
using DataFormats = System.Windows.Forms.DataFormats;

namespace Grassland.Enterprise.Applications {
    /// <summary>
    /// Sample data holding eight placeholder strings, rebuilt as a new list on every read.
    /// </summary>
    public class ProductPhotosVSample {
        public List<object> Photos => new List<dynamic>() {
            "Photo 1",
            "Photo 2",
            "Photo 3",
            "Photo 4",
            "Photo 5",
            "Photo 6",
            "Photo 7",
            "Photo 8"
        };
    }


    [AutoCommands]
    public class ProductPhotosVM : NotificationObject, IFormExtension {
        [Dependency]
        public IAttachmentStreamService AttachmentStreamService { get; set; }

        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }

        public InterestEntity Model { get; set; }

        string attachmentPath;
        /// <summary>
        /// Extensions checkError accepts, written in lowercase to match the lowered extension it
        /// compares against.
        /// </summary>
        List<string> supportFileTypes = new List<string>() { ".jpg", ".jpeg", ".png", ".gif", ".bmp" };

        public ProductPhotosVM(ILocalSettingsManager localSettingsManager) {
            attachmentPath = Path.Combine(localSettingsManager.CurrentDataFolder, "ProductPictures");
        }

        List<ProductPhotoVM> photos;
        /// <summary>
        /// Holds zero or one entry. Both SetModel and Drop assign a new list instead of changing
        /// the old one, because only the setter raises the change notification.
        /// </summary>
        public List<ProductPhotoVM> Photos {
            get { return photos; }
            set {
                photos = value;
                RaisePropertyChanged(() => Photos);
            }
        }
        /// <summary>
        /// Decodes the picture at path and returns its first frame, or shows a message and returns
        /// null.
        /// </summary>
        private BitmapSource loadImage(string path) {
            using (FileStream fileStream = File.Open(path, FileMode.Open, FileAccess.Read)) {
                if (fileStream.Length > 5 * 1024 * 1024) MessageBox.Show("Image size must be less than 5MB.");
                try {
                    // The decoder is picked by file extension. An unknown extension throws
                    // ArgumentException, and a damaged picture or one whose content does not match
                    // its extension makes the decoder throw; either is shown to the user, and null
                    // is returned.
                    BitmapDecoder decoder = SetDecoder(fileStream, path);

                    MemoryStream buf = new MemoryStream();
                    fileStream.Position = 0;
                    fileStream.CopyTo(buf);
                    // BitmapCacheOption.OnLoad makes the decoder read the whole picture when it is
                    // created, so the frame stays usable after the using block closes the file.
                    return decoder.Frames[0];
                } catch (Exception ae) when (ae is ArgumentException || ae is FileFormatException || ae is NotSupportedException) {
                    MessageBox.Show(ae.Message);
                }
            }
            return null;
        }

        /// <summary>
        /// Picks the WPF decoder matching the file's extension. Its four branches cover the five
        /// extensions in supportFileTypes, with .jpg and .jpeg sharing the JPEG decoder.
        /// </summary>
        private BitmapDecoder SetDecoder(Stream stream, string path) {
            // The extension is matched in any case, so PHOTO.JPG is read as a JPEG.
            path = path.ToLowerInvariant();
            if (path.EndsWith(".jpg") || path.EndsWith(".jpeg")) {
                return new JpegBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            } else if (path.EndsWith(".png")) {
                return new PngBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            } else if (path.EndsWith(".gif")) {
                return new GifBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            } else if (path.EndsWith(".bmp")) {
                return new BmpBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            } else {
                throw new ArgumentException("File format not supported");
            }
        }

        /// <summary>
        /// For a product that was new, the picture saved as 00000 is renamed to the product's id
        /// with the same extension; for example, 00000.png becomes 00057.png for id 57.
        /// </summary>
        public void ModelSaved<T>(T model) {
            if (isNew) {
                string fileName = Directory.GetFiles(attachmentPath).FirstOrDefault(x => Path.GetFileNameWithoutExtension(x) == string.Format("{0:D5}", 0));
                if (fileName != null) {
                    string fileExt = Path.GetExtension(fileName);
                    File.Move(fileName, Path.Combine(attachmentPath, string.Format("{0:D5}", (model as Product).Id) + fileExt));
                }
            }
        }

        /// <summary>
        /// Set by SavingModel when the product's id is 0, and read by ModelSaved to decide whether
        /// the 00000 picture should be renamed.
        /// </summary>
        public bool isNew;
        public void SavingModel<T>(T model) {
            isNew = (model as Product).Id == 0;
        }
        Product product;
        /// <summary>
        /// Keeps the product for Drop and RemoveImage, which name files by its id, then rebuilds
        /// Photos from disk. Photos gets one entry if a file named with the padded id exists, and
        /// none otherwise.
        /// </summary>
        public void SetModel<T>(T model) {
            product = model as Product;
            List<ProductPhotoVM> photoList = new List<ProductPhotoVM>();
            // Creating the folder here lets the later GetFiles calls in ModelSaved, Drop and
            // RemoveImage find it, as long as SetModel has run first.
            if (!Directory.Exists(attachmentPath)) Directory.CreateDirectory(attachmentPath);
            // If several files share the id with different extensions, only the first one found is
            // shown.
            string imageFile = Directory.GetFiles(attachmentPath).FirstOrDefault(x => Path.GetFileNameWithoutExtension(x) == string.Format("{0:D5}", product.Id));
            if (imageFile != null) {
                // loadImage can return null, and the entry then holds no picture.
                var vm = new ProductPhotoVM() { Photo = loadImage(imageFile) };
                photoList.Add(vm);
            }
            Photos = photoList;
        }


        DelegateCommand<object> dropCommand;
        public ICommand DropCommand {
            get {
                // The command is created on first use and reused after that. CanDrop always allows
                // it, so all filtering happens inside Drop.
                return dropCommand ?? (dropCommand = new DelegateCommand<object>(Drop, CanDrop));
            }
        }

        private void Drop(object item) {
            IDataObject data = item as IDataObject;
            string[] filePaths = (string[])data.GetData(DataFormats.FileDrop);
            // A drop that carries no file list, such as plain text, is ignored.
            if (filePaths == null) { return; }
            var errorMessage = string.Empty;

            // Every dropped path is checked, and the first failing one supplies the message, with
            // checkError run again on it to get the text. When all paths pass, only the first is
            // copied, so dropping three valid pictures keeps just the first.
            var path = filePaths.FirstOrDefault(x => !string.IsNullOrEmpty(checkError(x)));
            if (path != null) {
                errorMessage = checkError(path);
            }
            if (!string.IsNullOrEmpty(errorMessage)) {
                InteractionService.Raise(new Alert {
                    Title = "File not valid",
                    Content = errorMessage
                });
            } else {
                // The target keeps the dropped file's extension. Copy overwrites a file with the
                // same extension, and an older picture with another extension is then deleted, so
                // the new picture is the only one found under the product's id.
                string fullName = Path.Combine(attachmentPath, string.Format("{0:D5}", product.Id) + Path.GetExtension(filePaths.First()));
                File.Copy(filePaths.First(), fullName, true);
                Directory.GetFiles(attachmentPath)
                .Where(x => Path.GetFileNameWithoutExtension(x) == string.Format("{0:D5}", product.Id) && !string.Equals(x, fullName, StringComparison.OrdinalIgnoreCase)).ToList()
                .ForEach(x => File.Delete(x));
                // Clears any read-only flag copied over from the source file, so a later
                // overwriting Copy or a Delete on this file does not fail.
                File.SetAttributes(fullName, File.GetAttributes(fullName) & ~FileAttributes.ReadOnly);
                var vm = new ProductPhotoVM() { Photo = loadImage(fullName) };
                Photos = new List<ProductPhotoVM>() { vm };
            }
        }

        /// <summary>
        /// Returns the reason a path is refused, or null if it is accepted. The checks run in
        /// order: existence, then extension, then size.
        /// </summary>
        private string checkError(string filePath) {
            // File.Exists is false for a folder, so a dropped folder is refused here.
            if (!File.Exists(filePath)) return "Only file accepted";

            var file = Path.GetFileName(filePath);
            // Only the picture types SetDecoder reads are taken, in any case.
            if (!supportFileTypes.Contains(Path.GetExtension(file).ToLowerInvariant())) return "File format not supported";
            var fileInfo = new FileInfo(filePath);
            // The limit is 2,000,000 bytes, a little under 2 MiB, and a file of exactly that size
            // still passes.
            if (fileInfo.Length > 2000000) return "File can not larger than 2 MB";
            return null;
        }
        private bool CanDrop(object item) {
            return true;
        }

        [AutoCommand]
        public void RemoveImage(ProductPhotoVM item) {
            var result = MessageBox.Show("Are you sure to remove this picture?", "Delete Confirmation", MessageBoxButtons.YesNo);
            if (result == DialogResult.Yes) {
                var imgs = Directory.GetFiles(attachmentPath)
                .Where(x => Path.GetFileNameWithoutExtension(x) == string.Format("{0:D5}", product.Id)).ToList();
                imgs.ForEach(x => File.Delete(x));
                SetModel(product);
            }
        }
        public string ViewName {
            get { return "Photos"; }
        }
    }
    /// <summary>
    /// Wraps one decoded picture for binding. Photo is null when decoding failed.
    /// </summary>
    public class ProductPhotoVM : NotificationObject {
        public BitmapSource Photo { get; set; }
        public Attachment Attachment { get; set; }
    }
}
