/*
 * Backs the layout settings screen, where a floor image and the numbered order points placed on it
 * are edited. OnNavigatedTo loads the first stored Layout with its OrderPoints into Model and
 * copies the points into OrderPoints. Model is null until then, and the image and Accept code
 * dereferences it. A browsed image file is size-checked, decoded by SetDecoder, and kept both as
 * raw bytes and a MIME type on Model and as the decoded frame in LayoutImage. Table edits change
 * only OrderPoints; Accept merges them into Model.OrderPoints and submits the Layout through
 * Service, while Reject leaves without submitting.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Grassland.Business.FNB.Domains;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using Microsoft.Win32;
using System.Windows.Media.Imaging;
using System.IO;
using Xceed.Wpf.Toolkit;
using System.Xml.Serialization;

namespace Grassland.Business.FNB
{
    public class LayoutSettingsVM : NotificationObject, INavigationAware
    {

        BitmapSource layoutImage;
        ObservableCollection<OrderPoint> orderPoints;
        DelegateCommand browseCommand;
        DelegateCommand removeCommand;
        DelegateCommand acceptCommand;
        DelegateCommand rejectCommand;
        DelegateCommand removeTableCommand;
        DelegateCommand generateTableCommand;

        [Dependency]
        public IServiceBase<Layout> Service { get; set; }

        [Dependency]
        public IServiceBase<OrderPoint> OrderPointService { get; set; }

        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }

        public Layout Model { get; set; }
        /// <summary>
        /// Setting it also raises HasImage and NoImage, since both are computed from the same field
        /// and bound views would otherwise keep the old visibility.
        /// </summary>
        public BitmapSource LayoutImage
        {
            get { return layoutImage; }
            set
            {
                layoutImage = value;
                RaisePropertyChanged(() => LayoutImage);
                RaisePropertyChanged(() => HasImage);
                RaisePropertyChanged(() => NoImage);
            }
        }

        public string ViewName
        {
            get { return "Layout Settings"; }
        }

        public bool HasImage
        {
            get { return !(layoutImage == null); }
        }

        public bool NoImage
        {
            get { return layoutImage == null; }
        }
        /// <summary>
        /// Pixel size of one order point, read from FNBConfiguration in the constructor;
        /// generateTable uses it to space the grid.
        /// </summary>
        public int OrderPointHeight { get; set; }
        public int OrderPointWidth { get; set; }
        /// <summary>
        /// Number of tables generateTable adds, placed ten per row.
        /// </summary>
        public int GenerateCount { get; set; }

        public LayoutSettingsVM(IConfigurationManager configurationManager)
        {
            OrderPoints = new ObservableCollection<OrderPoint>();

            using (var entities = new FNBContext())
            {
                var x = entities.Layouts.ToList();
            }

            OrderPointHeight = configurationManager.Set<FNBConfiguration>().Get(x => x.Layout.OrderPoint.Height);
            OrderPointWidth = configurationManager.Set<FNBConfiguration>().Get(x => x.Layout.OrderPoint.Width);
        }

        public ObservableCollection<OrderPoint> OrderPoints
        {
            get { return orderPoints; }
            set
            {
                orderPoints = value;
                RaisePropertyChanged(() => OrderPoints);
            }
        }

        /// <summary>
        /// Appends a table at the given position, truncating the coordinates to whole pixels; its
        /// Number is the current count plus one, so with three points the new one gets 4.
        /// </summary>
        internal void AddTable(double x, double y)
        {            
            OrderPoints.Add(new OrderPoint()
            {
                Number = OrderPoints.Count + 1,
                Top = (int)y,
                Left = (int)x
            });
        }

       
        #region BrowseCommand

        public ICommand BrowseCommand
        {
            get
            {
                return browseCommand ?? (browseCommand =
                    new DelegateCommand(browse, canBrowse));
            }
        }

        private void browse()
        {
            var dialog = new OpenFileDialog();            

            dialog.Filter = "Images (*.gif, *.png, *.jpg, *.jpeg, *.bmp)" +
                "|*.gif; *.png; *.jpg; *.jpeg; *.bmp" +
                "|All files (*.*)|*.*";
            dialog.RestoreDirectory = true;

            // ShowDialog returns a nullable bool, which is true only when the user confirmed a
            // file.
            if (dialog.ShowDialog().Value == true)
            {
                loadImage(dialog.FileName);
            }            
        }

        private bool canBrowse()
        {
            return true;
        }

        #endregion

        /// <summary>
        /// Files over 5,242,880 bytes are rejected, and exactly 5 MB is accepted. A file that
        /// cannot be opened (held by another program, or not readable) is shown as a message, as
        /// are the decoder's ArgumentException, FileFormatException and NotSupportedException.
        /// </summary>
        private void loadImage(string path)
        {
            FileStream opened;
            try
            {
                // FileShare.ReadWrite lets the file be read even while another program has it open
                // for writing.
                opened = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                MessageBox.Show(ex.Message);
                return;
            }
            using (var stream = opened)
            {
                if (stream.Length > (1024 * 1024 * 5))
                {
                    MessageBox.Show("Image size must be less than 5 MB.");
                    return;
                }

                // SetDecoder overwrites Model.ImageType before decoding can fail, so the previous
                // type is kept here to be restored.
                var imageType = Model.ImageType;
                try
                {
                    // With BitmapCacheOption.OnLoad the decoder reads the whole stream while it is
                    // being built.
                    var decoder = SetDecoder(stream, path);
                    var ms = new System.IO.MemoryStream();
                    // The decoder has moved the stream's position, so the stream is rewound before
                    // its raw bytes are copied into Model.Image.
                    stream.Position = 0;
                    stream.CopyTo(ms);
                    Model.Image = ms.ToArray();
                    LayoutImage = decoder.Frames[0];
                }
                catch (ArgumentException ex)
                {
                    MessageBox.Show(ex.Message);
                }
                catch (Exception ex) when (ex is FileFormatException || ex is NotSupportedException)
                {
                    // A damaged image, one whose content does not match its extension, or a file
                    // no decoder knows, such as a document named layout.png. The stored image
                    // stays, so the type SetDecoder took from the file is put back.
                    Model.ImageType = imageType;
                    MessageBox.Show(ex.Message);
                }
            }
        }

        #region RemoveCommand

        public ICommand RemoveCommand
        {
            get
            {
                return removeCommand ?? (removeCommand =
                    new DelegateCommand(Remove, CanRemove));
            }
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

        /// <summary>
        /// Clears the display and both stored fields; the store changes only when Accept submits
        /// Model.
        /// </summary>
        private void removeImage()
        {
            LayoutImage = null;
            Model.Image = null;
            Model.ImageType = null;
        }

        /// <summary>
        /// Redisplays the image already stored on Model, passing the saved ImageType to SetDecoder
        /// as the selector, so a stored "image/png" picks the PNG decoder.
        /// </summary>
        private void loadImage()
        {
            if (Model.Image == null)
                return;

            try
            {
                var imageData = Model.Image;
                var stream = new System.IO.MemoryStream(imageData);
                var decoder = SetDecoder(stream, Model.ImageType);
                LayoutImage = decoder.Frames[0];
            }
            catch (ArgumentException ex)
            {
                MessageBox.Show(ex.Message);                
            }
        }

        /// <summary>
        /// Chooses the decoder from either the ending of a file path, compared case-insensitively,
        /// or an exact MIME type, and records the matching MIME type on Model as a side effect. For
        /// example, "Plan.JPEG" and "image/jpeg" both give a JpegBitmapDecoder and set
        /// "image/jpeg". Anything else throws ArgumentException, which both callers show as a
        /// message.
        /// </summary>
        private BitmapDecoder SetDecoder(Stream stream, string path)
        {
            if (path.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) || path.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase) || path == "image/jpeg")
            {
                Model.ImageType = "image/jpeg";
                return new JpegBitmapDecoder(stream,
                                             BitmapCreateOptions.PreservePixelFormat,
                                             BitmapCacheOption.OnLoad);
            }
            if (path.EndsWith("png", StringComparison.OrdinalIgnoreCase) || path == "image/png")
            {
                Model.ImageType = "image/png";
                return new PngBitmapDecoder(stream,
                                            BitmapCreateOptions.PreservePixelFormat,
                                            BitmapCacheOption.OnLoad);
            }
            if (path.EndsWith("gif", StringComparison.OrdinalIgnoreCase) || path == "image/gif")
            {
                Model.ImageType = "image/gif";
                return new GifBitmapDecoder(stream,
                                            BitmapCreateOptions.PreservePixelFormat,
                                            BitmapCacheOption.OnLoad);
            }
            if (path.EndsWith("bmp", StringComparison.OrdinalIgnoreCase) || path == "image/bmp")
            {
                Model.ImageType = "image/bmp";
                return new BmpBitmapDecoder(stream,
                                            BitmapCreateOptions.PreservePixelFormat,
                                            BitmapCacheOption.OnLoad);
            }
            throw new ArgumentException("File format not supported");
        }

        #region INavigationAware Members

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext != null)
            {
                // Only the first Layout returned is edited; its OrderPoints are requested as an
                // include so the tables load with it.
                Model = Service.GetCollection(includes: new string[] { "OrderPoints" }).FirstOrDefault();

                if (Model == null) {

                    // With no stored layout a new one is started, and OrderPoints keeps whatever
                    // collection it already has, which is empty after the constructor.
                    Model = new Layout();

                } else {

                    // A new collection holds the same OrderPoint objects, so adding or removing
                    // tables leaves Model.OrderPoints untouched until Accept.
                    OrderPoints = new ObservableCollection<OrderPoint>(Model.OrderPoints);

                    loadImage();
                }
            }
        }
        #endregion

        [Dependency]
        public ILocalSettingsManager LocalSettingsManager { get; set; }

        #region AcceptCommand

        public ICommand AcceptCommand
        {
            get
            {
                return acceptCommand ?? (acceptCommand =
                    new DelegateCommand(Accept, CanAccept));
            }
        }

        private void Accept()
        {            
            // Set differences give the changes: points in the edited list but not in Model are
            // added, and points only in Model are removed. Both queries are lazy, so each is
            // turned into a list before Model.OrderPoints is changed, because enumerating that
            // collection while modifying it would throw.
            var removed = Model.OrderPoints.Except(OrderPoints);
            var added = OrderPoints.Except(Model.OrderPoints);

            added.ToList().ForEach(x => Model.OrderPoints.Add(x));
            removed.ToList().ForEach(x => Model.OrderPoints.Remove(x));
            Service.Submit(Model);

            // Once Submit returns, the POSData.temp file in the current data folder is deleted and
            // then the view is closed.
            var tempfile = Path.Combine(LocalSettingsManager.CurrentDataFolder, "POSData.temp");
            if (File.Exists(tempfile))
            {
                File.Delete(tempfile);
            }

            NavigationService.RemoveActionView(this);
        }

        private bool CanAccept()
        {
            return true;
        }

        #endregion

        #region RejectCommand

        public ICommand RejectCommand
        {
            get
            {
                return rejectCommand ?? (rejectCommand =
                    new DelegateCommand(Reject, CanReject));
            }
        }

        private void Reject()
        {
            // Closes the view without submitting; changes already written to Model, such as a
            // newly browsed image, are not stored.
            NavigationService.RemoveView();
        }

        private bool CanReject()
        {
            return true;
        }

        #endregion

        #region RemoveTableCommand

        public ICommand RemoveTableCommand
        {
            get { return removeTableCommand ?? (removeTableCommand = new DelegateCommand(removeTable)); }
        }

        /// <summary>
        /// Removes the point with the highest Number, which is not necessarily the last one added
        /// to the collection; with no points it does nothing.
        /// </summary>
        private void removeTable()
        {
            if (OrderPoints.Any())
            {
                OrderPoints.Remove(OrderPoints.OrderBy(x => x.Number).Last());
            }

        }

        #endregion

        #region GenerateTableCommand

        public ICommand GenerateTableCommand
        {
            get { return generateTableCommand ?? (generateTableCommand = new DelegateCommand(generateTable)); }
        }

        /// <summary>
        /// Lays out GenerateCount new tables in rows of ten, each cell one table size plus a
        /// 5-pixel gap, starting at the origin. For GenerateCount 23 with 40x30 points, two full
        /// rows go at y 0 and 35 with x from 0 to 405, then three tables go at x 0, 45 and 90 with
        /// y 71. Tables are appended after any existing ones and numbered on from them.
        /// </summary>
        void generateTable()
        {
            int Space = 5;
            var rows = (int)(GenerateCount / 10.00);
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < 10; j++)
                {
                    AddTable((OrderPointWidth + Space) * j, (OrderPointHeight + Space) * i);
                }
            }

            int remainder = GenerateCount - (rows * 10);
            for (int k = 0; k < remainder; k++)
            {
                AddTable((OrderPointWidth + Space) * k, (OrderPointHeight + Space) * rows + 1);
            }
        }
        #endregion
    }
}
