/*
 * Backs the transfer screen. On navigation it splits the "files" parameter on semicolons into file
 * and folder items, then builds a size summary and a display list of at most four rows. It then
 * loads target configurations and the live connections. Each published RefreshEvent<ConnectionDTO>
 * rebuilds Lives. The commands rely on filesQuery and FileList, so OnNavigatedTo must run first.
 * They forward the original query string to other views or push the current list to a connection.
 */
using FileOrganizer.Domains.DTO;
using Grassland.Declarative;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
using Microsoft.Practices.Unity;
using Grassland.Foundation;
using Microsoft.Practices.Prism.Commands;
using System.IO;
using Microsoft.Practices.Prism;
using Grassland.Infrastructure.Event;
using Grassland.Security;

namespace FileOrganizer.Applications
{
    [QuickPropertyChanged, AutoCommands]
    public class TransferModeVM : INavigationAware, INotifyPropertyChanged
    {
        SynchronizationContext currentContext;
        /// <summary>
        /// Raw "files" parameter, kept so select and CreateGateway can pass it on unchanged.
        /// </summary>
        private String filesQuery;

        public event PropertyChangedEventHandler PropertyChanged;

        [Dependency]
        public PortalShortcutNavigationManager NavigationService { get; set; }

        [Dependency]
        public IServiceBase<ConfigurationDTO> FileOrganizerConfigurationService { get; set; }

        [RaiseChanged]
        public ObservableCollection<ConfigurationDTO> Items { get; set; }

        [Dependency]
        public ILocalSettingsManager LocalSettingsManager { get; set; }

        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IRuntimeStorage RuntimeStorage { get; set; }

        [Dependency]
        public PortalShortcutNavigationManager PortalNavigation { get; set; }

        [Dependency]
        public PushManager PushManager { get; set; }

        [Dependency]
        public ConnectionManager ConnectionManager { get; set; }

        [RaiseChanged]
        public List<ConnectionDTO> Lives { get; set; }

        [RaiseChanged]
        public List<TransferItemDTO> FileList { get; set; }

        [RaiseChanged]
        public List<TransferItemDTO> DisplayFileList { get; set; }

        [RaiseChanged]
        public String FileSize { get; set; }

        public TransferModeVM(IEventAggregator eventService, DiscoveryManager discoveryManager)
        {
            discoveryManager.Broadcast();

            // The event payload is ignored by the handler, so any refresh rebuilds the whole Lives
            // list.
            eventService.GetEvent<RefreshEvent<ConnectionDTO>>().Subscribe(refreshConnection);
        }

        private void refreshConnection(ConnectionDTO connection)
        {
            // Each connection key becomes one entry, with Item1 as user name and Item2 as address.
            Lives = ConnectionManager.Connections.Connections.Select(x => new ConnectionDTO { UserName = x.Key.Item1, Address = x.Key.Item2 }).ToList();
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            Items = new ObservableCollection<ConfigurationDTO>();
            filesQuery = navigationContext.Parameters["files"].ToString();
            // Every segment must be a path that exists. File.GetAttributes throws otherwise, and
            // an empty segment from a trailing semicolon also throws.
            string[] seletedFiles = filesQuery.Split(';');
            FileList = seletedFiles.Select(x =>
            {
                bool isFile = true;
                FileAttributes attr = File.GetAttributes(x);
                if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    isFile = false;
                }
                // Folders get Length 0, so they add nothing to any later sum.
                return new TransferItemDTO
                {
                    Name = Path.GetFileName(x),
                    Path = x,
                    Type = isFile ? TransferItemType.File : TransferItemType.Folder,
                    Length = isFile ? new FileInfo(x).Length : 0
                };
            }).ToList();
            // A size summary is made only when every item is a file. A single folder leaves
            // FileSize empty.
            if (FileList.All(x => x.Type == TransferItemType.File))
            {
                // For example, three files totalling 3,145,728 bytes give 3072 KB. That is over
                // 1024, so the text is "(3 Item(s) 3.00 MB)". Files totalling 512,000 bytes give
                // "(… 500.00 KB)".
                double size = FileList.Sum(x => x.Length) / 1024d;
                if (size > 1024)
                {
                    FileSize = string.Format("({1} Item(s) {0:F2} MB)", size / 1024, FileList.Count);
                }
                else
                {
                    FileSize = string.Format("({1} Item(s) {0:F2} KB)", size, FileList.Count);
                }
            }
            else
            {
                FileSize = string.Empty;
            }
            // With more than three items, only the first three are listed and the rest are folded
            // into one summary row carrying their combined length. With three or fewer,
            // every item is listed.
            if (FileList.Count > 3)
            {
                var files = FileList.Take(3).ToList();
                // For example, five items show the first three plus "and 2 more", whose Length is
                // the sum of items four and five. That summary row has no Path.
                files.Add(new TransferItemDTO
                {
                    Name = "and " + (FileList.Count - 3) + " more",
                    Length = FileList.Skip(3).Sum(x => x.Length)
                });

                DisplayFileList = files;
            }
            else
            {
                DisplayFileList = FileList;
            }

            // Reset on every navigation. Gateway creation is offered only for exactly one selected
            // folder.
            AbleCreateGateway = false;
            if (FileList.Count == 1 && FileList.First().Type == TransferItemType.Folder)
            {
                AbleCreateGateway = true;
            }

            // A client that is not also a server lists only the writable remote gateways from
            // runtime storage. If none are stored, Items stays the empty collection created above.
            if (!LocalSettingsManager.IsServer && LocalSettingsManager.IsClient)
            {
                var remoteList = RuntimeStorage.GetConfiguration<List<ConfigurationDTO>>("RemoteGateways");
                if (remoteList != null)
                {
                    remoteList.Where(x => x.WriteAccess)
                        .ToList()
                        .ForEach(x =>
                        {
                            // IsRemote makes select add "remote=true" to the navigation query.
                            x.IsRemote = true;
                            Items.Add(x);
                        });
                }
            }
            else
            {
                // Otherwise Items is replaced with the full collection from the configuration
                // service.
                Items = new ObservableCollection<ConfigurationDTO>(FileOrganizerConfigurationService.GetCollection(null, null));
            }

            // Same projection as refreshConnection, so the list is current on arrival.
            Lives = ConnectionManager.Connections.Connections.Select(x => new ConnectionDTO { UserName = x.Key.Item1, Address = x.Key.Item2 }).ToList();
        }

        #region Select

        [AutoCommand]
        private void select(ConfigurationDTO configuration)
        {
            // The query carries the configuration id, an optional remote flag and the original
            // files string to TransferQuestionV.
            UriQuery uriQuery = new UriQuery();
            uriQuery.Add("id", configuration.Id.ToString());
            if (configuration.IsRemote)
            {
                uriQuery.Add("remote", "true");
            }
            uriQuery.Add("files", filesQuery);

            this.NavigationService.RequestView(typeof(TransferQuestionV), uriQuery);
        }

        #endregion

        #region Accept command

        [AutoCommand]
        public void Accept()
        {
        }
        #endregion

        #region Reject command

        [AutoCommand]
        public void reject()
        {
            UriQuery uriQuery = new UriQuery();
            // Returns to OpenModeV with an empty query.
            PortalNavigation.RequestView(typeof(OpenModeV), uriQuery);
        }
        #endregion

        #region Push command

        [AutoCommand]
        public void Push(ConnectionDTO connection)
        {
            // The item gets a fresh Guid and refers to the same FileList instance. Information is
            // the FileSize text, which is empty when folders are included. Size sums the lengths,
            // with folders counting zero.
            PushItem pushItem = new PushItem()
            {
                Id = Guid.NewGuid(),
                FileList = FileList,
                CreatedTime = DateTime.Now,
                Information = FileSize,
                Size = FileList.Sum(x => x.Length)
            };

            // The item is sent to the chosen connection first, then handed to PushManager.
            ConnectionManager.PushTo(connection, pushItem);
            PushManager.Push(pushItem);
        }

        #endregion

        #region Create Gateway command

        [RaiseChanged]
        public bool AbleCreateGateway { get; set; }

        [AutoCommand]
        public void CreateGateway()
        {
            // Only the original files string is forwarded to CreateGatewayV.
            UriQuery uriQuery = new UriQuery();
            uriQuery.Add("files", filesQuery);
            this.NavigationService.RequestView(typeof(CreateGatewayV), uriQuery);
        }
        #endregion
    }
}
