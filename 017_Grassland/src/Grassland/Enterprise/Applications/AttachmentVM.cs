/*
 * Wraps one attachment record for display and tracks where its file lives. The file is either a
 * local file that was picked but not yet uploaded (AddedPath) or a stored copy under the
 * attachment root in the user's Personal folder, found by appending Model.Path. UpdateFileStatus
 * sets FileNotFound from whichever of the two is set, falling back to the record's own FileFound
 * flag, and ShowDownload and the list's commands read that result. Icon is built lazily from the
 * file's associated shell icon or from the record's Base64 icon, then cached.
 */
using System;
using Microsoft.Practices.Prism.ViewModel;
using Grassland.Enterprise.Domain;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Drawing.Imaging;
using Grassland.Domain;
using System.Windows.Media;
using ObsaLin.Common;
using System.IO;

namespace Grassland.Enterprise.Applications
{
    ///<summary>
    /// Attachment view model
    /// </summary>
    public class AttachmentVM : NotificationObject
    {
        private Attachment model;
        private BitmapImage icon;
        private bool toSave;
        private bool saving;
        /// <summary>
        /// Set only by UpdateFileStatus; FileNotFound exposes it and raises no change notification
        /// of its own.
        /// </summary>
        private bool fileNotFound;

        public bool LocalSystem { get; set; }
        /// <summary>
        /// The main constructor runs UpdateFileStatus before any object initializer sets AddedPath,
        /// so callers that set AddedPath that way must call UpdateFileStatus again.
        /// </summary>
        public AttachmentVM():this(new Attachment(),true)
        {

        }

        /// <summary>
        /// Relative root joined to the Personal folder. Model.Path is appended with no separator,
        /// so it has to begin with one: \Customer\42_a.pdf resolves to
        /// &lt;Personal&gt;\&lt;root&gt;\Customer\42_a.pdf.
        /// </summary>
        private string AttachmentPath = "Grassland" + Path.DirectorySeparatorChar + "Attachments";

        public AttachmentVM(Attachment model, bool localSystem = true)
        {
            this.model = model;
            this.LocalSystem = localSystem;
            UpdateFileStatus();
        }

        public Attachment Model
        {
            get
            { return model; }
            set
            {
                model = value;
                this.RaisePropertyChanged(() => Model);
            }
        }

        public string AddedPath { get; set; }
        //
        // Summary:
        //     return the icon of the file
        //
        // Returns:
        //     icon.
        public BitmapImage Icon
        {
            get
            {
                // A null result is not cached, so a missing file is looked up again on each read.
                if (icon != null) { return icon; }
                // When both AddedPath and Model.Path are set, the icon from the stored path below
                // replaces this one.
                if (!string.IsNullOrEmpty(AddedPath)){icon = prepareIcon(AddedPath);}
                if (!string.IsNullOrEmpty(Model.Path)) 
                {
                    string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) ;
                    icon = prepareIcon(path + Path.DirectorySeparatorChar + AttachmentPath + Model.Path);
                }
                else if (string.IsNullOrEmpty(AddedPath) && !string.IsNullOrEmpty(Model.IconBase64))
                {
                    // A null path sends prepareIcon to its Base64 branch, which is only reached
                    // when both paths are empty.
                    icon = prepareIcon(null);
                }

                return icon;
            }
            set { icon = value; }
        }

        /// <summary>
        /// The branch depends on whether either path property is set, not on filePath. With a path
        /// set but the file absent, it returns null.
        /// </summary>
        private BitmapImage prepareIcon(string filePath)
        {
            BitmapImage bitmapImage = null;
            if (!string.IsNullOrEmpty(AddedPath) || !string.IsNullOrEmpty(Model.Path))
            {
                if (File.Exists(filePath))
                {
                    MemoryStream memoryStream = new MemoryStream();
                    // ExtractAssociatedIcon gives the icon the shell shows for the file's type; it
                    // is re-encoded as PNG so BitmapImage can read it.
                    Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(filePath);
                    if (icon != null)
                    {
                        icon.ToBitmap().Save(memoryStream, ImageFormat.Png);
                        BitmapImage iconBitmapImage = new BitmapImage();
                        iconBitmapImage.BeginInit();
                        // Save left the stream position at the end; without this rewind EndInit
                        // would find no bytes to read.
                        memoryStream.Seek(0, SeekOrigin.Begin);
                        iconBitmapImage.StreamSource = memoryStream;
                        iconBitmapImage.EndInit();
                        bitmapImage = iconBitmapImage;
                    }

                }
            }
            else
            {
                // Throws FormatException when IconBase64 is not valid Base64.
                var buffer = Convert.FromBase64String(Model.IconBase64);
                MemoryStream memoryStream = new MemoryStream(buffer);
                BitmapImage iconBitmapImage = new BitmapImage();
                iconBitmapImage.BeginInit();
                memoryStream.Seek(0, SeekOrigin.Begin);
                iconBitmapImage.StreamSource = memoryStream;
                iconBitmapImage.EndInit();
                bitmapImage = iconBitmapImage;
            }

            return bitmapImage;
        } 

        public bool ToSave
        {
            get
            { return toSave; }
            set
            {
                toSave = value;
                this.RaisePropertyChanged(() => ToSave);
                // ShowDownload reads AddedPath, and SaveAttachments clears AddedPath before
                // resetting ToSave, so this is where bindings re-read it after an upload.
                this.RaisePropertyChanged(() => ShowDownload);
            }
        }

        public bool Saving
        {
            get
            { return saving; }
            set
            {
                saving = value;
                this.RaisePropertyChanged(() => Saving);
                // AddedOn is re-read here because a finished upload creates the stored file whose
                // creation time it returns.
                this.RaisePropertyChanged(()=>AddedOn);

            }
        }

        /// <summary>
        /// Creation time of the stored copy, or null for rows that are only local or whose stored
        /// file is missing.
        /// </summary>
        public DateTime? AddedOn
        {
            get
            {
                
                if (!string.IsNullOrEmpty(Model.Path))
                {
                    
                    string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) ;
                    if (File.Exists(path + Path.DirectorySeparatorChar + AttachmentPath + Model.Path))
                    {
                        return File.GetCreationTime(path+System.IO.Path.DirectorySeparatorChar +AttachmentPath + Model.Path);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Priority: a local AddedPath wins, then the stored Model.Path, then the record's
        /// FileFound flag when neither path is known.
        /// </summary>
        public void UpdateFileStatus()
        {
            string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) ;
            if (!string.IsNullOrEmpty(AddedPath))
            {
                if(File.Exists(AddedPath)){ fileNotFound = false; return;}
                fileNotFound = true; return;
            }
            else if (!string.IsNullOrEmpty(Model.Path))
            {

                if (File.Exists(path + Path.DirectorySeparatorChar + AttachmentPath + Model.Path)) { fileNotFound = false; return; }
                fileNotFound = true; return;
            }
            // Reached only when both paths are empty.
            fileNotFound = !Model.FileFound;

        }


        public bool FileNotFound
        {
            get
            { 
                return this.fileNotFound; 
            }
        }

        public bool ShowDownload
        {
            get
            {
                // True only for stored rows whose file exists; unsaved local rows are opened
                // instead of downloaded.
                return !FileNotFound && string.IsNullOrEmpty(AddedPath);
            }
        }
    }
}
