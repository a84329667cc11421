/*
 * Drives the view for one incoming push item, letting the user accept it into a chosen location,
 * drop it onto a folder, or reject it. The item arrives through navigation: OnNavigatedTo looks up
 * the id parameter among PushManager.ReceivingItems and sets Item, which every other member reads.
 * Accepting or dropping downloads through FileTransferManager on a background task. A multi-file
 * item comes down as one zip that is extracted, while a single file is written directly. Each path
 * then asks PortalNavigation for OpenModeV without waiting for the download to finish.
 */
using FileOrganizer.Applications;
using FileOrganizer.Domains.DTO;
using Grassland.Declarative;
using Grassland.Infrastructure.Navigation;
using Ionic.Zip;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;

namespace FileOrganizer
{
    [QuickPropertyChanged]
    [AutoCommands]
    public class IncomingModeVM : NotificationObject, INavigationAware
    {

        /// <summary>
        /// Token for the FileDropEvent subscription. It is null while the view is navigated away,
        /// which is how OnNavigatedTo knows to subscribe again.
        /// </summary>
        private SubscriptionToken subscriptionToken;

        [Dependency]
        public PushManager PushManager { get; set; }
        [Dependency]
        public FileTransferManager FileTransferManager { get; set; }
        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }

        [Dependency]
        public PortalShortcutNavigationManager PortalNavigation { get; set; }

        SynchronizationContext synchronizationContext;

        [Dependency]
        public IEventAggregator EventAggregator { get; set; }

        public IncomingModeVM(IEventAggregator eventService)
        {
            // Captured at construction so fileDropped can post its navigation request back to the
            // context that created this view model.
            synchronizationContext = SynchronizationContext.Current;

            subscriptionToken = eventService.GetEvent<FileDropEvent>().Subscribe(fileDropped);
        }

        /// <summary>
        /// path is the folder the item was dropped onto. Nothing happens when no item is loaded.
        /// Any exception raised before the Post, for instance from a null FileList, is swallowed
        /// and also skips the navigation.
        /// </summary>
        private void fileDropped(string path)
        {

            if (Item == null)
                return;
            try
            {
                if (Item != null && Item.FileList.Count > 1)
                {
                    String tempPath = Path.GetTempFileName();
                    Task.Factory.StartNew(() =>
                            {
                                FileTransferManager.Download(Item, Path.Combine(tempPath));

                                using (ZipFile zip = new ZipFile(tempPath))
                                {
                                    ExtractInto(zip, path);
                                }
                            });
                }
                else if (Item.FileList.Count == 1)
                {
                    // Path.GetFileName drops any folders in the transferred name, so a name of
                    // docs\a.txt dropped onto C:\Drop becomes C:\Drop\a.txt.
                    String copyPath = Path.Combine(path, Path.GetFileName(Item.FileList.First().Name));
                    // When the target resolves outside path nothing is copied, yet the view still
                    // navigates away.
                    if (IsInsideFolder(path, copyPath))
                    {
                        String temp = Path.GetTempFileName();
                        Task.Factory.StartNew(() =>
                        {
                            FileTransferManager.Download(Item, temp);
                            // The download goes to a temp name first and is then moved, so
                            // copyPath appears only after the download completes. File.Move fails
                            // if copyPath already exists.
                            System.IO.File.Move(temp, copyPath);
                        });
                    }
                }

                // Posted so RequestView runs on the captured context. It is queued right after the
                // task starts, not after it ends.
                synchronizationContext.Post(o =>
                {
                    PortalNavigation.RequestView(typeof(OpenModeV), new UriQuery());
                }, new object());
            }
            catch
            {
            }
        }

        /// <summary>
        /// A multi-file item asks for a folder and extracts the downloaded zip into it. A single
        /// file asks for a save name and is downloaded straight to it. Cancelling either dialog
        /// skips the download but still navigates to OpenModeV.
        /// </summary>
        [AutoCommand]
        public void Accept()
        {
            if (Item != null && Item.FileList.Count > 1)
            {
                string _folderName = String.Empty;
                _folderName = System.IO.Directory.Exists(_folderName) ? _folderName : "";

                FolderBrowserDialogEx folderDialog = new FolderBrowserDialogEx();
                folderDialog.Description = "Select a folder for the received files:";
                folderDialog.ShowNewFolderButton = true;
                folderDialog.ShowEditBox = true;
                folderDialog.SelectedPath = _folderName;
                folderDialog.ShowFullPathInEditBox = true;
                //set the root folder     
                folderDialog.RootFolder = Environment.SpecialFolder.Desktop;
                // Show the FolderBrowserDialogEx.     
                DialogResult result = folderDialog.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    _folderName = folderDialog.SelectedPath;
                    String tempPath = Path.GetTempFileName();
                    Task.Factory.StartNew(() =>
                    {
                        FileTransferManager.Download(Item, Path.Combine(tempPath));

                        using (ZipFile zip = new ZipFile(tempPath))
                        {
                            ExtractInto(zip, _folderName);
                        }
                    });
                }
            }
            else if (Item.FileList.Count == 1)
            {
                var saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                saveFileDialog.FileName = Item.FileList.First().Name;
                saveFileDialog.Filter = "All files (*.*)|*.*";
                saveFileDialog.RestoreDirectory = true;

                // The WPF dialog returns a nullable bool, and Value is true only when the user
                // confirmed.
                if (saveFileDialog.ShowDialog().Value)
                {
                    Task.Factory.StartNew(() => FileTransferManager.Download(Item, saveFileDialog.FileName));
                }
            }
            PortalNavigation.RequestView(typeof(OpenModeV), new UriQuery());
        }

        /// <summary>
        /// The trailing separator stops a sibling such as C:\Drop2 matching C:\Drop. For folder
        /// C:\Drop, target C:\Drop\a\b.txt gives true, while C:\Drop\..\x.txt resolves to C:\x.txt
        /// and gives false.
        /// </summary>
        private static bool IsInsideFolder(string folder, string target)
        {
            string baseFull = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(target);
            return full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Entries whose combined path resolves outside folder, such as ../x.txt, are skipped. The
        /// rest overwrite existing files without prompting.
        /// </summary>
        private static void ExtractInto(ZipFile zip, string folder)
        {
            foreach (ZipEntry entry in zip)
            {
                if (IsInsideFolder(folder, Path.Combine(folder, entry.FileName)))
                    entry.Extract(folder, ExtractExistingFileAction.OverwriteSilently);
            }
        }

        /// <summary>
        /// Removes the item from ReceivingItems only, leaving PushManager.Items untouched, and then
        /// returns to OpenModeV.
        /// </summary>
        [AutoCommand]
        public void Reject()
        {
            if (this.PushManager.ReceivingItems.Contains(Item))
                this.PushManager.ReceivingItems.Remove(Item);

            PortalNavigation.RequestView(typeof(OpenModeV), new UriQuery());
        }

        #region INavigationAware

        /// <summary>
        /// Returning true lets Prism reuse this instance for every incoming item instead of
        /// creating one per id.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Pairs with the subscription made in the constructor or in OnNavigatedTo.
            EventAggregator.GetEvent<FileDropEvent>().Unsubscribe(subscriptionToken);
            subscriptionToken = null;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // On first navigation the constructor's token is still set, so the subscription is not
            // doubled. After OnNavigatedFrom it is null and gets renewed here.
            if (subscriptionToken == null)
                subscriptionToken = EventAggregator.GetEvent<FileDropEvent>().Subscribe(fileDropped);
            // id must parse as a Guid. SingleOrDefault leaves Item null when no receiving item has
            // that id, which makes fileDropped do nothing.
            var id = navigationContext.Parameters["id"];
            var item = this.PushManager.ReceivingItems.SingleOrDefault(x => x.Id == new Guid(id));

            Item = item;
        }

        #endregion

        [RaiseChanged]
        public PushItem Item
        {
            get;
            set;
        }
    }
}
