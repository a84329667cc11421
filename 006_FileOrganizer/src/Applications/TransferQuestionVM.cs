/*
 * Lets the user file one or more incoming files into a folder tree built from a chosen
 * configuration. Navigation supplies a configuration id, an optional remote flag and a
 * semicolon-separated list of file paths. select then builds one reference input for each
 * Reference group unit and one folder unit for every group unit. Each change to a reference value
 * or to UserDateTime runs refreshFolder, which recomputes the folder names and feeds the current
 * values back into the suggestion searches. accept moves the files locally or uploads them for
 * remote configurations, and reject returns to OpenModeV.
 */
namespace FileOrganizer.Applications
{
    using FileOrganizer.Domains;
    using FileOrganizer.Domains.DTO;
    using Grassland.Declarative;
    using Grassland.Foundation;
    using Microsoft.Practices.Prism.ViewModel;
    using Microsoft.Practices.Unity;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;

    [AutoCommands, QuickPropertyChanged]
    public class TransferQuestionVM : NotificationObject, Microsoft.Practices.Prism.Regions.INavigationAware
    {
        // Dependencies...
        [Dependency]
        public PortalShortcutNavigationManager PortalNavigation { get; set; }

        [Dependency]
        public IServiceBase<ConfigurationDTO> ConfigurationDTOs { get; set; }

        [Dependency]
        public IServiceBase<ReferenceSuggestionDTO> ReferenceSuggestions { get; set; }

        public List<ConfigurationDTO> Configurations { get; set; }

        /// <summary>
        /// Backing field for UserDateTime. It is written only through the property, so
        /// refreshFolder runs on each change.
        /// </summary>
        DateTime userDateTime;

        [RaiseChanged]
        public List<ReferenceInputVM> References { get; set; }

        [RaiseChanged]
        public bool HasUserDateTime { get; set; }

        [RaiseChanged]
        public string OKContent { get; set; }

        public DateTime UserDateTime
        {
            get
            {
                return userDateTime;
            }
            set
            {
                userDateTime = value;
                RaisePropertyChanged(() => UserDateTime);
                // Folder names depend on the user's time, so they are recomputed on every set.
                refreshFolder();
            }
        }

        public DateTime CurrentTime
        {
            get
            {
                // Read from the clock on each get and not cached.
                return DateTime.Now;
            }
        }

        [Dependency]
        public Grassland.Infrastructure.Navigation.GrasslandNavigationService NavigationService { get; set; }

        [RaiseChanged]
        public List<FolderUnitVM> Folders { get; set; }

        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IRuntimeStorage RuntimeStorage { get; set; }

        [Dependency]
        public Grassland.Applications.GrasslandInteractionService InteractionService { get; set; }

        [RaiseChanged]
        public bool ShowVersion { get; set; }

        [RaiseChanged]
        public bool ManualVersion { get; set; }

        /// <summary>
        /// Configurations is filled once here from the injected collection service. Setting
        /// UserDateTime runs refreshFolder, which returns at once because Folders is still null.
        /// </summary>
        public TransferQuestionVM(ICollectionService<ConfigurationDTO> configurationDTOs)
        {
            Configurations = configurationDTOs.GetCollection().ToList();
            UserDateTime = DateTime.Now;
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            this.RaisePropertyChanged(propertyName);
        }

        [RaiseChanged]
        public ConfigurationDTO SelectedConfiguration { get; set; }

        [AutoCommand]
        void select(ConfigurationDTO configuration)
        {
            // A null configuration keeps the current selection but still refreshes the folders.
            if (configuration != null)
            {
                // Handlers are removed from the outgoing inputs so that replaced inputs stop
                // triggering refreshFolder.
                if (References != null)
                {
                    References.ForEach(x =>
                        x.PropertyChanged -= x_PropertyChanged);
                }

                SelectedConfiguration = configuration;
                // Each Reference group unit gets its own input and its own suggestion search
                // resolved from the container.
                References = configuration.GroupUnits.Where(x => x.GroupBy == GroupBy.Reference).Select(x => new ReferenceInputVM()
                {
                    ReferenceName = x.ReferenceName,
                    ReferenceSuggestionSearch = Container.Resolve<ReferenceSuggestionSearchEntityVM>(),
                }).ToList();
                var runtimeStorage = Container.Resolve<IRuntimeStorage>();
                // Proxies are keyed by server name. For a remote configuration, the indexer below
                // throws KeyNotFoundException if ServerName has no entry.
                var proxies = runtimeStorage.GetConfiguration<Dictionary<String, RemoteServerProxy>>("Proxies");
                References.ForEach(x =>
                {
                    x.PropertyChanged += x_PropertyChanged;

                    if (configuration.IsRemote)
                    {
                        x.ReferenceSuggestionSearch.Service = proxies[configuration.ServerName].RetrieveClient<ReferenceSuggestionDTO>();
                    }

                    x.ReferenceSuggestionSearch.GatewayId = configuration.Id;
                    x.ReferenceSuggestionSearch.ReferenceName = x.ReferenceName;
                    x.ReferenceSuggestionSearch.Remote = configuration.IsRemote;
                    // Seeds each search with every reference name mapped to an empty string.
                    // ToDictionary throws ArgumentException if two units share a ReferenceName.
                    x.ReferenceSuggestionSearch.References = configuration.GroupUnits.Where(y => y.GroupBy == GroupBy.Reference).ToDictionary(y => y.ReferenceName, y => string.Empty);
                });
                // The date-time input is shown only when some group unit groups by user time.
                HasUserDateTime = configuration.GroupUnits.Any(x => x.GroupBy == GroupBy.UserTime);
                // Folders covers every group unit, not only references, so the final path has one
                // segment per unit, in configuration order.
                Folders = configuration.GroupUnits.Select(x => new FolderUnitVM()
                {
                    Model = x,

                }).ToList();

                // ShowVersion follows the configuration, while this view model's own ManualVersion
                // property is what accept passes to the upload.
                this.ShowVersion = configuration.ManualVersion;
            }

            refreshFolder();
        }

        /// <summary>
        /// Any property change on any reference input recomputes the folders.
        /// </summary>
        void x_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            refreshFolder();
        }

        private void refreshFolder()
        {
            if (Folders == null) { return; }

            // Each folder name is built from the user's time, a map from reference name to typed
            // value, and an empty string.
            Folders.ForEach(x => x.FolderName = x.GetFolderName(UserDateTime, References.ToDictionary(y => y.ReferenceName, y => y.Reference), string.Empty));

            // Keeps each suggestion search aware of the values typed into the other references
            // and of the user's time.
            References.ForEach(x => { x.ReferenceSuggestionSearch.References = References.ToDictionary(y => y.ReferenceName, y => y.Reference); x.ReferenceSuggestionSearch.UserTime = UserDateTime; });

            var canAccept = Folders.All(x => !string.IsNullOrEmpty(x.FolderName));
        }

        public bool IsNavigationTarget(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            
        }

        public void OnNavigatedTo(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            // Only the presence of the remote parameter is checked; its value is not read.
            if (navigationContext.Parameters["remote"] != null)
            {
                var runtimeStorage = RuntimeStorage.GetConfiguration<List<ConfigurationDTO>>("RemoteGateways");
                // SingleOrDefault gives null when no gateway has this id and throws when more than
                // one does. With no match, nothing is selected.
                var config = runtimeStorage.SingleOrDefault(x => x.Id == Convert.ToInt32(navigationContext.Parameters["id"]));

                if (config != null)
                {
                    config.IsRemote = true;
                    select(config);
                }
            }
            else
            {
                // Local configurations are fetched by id from ConfigurationDTOs.
                var localConfig = ConfigurationDTOs.GetItemById(Convert.ToInt32(navigationContext.Parameters["id"]));

                select(localConfig);
            }
            // The raw semicolon-separated list is kept for accept to split.
            files = navigationContext.Parameters["files"].ToString();
            FileName = Path.GetFileName(files);
        }

        public string FileName { get; set; }

        string files;

        // bounce
        [AutoCommand]
        public void reject()
        {
            var navigationQuery = new Microsoft.Practices.Prism.UriQuery();
            // SelectedConfiguration must be set. The remote flag is passed back so that OpenModeV
            // opens in the same mode.
            if (this.SelectedConfiguration.IsRemote)
            {
                navigationQuery.Add("remote", "true");
            }

            this.PortalNavigation.RequestView(typeof(OpenModeV), navigationQuery);
        }

        [RaiseChanged]
        public bool KeepTheFile { get; set; }

        [RaiseChanged]
        public double Progress { get; set; }

        [RaiseChanged]
        [System.ComponentModel.DisplayName("Send to Recycle Bin")]
        public bool DeleteAfterUpload { get; set; }

        // accept
        [AutoCommand]
        public void accept()
        {
            // The path starts at DestinationPath, followed by one segment per folder unit; for
            // example D:\Archive, Inbox, ClientA.
            var folder = new List<string>() { SelectedConfiguration.DestinationPath };
            folder.AddRange(Folders.Select(x => x.FolderName));

            foreach (var pathItem in this.files.Split(';').ToList())
            {
                var rootFileFolder = new List<string>(folder);
                rootFileFolder.Add(Path.GetFileName(pathItem));

                // With the example above and a source of C:\in\a.pdf, this gives
                // D:\Archive\Inbox\ClientA\a.pdf.
                var combiledPath = Path.Combine(rootFileFolder.ToArray());

                if (!SelectedConfiguration.IsRemote)
                {
                    // CreateDirectory also creates any missing intermediate folders in the chain.
                    if (!Directory.Exists(Path.Combine(folder.ToArray())))
                    {
                        Directory.CreateDirectory(Path.Combine(folder.ToArray()));
                    }

                    // File.Move throws if a file of the same name is already in the target folder,
                    // so such a file is skipped and left where it is.
                    if (File.Exists(combiledPath))
                        continue;
                    File.Move(pathItem, combiledPath);
                }
                else
                {
                    // Each file gets a fresh manager, so uploads do not share state.
                    var tm = Container.Resolve<FileTransferManager>();
                    tm.SourceFilePath = pathItem;
                    tm.GatewayId = SelectedConfiguration.Id;
                    // Skip(1) drops DestinationPath, so the remote path is relative, for example
                    // Inbox\ClientA\a.pdf.
                    tm.DestinationFilePath = Path.Combine(rootFileFolder.Skip(1).ToArray());
                    tm.ManualVersion = ManualVersion;
                    tm.ServerName = SelectedConfiguration.ServerName; 

                    // The upload runs off the calling thread, so accept returns before it
                    // finishes.
                    var task = Task.Factory.StartNew(() =>
                    {
                        tm.RemoteUpload();
                    });

                    // The continuation runs on the captured synchronization context so that
                    // messages and navigation happen there. FromCurrentSynchronizationContext
                    // throws InvalidOperationException if accept runs on a thread without a
                    // context.
                    task.ContinueWith((x) =>
                    {
                        // A faulted task carries its Exception, so this branch is taken only when
                        // RemoteUpload returned without throwing.
                        if (x.IsCompleted && x.Exception == null)
                        {
                            InteractionService.Success("File transferred.");
                            var navigationQuery = new Microsoft.Practices.Prism.UriQuery();
                            navigationQuery.Add("remote", "true");
                            this.PortalNavigation.RequestView(typeof(OpenModeV), navigationQuery);

                            // The source is deleted only after a successful upload and only if it
                            // still exists. It goes to the Recycle Bin, and only error dialogs are
                            // shown.
                            if (DeleteAfterUpload)
                            {
                                if (File.Exists(pathItem))
                                {
                                    Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(pathItem, Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs, Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
                                }
                            }
                        }
                        else
                        {
                            InteractionService.Error("File transferred failed");
                        }
                    },
                            System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
        }

        /// <summary>
        /// Returns true when there are no reference inputs, or when every input has a non-empty
        /// value.
        /// </summary>
        private bool canAccept()
        {
            if (References != null)
            {
                return References.All(x => !string.IsNullOrEmpty(x.Reference));
            }

            return true;
        }
    }
}
