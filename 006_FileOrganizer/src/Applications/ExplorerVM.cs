/*
 * Browses a gateway's directory tree and offers open, download, zip download, delete and
 * create-folder actions. Calls go either through the local service or through a client obtained
 * from a named remote server proxy. OnNavigatedTo loads the gateway model, then modelRetrieved
 * lists the root and seeds FolderPath. FolderPath is the breadcrumb: its first entry is the root,
 * and the names after it form the relative path sent with every query, delete, create and zip
 * request. Folder contents are fetched once per NorrilorDirectory and cached on it. The remote
 * flag and client chosen at navigation decide which service every later call uses.
 */
using FileOrganizer.Common;
using FileOrganizer.Domains.DTO;
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Navigation;
using Grassland.Infrastructure.Utility;
using BradaFen.Grassland.Infrastructure.Utility;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using System.Windows.Shapes;
using Path = System.IO.Path;
using System.Diagnostics;

namespace FileOrganizer.Applications
{
    [QuickPropertyChanged]
    [AutoCommands]
    public class ExplorerVM : GrasslandDetailVM<GatewayExploreDTO>
    {
        /// <summary>
        /// Replaced as a whole list rather than mutated, so the raised change notification is what
        /// refreshes the bound listing.
        /// </summary>
        [RaiseChanged()]
        public List<ExplorerItemVM> Items { get; set; }

        /// <summary>
        /// Set only in OnNavigatedTo when a remote parameter is present and never reset, so an
        /// instance stays remote for its lifetime.
        /// </summary>
        private Boolean remote;

        /// <summary>
        /// Null unless remote is true; it is assigned from the proxy before the model is fetched.
        /// </summary>
        private StandardClient<GatewayExploreDTO> client;

        private string directoryName;

        [Dependency]
        public FileTransferManager FileTransferManager { get; set; }

        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        public ExplorerVM()
        {
            this.Items = new List<ExplorerItemVM>();
            this.FolderPath = new System.Collections.ObjectModel.ObservableCollection<ExplorerItemVM>();
        }

        /// <summary>
        /// Breadcrumb of opened folders. Index 0 is always the gateway root, which is why the
        /// path-building code skips the first entry; root, Docs, Reports gives the relative path
        /// Docs\Reports on Windows.
        /// </summary>
        public ObservableCollection<ExplorerItemVM> FolderPath { get; set; }
        
        protected override void modelRetrieved(UriQuery query)
        {
            loadItems(Model.Content);
            this.FolderPath.Add(new ExplorerItemVM { Name = Model.Name, Directory = Model.Content, IsFolder = true });

            // For remote gateways, the write-access flag comes from a separate configuration
            // client authenticated with the stored username and password. Locally, EnableManage
            // keeps its default of false.
            if (remote == true)
            {
                var serverClient = this.Container.Resolve<StandardClient<FileOrganizer.Domains.DTO.ConfigurationDTO>>();
                serverClient.ChannelFactory.Credentials.UserName.UserName = this.ConfigurationManager.Set<NorrilorConfiguration>().Get<String>(x => x.UserPreference.Username);
                serverClient.ChannelFactory.Credentials.UserName.Password = this.ConfigurationManager.Set<NorrilorConfiguration>().Get<String>(x => x.UserPreference.Password);
                var configuration = serverClient.GetItemById(Model.Id);
                EnableManage = configuration.WriteAccess;
            }
        }

        [RaiseChanged()]
        public Boolean EnableManage { get; set; }

        private void loadItems(NorrilorDirectory directory)
        {
            // A directory is queried only while Loaded is false; after that its cached Files and
            // Folders are reused, so Refresh must fetch a new model to see changes.
            if (directory.Loaded == false)
            {
                var service = this.Service;
                if (remote == true)
                {
                    service = this.client;
                }
                // The requested path is the breadcrumb without the root plus the target's name. In
                // modelRetrieved and Refresh the breadcrumb is still empty at this point, so the
                // path is just the root directory's name.
                var folderPath = this.FolderPath.Skip(1).Select(x => x.Name).ToList();
                folderPath.Add(directory.Name);
                var model = service.Query(new QueryModel
                {
                    Payload = new Dictionary<string, string>()
                    {
                        {"GatewayId", this.Model.Id.ToString() },
                        {"Path", string.Join(Path.DirectorySeparatorChar.ToString(), folderPath.ToArray()) }
                    }
                });
                directory.Loaded = true;
                // Only the first result of the query is used, and its Content supplies both lists.
                directory.Files = model.List.First().Content.Files;
                directory.Folders = model.List.First().Content.Folders;
            }
            var results = new List<ExplorerItemVM>();
            // Files are listed before folders. Each gets a small shell icon looked up by name,
            // which is null when the conversion fails.
            results.AddRange(directory.Files.Select(x => new ExplorerItemVM { Name = x.Name, Path = x.Path, Icon = IconReader.GetFileIcon(x.Name, IconReader.IconSize.Small, false).ToImageSource() }));
            results.AddRange(directory.Folders.Select(x => new ExplorerItemVM { Name = x.Name, IsFolder = true, Directory = x, Icon = IconReader.GetFileIcon(x.Name, IconReader.IconSize.Small, false).ToImageSource() }));
            this.Items = results;
        }

        #region Notify Changed
        public virtual void OnPropertyChanged(String propertyName)
        {
            base.RaisePropertyChanged(propertyName);
        }
        #endregion
        
        [AutoCommand]
        public void SelectFolder(ExplorerItemVM item)
        {
            // -- Handle changing.
            if (item.IsFolder == true)
            {
                loadItems(item.Directory);
                // A folder not yet in the breadcrumb is appended. Selecting one that is already
                // there trims every later entry, so root, A, B, C with B selected leaves root, A,
                // B.
                if (this.FolderPath.Contains(item) == false)
                {
                    this.FolderPath.Add(item);
                } else
                {
                    var removeItems = this.FolderPath.Skip(this.FolderPath.IndexOf(item) + 1).ToList();
                    removeItems.ForEach(x =>
                    {
                        this.FolderPath.Remove(x);
                    });
                }
            } else
            {
                // -- Download and open the file.
                // -- Download with the name. Otherwise the file becomes destroyed.
                var fileExtension = Path.GetExtension(item.Name);
                // GetTempFileName creates an empty file. The download goes to a sibling name with
                // the item's extension appended, so that Process.Start can choose a program by
                // extension.
                var temporaryFile = Path.GetTempFileName();
                var fileName = Path.Combine(Path.GetDirectoryName(temporaryFile), Path.GetFileName(temporaryFile) + fileExtension);
                this.FileTransferManager.SourceFilePath = item.Path;
                this.FileTransferManager.DestinationFilePath = fileName;
                this.FileTransferManager.GatewayId = this.Model.Id;
                // Unlike DownloadFile, this call is not moved to a background task, and the file
                // is opened as soon as it returns.
                this.FileTransferManager.RemoteDownload();
                Process.Start(fileName);
            }
        }

        /// <summary>
        /// Every item is selectable.
        /// </summary>
        public Boolean canSelectFolder(ExplorerItemVM item)
        {
            return true;
        }

        [AutoCommand]
        public void DownloadFile(ExplorerItemVM item)
        {
            var dialog = new SaveFileDialog();
            dialog.FileName = item.Name;
            dialog.Filter = "All files (*.*)|*.*";
            dialog.RestoreDirectory = true;
            if (dialog.ShowDialog().Value == true)
            {
                this.FileTransferManager.SourceFilePath = item.Path;
                this.FileTransferManager.DestinationFilePath = dialog.FileName;
                this.FileTransferManager.GatewayId = this.Model.Id;
                // Only this download passes ServerName to the transfer manager; the open and zip
                // paths leave whatever value the manager already holds.
                this.FileTransferManager.ServerName = this.ServerName;
                // The transfer runs on a background task, so the command returns at once and any
                // exception from the task is not observed here.
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    this.FileTransferManager.RemoteDownload();
                });
            }
        }

        [AutoCommand]
        public void DownloadZip(ExplorerItemVM item)
        {
            var dialog = new SaveFileDialog();
            // A zip is requested by relative path (breadcrumb without the root plus the item name)
            // rather than by the item's Path.
            var relativePath = this.FolderPath.Skip(1).Select(x => x.Name).ToList();
            relativePath.Add(item.Name);
            dialog.FileName = item.Name + ".zip";
            dialog.AddExtension = true;
            dialog.Filter = "All files (*.*)|*.*";
            dialog.FilterIndex = 2;
            dialog.RestoreDirectory = true;
            if (dialog.ShowDialog().Value == true)
            {                
                this.FileTransferManager.SourceFilePath = string.Join(Path.DirectorySeparatorChar.ToString(), relativePath);
                this.FileTransferManager.DestinationFilePath = dialog.FileName;
                this.FileTransferManager.GatewayId = this.Model.Id;
                // The only difference from a plain download request is the extra zip entry in the
                // options dictionary.
                this.FileTransferManager.RemoteDownload(new Dictionary<String, String>() { { "zip", "zip" } });
            }
        }

        [AutoCommand]
        public void Refresh()
        {
            if (this.remote == false)
            {
                // Reloads the model from the same service chosen at navigation, which gives a
                // directory tree with nothing loaded yet. The breadcrumb is then rebuilt from the
                // root, so the view returns to the top folder.
                this.Model = this.Service.GetItem(Model.Id.ToString(), this.includes);
            } else
            {
                this.Model = this.client.GetItem(Model.Id.ToString(), this.includes);
            }
            this.FolderPath.Clear();
            loadItems(Model.Content);
            this.FolderPath.Add(new ExplorerItemVM { Name = Model.Name, Directory = Model.Content, IsFolder = true });
        }


        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext != null)
            {
                var id = navigationContext.Parameters["id"];
                // Loads only once: a non-empty id is required and an existing model is kept, so
                // navigating back to the same instance does not reload it.
                if (!String.IsNullOrEmpty(id) && this.Model == null)
                {
                    if (navigationContext.Parameters["remote"] == null)
                    {
                        this.Model = this.Service.GetItem(id, this.includes);
                    }
                    else
                    {
                        remote = true;
                        // Remote servers are looked up by the remote parameter's value in the
                        // proxies dictionary held in runtime storage. The name is also kept for
                        // DownloadFile.
                        var proxies = this.Container.Resolve<IRuntimeStorage>().GetConfiguration<Dictionary<String, RemoteServerProxy>>("Proxies");
                        ServerName = navigationContext.Parameters["remote"].ToString();
                        var serverProxy = proxies[ServerName];
                        // A null proxy entry leaves the model unset and skips modelRetrieved.
                        if (serverProxy == null)
                        {
                            return;
                        }
                        client = serverProxy.RetrieveClient<GatewayExploreDTO>();
                        this.Model = client.GetItem(id, this.includes);
                    }
                    modelRetrieved(navigationContext.Parameters);
                }
            }
        }

        public string ServerName { get; set; }

        /// <summary>
        /// Falls back to a plain title until the model is loaded.
        /// </summary>
        public string ViewName
        {
            get
            {
                if (Model != null)
                {
                    return "Explore " + this.Model.Name;
                }
                return "Explore";
            }
        }

        [Dependency]
        public Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.ExceptionManager ExceptionManager { get; set; }

        [AutoCommand()]
        public void Delete(IList items)
        {
            // Selection entries that are not ExplorerItemVM are ignored.
            var selectedItems = items.OfType<ExplorerItemVM>().ToList();
            try
            {
                ExceptionManager.Process(() =>
                {
                    // Deletion happens inside the confirmation callback, so declining leaves
                    // everything untouched. The exception policy and the catch wrap the Raise
                    // call, so they cover the deletes only if the callback runs before Raise
                    // returns.
                    this.InteractionService.Raise(new Confirmation { Title = "Delete Confirmation", Content = String.Format("Are you sure to delete following items:\n{0}", ListBuilder.BuildList<ExplorerItemVM>(x => ItemIdentifierHelper.GetIdentifier(x), selectedItems)) }, (cf) =>
                    {
                        if ((cf as Confirmation).Confirmed == true)
                        {
                            selectedItems.ForEach(item =>
                            {
                                var folderPath = this.FolderPath.Skip(1).Select(x => x.Name).ToList();
                                folderPath.Add(item.Name);
                                // Each item is addressed by its relative path, sent in the Name
                                // field together with the gateway id.
                                var id = string.Join(Path.DirectorySeparatorChar.ToString(), folderPath.ToArray());
                                var service = this.Service;
                                if (this.remote == true)
                                {
                                    service = this.client;
                                }
                                service.Delete(new GatewayExploreDTO
                                {
                                    Id = this.Model.Id,
                                    Name = id
                                });
                            });
                            // Items is not rebuilt here, so the listing keeps showing the old
                            // contents until Refresh or a new navigation.
                            this.InteractionService.Success(string.Format("Deleted:\n{0}", ListBuilder.BuildList<ExplorerItemVM>(x => ItemIdentifierHelper.GetIdentifier(x), selectedItems)));
                        }
                    });
                }, "GrasslandPolicy");
            } catch (Exception ex)
            {
                this.InteractionService.Error("Error occured when deleting items.\n" + ex.Message);
            }
        }

        /// <summary>
        /// True only for a non-null, non-empty selection.
        /// </summary>
        private Boolean canDelete(IList items)
        {
            return items != null && items.Count > 0;
        }

        [AutoCommand]
        public void CreateDirectory()
        {
            // Null or empty names are rejected before any service call is made.
            if (String.IsNullOrEmpty(this.DirectoryName))
            {
                this.InteractionService.Error("Directory Name can not be empty.");
                return;
            }
            var relativePath = FolderPath.Skip(1).Select(x => x.Name).ToList();
            relativePath.Add(this.DirectoryName);
            var service = this.Service;
            if (this.remote == true)
            {
                service = this.client;
            }
            try
            {
                // A create request reuses GatewayExploreDTO, with Name carrying the new folder's
                // relative path; breadcrumb root, Docs and the name New give Docs\New.
                service.Submit(new GatewayExploreDTO { Id = this.Model.Id, Name = string.Join(Path.DirectorySeparatorChar.ToString(), relativePath.ToArray()) });
                this.DirectoryName = String.Empty;
                this.InteractionService.Success("Directory created.");
                // Refresh returns the view to the root, and an exception thrown by it is reported
                // as a creation error.
                Refresh();
            } catch
            {
                this.InteractionService.Error("Error while creating directory.");
            }            
        }


        /// <summary>
        /// Unlike the [RaiseChanged] properties, this one raises its notification by hand, so
        /// resetting it after a create updates the bindings.
        /// </summary>
        public string DirectoryName {
            get { return directoryName; }
            set
            {
                directoryName = value;
                base.RaisePropertyChanged(() => this.DirectoryName);
            }
        }
    }
}
