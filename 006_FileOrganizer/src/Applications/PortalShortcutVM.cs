/*
 * View model for the shortcut portal panel. It shows one swappable view in ShortcutContent, which
 * is replaced when PortalShortcutNavigationManager raises a navigation request; the constructor
 * makes the first such switch, to OpenModeV. It turns FileTransferManager upload and download
 * events into 0–1 progress values and notify flags. It hands pushed items from the event
 * aggregator to PushManager and opens the incoming view. Dropped files open the transfer view.
 * Methods marked AutoCommand are exposed as lazily created DropCommand and SelectCommand.
 */
using FileOrganizer.Domains;
using FileOrganizer.Domains.DTO;
using FileOrganizer.Services;
using Grassland;
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace FileOrganizer.Applications
{
    [QuickPropertyChanged]
    [AutoCommands]
    public partial class PortalShortcutVM : NotificationObject, INotifyPropertyChangedAmendment
    {
        #region DI

        [Dependency]
        public IServiceBase<FileOrganizerConfiguration> FileOrganizerConfigurationService { get; set; }
        [Dependency]
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// Backing field for NavigationService; the setter also subscribes the view-switching
        /// handler to the manager's NavigateRequested event.
        /// </summary>
        private PortalShortcutNavigationManager norrilorNavigationService;
        [Dependency]
        public PortalShortcutNavigationManager NavigationService
        {
            get { return norrilorNavigationService; }
            set
            {
                norrilorNavigationService = value;
                norrilorNavigationService.NavigateRequested += norrilorNavigationService_NavigateRequested;
            }
        }

        [RaiseChanged]
        public double UploadProgress { get; set; }
        [RaiseChanged]
        public bool Uploading { get; set; }
        [RaiseChanged]
        public bool Downloading { get; set; }
        [RaiseChanged]
        public double DownloadProgress { get; set; }
        [RaiseChanged]
        public bool NotifyUpload { get; set; }
        [RaiseChanged]
        public bool NotifyDownload { get; set; }
        [RaiseChanged]
        public System.Windows.Media.Brush NotificationBackground { get; set; }
        [RaiseChanged]
        public string Message { get; set; }
        [RaiseChanged]
        public double WorkingAreaOpacity { get; set; }

        [Dependency]
        public IRegionManager RegionManager { get; set; }
        [Dependency]
        public IEventAggregator EventService { get; set; }
        [Dependency]
        public PushManager PushManager { get; set; }

        #endregion

        private void fileManager_Completed()
        {
            Uploading = false;
            UploadProgress = 1;
            NotifyUpload = true;
        }

        private void fileManager_CopyCompleted()
        {
        }

        /// <summary>
        /// Swaps the hosted view. The current view's DataContext, if it is INavigationAware, gets
        /// OnNavigatedFrom. Then the container builds the new view, and its DataContext gets
        /// OnNavigatedTo. Both calls get a relative Uri made of "Shortcut" followed by the query
        /// text.
        /// </summary>
        private void norrilorNavigationService_NavigateRequested(Type type, UriQuery query)
        {
            if (ShortcutContent != null && ShortcutContent is FrameworkElement && (ShortcutContent as FrameworkElement).DataContext is INavigationAware)

            {
                var viewmode = (ShortcutContent as FrameworkElement).DataContext as INavigationAware;
                var uri = new Uri("Shortcut" + query.ToString(), UriKind.Relative);
                viewmode.OnNavigatedFrom(new NavigationContext(null, uri));
            }
            // Requires Container to be set already, which is why the constructor assigns it before
            // the first navigation.
            ShortcutContent = Container.Resolve(type);
            if (ShortcutContent is FrameworkElement && (ShortcutContent as FrameworkElement).DataContext is INavigationAware)
            {
                var viewmode = (ShortcutContent as FrameworkElement).DataContext as INavigationAware;
                var uri = new Uri("Shortcut" + query.ToString(), UriKind.Relative);
                viewmode.OnNavigatedTo(new NavigationContext(null, uri));
            }
        }

        [RaiseChanged]
        public object ShortcutContent { get; set; }

        public PortalShortcutVM(IServiceBase<FileOrganizerConfiguration> fileOrganizerConfigurationService,
            IRegionManager regionManager, IUnityContainer container, FileTransferManager fileManager, IEventAggregator eventService)
        {
            // Assigned by hand because Unity injects [Dependency] properties only after the
            // constructor returns, and the navigation call just below needs the container.
            Container = container;
            UriQuery query = new UriQuery();
            // Calls the handler directly rather than through NavigationService, which is not yet
            // injected at this point.
            norrilorNavigationService_NavigateRequested(typeof(OpenModeV), query);
            fileManager.DownloadStart += fileManager_DownloadStart;
            fileManager.DownloadProgressChanged += fileManager_DownloadProgressChanged;
            fileManager.DownloadCompleted += fileManager_DownloadCompleted;
            fileManager.UploadStart += fileManager_UploadStart;
            fileManager.UploadProgressChanged += fileManager_UploadProgressChanged;
            fileManager.UploadCompleted += fileManager_UploadCompleted;
            eventService.GetEvent<RefreshEvent<PushItem>>().Subscribe(pushReceived);
            this.PropertyChanged += PortalShortcutVM_PropertyChanged;
        }

        /// <summary>
        /// Undoes the highlight that pushReceived sets and clears the message text.
        /// </summary>
        internal void ClosePanel()
        {
            this.NotificationBackground = System.Windows.Media.Brushes.Transparent;
            this.Message = string.Empty;
        }

        void PortalShortcutVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        #region upload
        void fileManager_UploadStart()
        {
            this.Uploading = true;
            this.UploadProgress = 0;
            NotifyUpload = true;
        }

        /// <summary>
        /// The transfer reports percentages; dividing by 100 gives the 0–1 range that
        /// UploadProgress uses elsewhere, e.g. 45 becomes 0.45.
        /// </summary>
        void fileManager_UploadProgressChanged(double percentage, ref bool Cancel)
        {
            this.Uploading = true;
            NotifyUpload = false;
            this.UploadProgress = percentage / 100;
        }

        void fileManager_UploadCompleted()
        {
            this.Uploading = false;
            this.UploadProgress = 1;
            // Passing through false before ending on true gives any listener watching for
            // NotifyUpload turning true a transition on every completion.
            NotifyUpload = false;
            NotifyUpload = true;
        }
        #endregion

        #region Downloading
        void fileManager_DownloadStart()
        {
            Downloading = true;
            DownloadProgress = 0;
            NotifyDownload = true;
        }

        void fileManager_DownloadProgressChanged(double percentage, ref bool Cancel)
        {
            Downloading = true;
            NotifyDownload = false;
            // Same 0–100 to 0–1 scaling as uploads, e.g. 80 becomes 0.8.
            DownloadProgress = percentage / 100;
        }

        void fileManager_DownloadCompleted()
        {
            Downloading = false;
            DownloadProgress = 1;
            // Toggles through false for the same reason as the upload completion handler.
            NotifyDownload = false;
            NotifyDownload = true;
        }
        #endregion

        /// <summary>
        /// Registers the pushed item with PushManager, then opens IncomingModeV with the item's id
        /// as the "id" query value. The fixed background colour marks that a push arrived, until
        /// ClosePanel resets it.
        /// </summary>
        void pushReceived(PushItem item)
        {
            this.PushManager.Received(item);

            UriQuery query = new UriQuery();
            query.Add("id", item.Id.ToString());
            NavigationService.RequestView(typeof(IncomingModeV), query);
            NotificationBackground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFFFF7B2"));
        }

        [AutoCommand]
        void Drop(IDataObject item)
        {
            UriQuery query = new UriQuery();
            // GetData returns null when the drop carries no file list, so such drops are ignored.
            string[] files = ((string[])item.GetData(DataFormats.FileDrop));
            if (files == null)
                return;
            // Paths are joined with semicolons into one "files" query value, e.g.
            // "C:\a.txt;C:\b.txt".
            string value = string.Join(";", files.ToArray());
            query.Add("files", value);
            NavigationService.RequestView(typeof(TransferModeV), query);
        }

        [AutoCommand]
        void select(ConfigurationDTO configuration)
        {
        }

        /// <summary>
        /// Raises change notification through the Prism NotificationObject base for the given
        /// property name.
        /// </summary>
        [KeepPropertyNotifyChanged]
        public virtual void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }
    }
}
