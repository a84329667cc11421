/*
 * Lets the user edit a company profile and, above all, give it a logo by dropping a file or
 * picking one in a dialog. A chosen file is opened, limited to 5 MB, and decoded by a decoder
 * picked from its extension. Its raw bytes are then stored in Model.Logo and its first frame is
 * shown through CompanyLogo. The image type the decoder settles on is kept in logoType and copied
 * to Model.LogoType only when preSave runs. When the view is opened on a profile that already has
 * a logo, the stored bytes are decoded again using the stored type.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;

namespace ObsaLin.Applications
{
    /// <summary>
    /// View mode for CompanyProfile Edit or CompanyProfile New. Both views could bind to this ViewModel.
    /// </summary>
    public class CompanyProfileEditVM : GrasslandEditVM<CompanyProfile>
    {
        #region - Constructor -
        public CompanyProfileEditVM()
        {
        }
        #endregion

        #region - Methods -
        #region - Image Related - 
        private DelegateCommand<IDataObject> dropCommand;

        public ICommand DropCommand
        {
            get { return dropCommand ?? (dropCommand = new DelegateCommand<IDataObject>(Drop, CanDrop)); }
        }

        private void Drop(IDataObject item)
        {
            // GetData gives null when the drop holds no files, and only the first of several
            // dropped files is used.
            var droppedPath = (string[])item.GetData(DataFormats.FileDrop);
            if (droppedPath == null || droppedPath.Length == 0)
                return;
            loadImage(droppedPath[0]);
        }

        private bool CanDrop(IDataObject item)
        {
            return true;
        }

        private void loadImage(string path)
        {
            FileStream opened;
            try
            {
                // FileShare.ReadWrite lets the logo be read even while another program has the
                // file open for writing.
                opened = System.IO.File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // A dropped folder, or a file another program holds or that may not be read.
                MessageBox.Show(ex.Message);
                return;
            }
            using (FileStream fileStream = opened)
            {
                // The limit is 5 × 1024 × 1024 = 5,242,880 bytes, and a file of exactly that size
                // is still accepted.
                if (fileStream.Length > 1024 * 1024 * 5)
                {
                    MessageBox.Show("Image size must be less than 5MB.");
                    return;
                }

                // setDecoder overwrites logoType as soon as it recognises a type, so the old value
                // is kept here to restore it if decoding later fails.
                var type = logoType;
                try
                {
                    //Read the image
                    var companyLogoProperties = setDecoder(fileStream, path);

                    //Save the image
                    var ms = new MemoryStream();
                    // Building the decoder has already read the stream, so it is rewound first, or
                    // the copy would store no bytes.
                    fileStream.Position = 0;
                    fileStream.CopyTo(ms);
                    Model.Logo = ms.ToArray();
                    //Set the image to display
                    CompanyLogo = companyLogoProperties.Frames[0];
                }
                catch (ArgumentException ex)
                {
                    // Here setDecoder matched no type and threw before setting logoType, so there
                    // is nothing to restore.
                    MessageBox.Show(ex.Message);
                }
                catch (Exception ex) when (ex is FileFormatException || ex is NotSupportedException)
                {
                    // A damaged image, one whose content does not match its extension, or a file
                    // no decoder knows, such as a document named logo.png. The logo shown stays,
                    // so the type the decoder took from the file is put back.
                    logoType = type;
                    MessageBox.Show(ex.Message);
                }
            }
        }

        private void loadImage()
        {
            //Read the image
            try
            {
                MemoryStream stream = new MemoryStream(Model.Logo);
                // Model.LogoType holds a MIME string such as "image/png", which setDecoder accepts
                // just as it accepts a file extension.
                var companyLogoProperties = setDecoder(stream, Model.LogoType);
                CompanyLogo = companyLogoProperties.Frames[0];
            }
            catch (ArgumentException ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void removeImage()
        {
            // Clearing logoType as well means the next save writes no logo type along with the
            // empty logo.
            CompanyLogo = null;
            logoType = null;
            Model.Logo = null;
        }

        private BitmapSource companyLogo;
        public BitmapSource CompanyLogo
        {
            get { return companyLogo; }
            set
            {
                companyLogo = value;

                RaisePropertyChanged(() => CompanyLogo);
                // HasImage and NoImage are both computed from companyLogo, so bindings to them are
                // refreshed here with every change.
                RaisePropertyChanged(() => HasImage);
                RaisePropertyChanged(() => NoImage);
            }
        }

        private string logoType { get; set; }

        public bool HasImage
        {
            get { return !(companyLogo == null); }
        }

        public bool NoImage
        {
            get { return companyLogo == null; }
        }

        private BitmapDecoder setDecoder(Stream stream, string path)
        {
            // Lowercasing makes "Logo.JPG" end in ".jpg", so it picks the JPEG decoder, and the
            // same string is checked against the MIME names used when reloading a stored logo.
            path = path.ToLowerInvariant();
            if (path.EndsWith(".jpg") || path.EndsWith(".jpeg") || path == "image/jpeg")
            {
                logoType = "image/jpeg";
                // BitmapCacheOption.OnLoad decodes the image while the decoder is built, so the
                // frame can still be shown after the file stream is disposed.
                return new JpegBitmapDecoder(stream,
                            BitmapCreateOptions.PreservePixelFormat,
                            BitmapCacheOption.OnLoad);
            }
            if (path.EndsWith("png") || path == "image/png")
            {
                logoType = "image/png";
                return new PngBitmapDecoder(stream,
                    BitmapCreateOptions.PreservePixelFormat,
                    BitmapCacheOption.OnLoad);
            }
            if (path.EndsWith("gif") || path == "image/gif")
            {
                logoType = "image/gif";
                return new GifBitmapDecoder(stream,
                    BitmapCreateOptions.PreservePixelFormat,
                    BitmapCacheOption.OnLoad);
            }
            if (path.EndsWith("bmp") || path == "image/bmp")
            {
                logoType = "image/bmp";
                return new BmpBitmapDecoder(stream,
                    BitmapCreateOptions.PreservePixelFormat,
                    BitmapCacheOption.OnLoad);
            }
            throw new ArgumentException("File format not supported");
        }

        #region - Browse Command - 
        private DelegateCommand browseCommand;
        /// <summary>
        /// Gets the BrowseCommand.
        /// </summary>
        public ICommand BrowseCommand
        {
            get { return browseCommand ?? (browseCommand = new DelegateCommand(browse, canBrowse)); }
        }
        private void browse()
        {
            // Configure open file dialog box
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

            // The "All files" entry lets any file be picked, and setDecoder then turns down
            // extensions it does not know.
            dlg.Filter = "Images (*.gif, *.png, *.jpg, *.jpeg, *.bmp)|*.gif; *.png; *.jpg; *.jpeg; *.bmp|All files (*.*)|*.*";
            dlg.RestoreDirectory = true;

            // Open document
            if (dlg.ShowDialog().Value)
            {
                this.loadImage(dlg.FileName);
            }
        }

        private bool canBrowse()
        {
            return true;
        }
        #endregion

        private DelegateCommand removeCommand;
        /// <summary>
        /// Gets the removeCommand.
        /// </summary>
        public ICommand RemoveCommand
        {
            get { return removeCommand ?? (removeCommand = new DelegateCommand(Remove, CanRemove)); }
        }
        private void Remove()
        {
            removeImage();
        }

        private bool CanRemove()
        {
            return true;
        }
        #endregion

        protected override bool preSave(out bool isNew)
        {
            // logoType is only a view-model field, so it reaches the model here just before the
            // base save.
            Model.LogoType = logoType;
            return base.preSave(out isNew);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            if (navigationContext != null)
            {
                // Model is read only after the base handler has run, and decoding is skipped when
                // the profile has no logo.
                if (Model.Logo != null)
                {
                    loadImage();
                }
            }
        }
        #endregion
    }
}
