/*
 * View model for the work view of one configuration, called a gateway in its title. OnNavigatedTo
 * loads the configuration named by the "id" parameter, and select builds a text input for each
 * Reference group unit and a folder model for every group unit. Changing UserDateTime or any
 * reference text calls refreshFolder, which recomputes each folder's name. Dropped files are moved
 * into DestinationPath followed by those folder names in order. A drop is ignored until every
 * reference input has a value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using System.Windows.Shapes;
using FileOrganizer.Domains.DTO;
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;

namespace FileOrganizer.Applications
{
    [AutoCommands, QuickPropertyChanged]
    public class MainVM
    : NotificationObject
    , INavigationAware
    {
        /// <summary>
        /// Backing field, since the setter has to raise the change and recompute folder names.
        /// </summary>
        private DateTime userDateTime;
        [RaiseChanged()]
        public List<ReferenceInputVM> References { get; set; }
        [RaiseChanged()]
        public bool HasUserDateTime { get; set; }

        [Dependency]
        public IServiceBase<ConfigurationDTO> ConfigurationDTOs { get; set; }

        public List<ConfigurationDTO> Configurations { get; set; }
        public DateTime UserDateTime
        {
            get { return userDateTime; }
            // In the constructor Folders is still null, so the refreshFolder call here returns
            // without doing anything.
            set 
            { 
                userDateTime = value;
                RaisePropertyChanged(() => UserDateTime);
                refreshFolder(); 
            }
        }

        public DateTime CurrentTime { get { return DateTime.Now; } }

        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }
        [RaiseChanged()]
        public List<FolderUnitVM> Folders { get; set; }

        public MainVM(ICollectionService<ConfigurationDTO> configurationDTOs)
        {
            Configurations = configurationDTOs.GetCollection().ToList();
            UserDateTime = DateTime.Now;
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            this.RaisePropertyChanged(propertyName);
        }

        [RaiseChanged()]
        public ConfigurationDTO SelectedConfiguration { get; set; }

        /// <summary>
        /// A null configuration leaves the current state untouched. The old inputs are detached
        /// before References is replaced, so stale inputs no longer trigger refreshes. References
        /// must exist before refreshFolder runs, because refreshFolder builds its dictionary from
        /// References.
        /// </summary>
        [AutoCommand]
        void select(ConfigurationDTO configuration)
        {
            if (configuration != null)
            {
                if (References != null)
                {
                    References.ForEach(x => x.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(x_PropertyChanged));
                }
                SelectedConfiguration = configuration;
                // One input per Reference group unit, keyed by its ReferenceName.
                References = configuration.GroupUnits.Where(x => x.GroupBy == Domains.GroupBy.Reference)
                   .Select(x => new ReferenceInputVM 
                   { 
                       ReferenceName = x.ReferenceName 
                   }).ToList();
                References.ForEach(x => x.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(x_PropertyChanged));
                HasUserDateTime = configuration.GroupUnits.Any(x => x.GroupBy == Domains.GroupBy.UserTime);
                // One folder per group unit of any kind, in GroupUnits order; that order becomes
                // the nesting order of folders in Drop.
                Folders = configuration.GroupUnits.Select(x => new FolderUnitVM { Model = x }).ToList();
                refreshFolder();
            }
        }

        private void x_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            refreshFolder();
        }

        /// <summary>
        /// ReferenceName values must be unique, since ToDictionary throws on a repeated key. An
        /// empty file name is passed because only folder names are needed here.
        /// </summary>
        private void refreshFolder()
        {
            if (Folders == null)
                return;
            Folders.ForEach(x => 
                x.FolderName =  x.GetFolderName(
                    UserDateTime, 
                    references: References.ToDictionary(y => y.ReferenceName, y => y.Reference),
                    fileName: string.Empty));
        }

        #region NavigationAware

        /// <summary>
        /// Prism reuses this view only when the requested "id" matches the selected configuration,
        /// compared as strings, for example "7" against Id 7 turned into "7". Otherwise it creates
        /// a new view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            if (navigationContext != null && SelectedConfiguration != null)
            {
                return navigationContext.Parameters["id"] == SelectedConfiguration.Id.ToString();
            }
            return false;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
           
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext != null)
            {
                // Convert.ToInt32 parses the "id" string. The "remote" parameter sent by the
                // explore menu is not read here.
                var configuration = ConfigurationDTOs.GetItemById(Convert.ToInt32(navigationContext.Parameters["id"]));
                select(configuration);
                ViewName = "Gateway - " + configuration.Name;
            }
        }

        public string ViewName
        {
            get;
            set;
        }

        #endregion

        [AutoCommand]
        public void OpenLink()
        {
            // Starting a process on a folder path opens that folder in the Windows shell.
            System.Diagnostics.Process.Start(SelectedConfiguration.DestinationPath);
        }

        [RaiseChanged("DataFilled", "DataNotFilled")]
        public bool DropOver { get; set; }
        /// <summary>
        /// True when References is null, or when no input's Reference is null or empty. This
        /// includes an empty list, because All on no items is true.
        /// </summary>
        public bool DataFilled
        {
            get
            {
                if (References != null)
                    return References.All(x => !string.IsNullOrEmpty(x.Reference));
                return true;
            }
        }
        public bool DataNotFilled
        {
            get
            {
                return !DataFilled;
            }
        }

        [AutoCommand]
        void Drop(System.Windows.IDataObject item)
        {
            DropOver = false;
            if (DataNotFilled)
                return;
            // Drops that carry no file list give null and are ignored.
            var files = item.GetData(System.Windows.DataFormats.FileDrop) as string[];
            if (files == null)
                return;
            var routing = new List<string>() { SelectedConfiguration.DestinationPath };
            routing.AddRange(Folders.Select(x => x.FolderName));
            foreach (var file in files)
            {
                // Each file works on a copy, so adding its file name does not grow the shared
                // routing list used for the next file.
                var path = routing.ToList();
                if (!System.IO.Directory.Exists(System.IO.Path.Combine(path.ToArray())))
                {
                    System.IO.Directory.CreateDirectory(System.IO.Path.Combine(path.ToArray()));
                }
                path.Add(System.IO.Path.GetFileName(file));
                var newFile = System.IO.Path.Combine(path.ToArray());
                // File.Move throws if a file of the same name already exists in the target folder,
                // so such a file is skipped and left where it is.
                if (System.IO.File.Exists(newFile))
                    continue;
                System.IO.File.Move(file, newFile);
            }
        }
    }
}
