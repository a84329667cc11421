/*
 * Builds an editable tree of configuration settings by scanning assemblies for types marked with
 * GrasslandConfigurationsAttribute and turning each public property into a node, nested for
 * reference-typed properties. OnNavigatedTo fills Items once, with values taken from
 * ConfigurationManager or from DefaultConfigurationAttribute JSON. The search box filters the tree
 * by toggling each node's Show flag through ItemCollectionView. Accept, Save, Export and Refresh
 * all gather the leaf nodes (value-typed or string values) through retrieveConfigurations. Import
 * writes file values back into the nodes, which reach ConfigurationManager only on a later Accept
 * or Save.
 */
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Grassland.Services;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Input;

namespace Grassland
{
    public class GrasslandConfigurationsVM : NotificationObject, INavigationAware
    {
        /// <summary>
        /// Backing field for SearchText; it stays null until the user types, and filterTree
        /// receives it unchanged.
        /// </summary>
        private string searchText;

        /// <summary>
        /// Created lazily by ItemCollectionView; SearchText applies no filter until the view
        /// exists.
        /// </summary>
        private ICollectionView itemCollectionView;
        /// <summary>
        /// The [Dependency] properties are injected by Unity after construction, so they are not
        /// yet set inside the constructor.
        /// </summary>
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }
        [Dependency]
        public ILocalSettingsManager LocalSettingsManager { get; set; }
        [Dependency]
        public IServiceBase<ConfigurationSetting> ConfigurationSettings { get; set; }
        /// <summary>
        /// Stored settings snapshot, loaded in OnNavigatedTo before prepareConfigurations runs,
        /// which uses it to tell whether a path already has a stored value.
        /// </summary>
        private List<ConfigurationSetting> settings;
        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }
        [Dependency]
        public IEventAggregator EventAggregator { get; set; }
        private DelegateCommand acceptCommand;
        private DelegateCommand saveCommand;
        private DelegateCommand rejectCommand;
        private DelegateCommand importCommand;
        private DelegateCommand exportCommand;
        public bool ShowSave
        {
            get
            {
                return true;
            }
        }
        [RaiseChanged]
        public bool ExpandAll { get; set; }
        [Display(Description = "Search configurations")]
        [MinLength(0)]
        public string SearchText
        {
            get
            {
                return searchText;
            }

            set
            {
                searchText = value;
                if (itemCollectionView != null)
                {
                    // Enumerating the view runs filterTree on each top-level item, which also
                    // rewrites the Show flag of every nested node.
                    itemCollectionView.Filter = x => { return filterTree(searchText, x as ConfigurationVM); };
                    // The count covers visible nodes at every depth under the top-level items that
                    // pass the filter; for example 29 visible nodes expands the tree, while 30 or
                    // more collapses it.
                    if (itemCollectionView.OfType<ConfigurationVM>().Sum(x => countShowConfiguration(x)) < 30)
                    {
                        ExpandAll = true;
                    }
                    else
                    {
                        ExpandAll = false;
                    }
                }
                RaisePropertyChanged(() => SearchText);
            }
        }
        public string ViewName
        {
            get
            {
                return "Configuration";
            }
        }
        /// <summary>
        /// Returns whether item stays visible and sets Show on item and all its descendants. A
        /// case-insensitive name match shows the whole subtree, a matching descendant shows the
        /// item, and otherwise the subtree is hidden. With an empty search every name contains it,
        /// so everything is shown.
        /// </summary>
        private bool filterTree(string search, ConfigurationVM item)
        {
            if (string.IsNullOrEmpty(search))
            {
                setSelfAllChildren(item, true);
            }
            if (item.Name.ToLowerInvariant().Contains(search.ToLowerInvariant()))
            {
                setSelfAllChildren(item, true);
                return true;
            }
            // Any stops at the first matching child, so the following ForEach runs filterTree
            // again on every child, making sure siblings after that match also get their Show
            // flags set.
            if (item.Children != null && item.Children.Any(x => filterTree(search, x)))
            {
                item.Children.ToList().ForEach(x => { filterTree(search, x); });
                item.Show = true;
                return true;
            }
            else
            {
                setSelfAllChildren(item, false);
                return false;
            }
        }
        /// <summary>
        /// Sets Show recursively on item and every descendant; Children must not be null at any
        /// depth.
        /// </summary>
        private void setSelfAllChildren(ConfigurationVM item, bool show)
        {
            item.Show = show;
            item.Children.ToList().ForEach(x => { setSelfAllChildren(x, show); });
        }
        public ICollectionView ItemCollectionView
        {
            get
            {
                // The first access resets every node to visible and wraps Items in its default
                // collection view, with a filter that passes every item.
                if (itemCollectionView == null)
                {
                    Items.ToList().ForEach(x => setSelfAllChildren(x, true));
                    itemCollectionView = CollectionViewSource.GetDefaultView(Items);
                    itemCollectionView.Filter = x => { return true; };
                }
                return itemCollectionView;
            }
        }
        /// <summary>
        /// Counts item and its descendants whose Show is true; it also descends into hidden nodes,
        /// so a visible child under a hidden parent is still counted.
        /// </summary>
        private int countShowConfiguration(ConfigurationVM configurationVM)
        {
            var result = 0;
            if (configurationVM.Show)
            {
                result++;
            }
            if (configurationVM.Children != null)
            {
                result += configurationVM.Children.Sum(x => countShowConfiguration(x));
            }
            return result;
        }
        /// <summary>
        /// Top-level nodes, one per type marked with GrasslandConfigurationsAttribute; the
        /// constructor starts it empty and OnNavigatedTo fills it.
        /// </summary>
        public List<ConfigurationVM> Items { get; set; }
        public bool IsClient
        {
            get
            {
                return LocalSettingsManager.IsClient;
            }
        }

        public GrasslandConfigurationsVM()
        {
            Items = new List<ConfigurationVM>();
        }

        /// <summary>
        /// Returning true lets navigation reuse this instance, so Items keeps its loaded nodes and
        /// the assembly scan in OnNavigatedTo runs only while Items is empty.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (Items == null || Items.Count == 0)
            {
                // Scans the executing assembly's folder and, when it exists, its Modules
                // subfolder.
                var executedPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                var pathes = new List<string>() { executedPath };
                if (Directory.Exists(Path.Combine(executedPath, "Modules")))
                {
                    pathes.Add(Path.Combine(executedPath, "Modules"));
                }
                settings = ConfigurationSettings.GetCollection().ToList();
                foreach (var path in pathes)
                {
                    foreach (var file in Directory.GetFiles(path, "*.dll"))
                    {
                        // Any failure while loading or reflecting over a file is swallowed, so
                        // that file adds no items and the scan continues with the next one.
                        try
                        {
                            var assembly = Assembly.LoadFile(file);
                            foreach (var type in assembly.GetTypes().Where(x => !x.IsInterface))
                            {
                                if (type.GetCustomAttributes(true).OfType<GrasslandConfigurationsAttribute>().Any())
                                {
                                    var configurationVM = new ConfigurationVM()
                                    {
                                        Name = DisplayNameHelper.GetDisplayName(type),
                                        Path = type.Name,
                                        Children = prepareConfigurations(type, type.Name)
                                    };
                                    Items.Add(configurationVM);
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds one node per public property of type, with a dot-separated Path such as
        /// "MyConfig.Mail.Port". Properties whose type is a reference type other than string become
        /// branches, with children built by recursion. Types in namespaces starting with "System"
        /// contribute no children.
        /// </summary>
        private List<ConfigurationVM> prepareConfigurations(Type type, string parentPath)
        {
            var path = parentPath;
            if (!string.IsNullOrEmpty(path))
            {
                path += ".";
            }
            if (type.Namespace.StartsWith("System"))
            {
                return new List<ConfigurationVM>();
            }
            return type.GetProperties().Select(x =>
            {
                // The value-type default given to Field here is replaced on the next line by the
                // value ConfigurationManager returns for the path.
                var configurationVM = new ConfigurationVM()
                {
                    Name = DisplayNameHelper.GetDisplayName(x),
                    Path = path + x.Name,
                    Field = x.PropertyType.IsValueType ? Activator.CreateInstance(x.PropertyType) : null,
                    PropertyInfo = x,
                    Local = x.GetCustomAttributes(true).OfType<LocalConfigurationAttribute>().Any(),
                    HasDefault = AttributeRetriever.GetAttribute<DefaultConfigurationAttribute>(x) != null
                };
                configurationVM.Field = ConfigurationManager.Get(x.PropertyType, configurationVM.Path);
                var current = settings.FirstOrDefault(y => y.Name == configurationVM.Path);
                // A DefaultConfigurationAttribute value is used only when no stored setting has
                // this path, and only when its DefaultValue string is non-empty; that string is
                // parsed as JSON of the property's type.
                if (current == null && AttributeRetriever.GetAttribute<DefaultConfigurationAttribute>(x) != null)
                {
                    if (!string.IsNullOrEmpty(AttributeRetriever.GetAttribute<DefaultConfigurationAttribute>(x).DefaultValue))
                    {
                        var propertyType = x.PropertyType;
                        var value = JsonConvert.DeserializeObject(AttributeRetriever.GetAttribute<DefaultConfigurationAttribute>(x).DefaultValue, propertyType);
                        configurationVM.Field = value;
                    }
                }
                if (!x.PropertyType.IsValueType && x.PropertyType != typeof(string))
                {
                    configurationVM.Children = prepareConfigurations(x.PropertyType, path + x.Name);
                }
                return configurationVM;
            }).ToList();
        }
        /// <summary>
        /// With all false, returns the leaves below parent (nodes without children whose Field is a
        /// value type or a string), skipping null fields. With all true, returns parent and every
        /// descendant in pre-order. In both modes Children must be non-null on every node.
        /// </summary>
        private List<ConfigurationVM> retrieveConfigurations(ConfigurationVM parent, bool all = false)
        {
            var configurations = new List<ConfigurationVM>();
            if (all)
            {
                configurations.Add(parent);
            }
            else if (parent.Children.Count == 0)
            {
                if (parent.Field != null)
                {
                    if (parent.Field.GetType().IsValueType || parent.Field is string)
                    {
                        configurations.Add(parent);
                    }
                }
            }
            configurations.AddRange(parent.Children.SelectMany(x => retrieveConfigurations(x, all)));
            return configurations;
        }
        /// <summary>
        /// Treats a value as default when it equals a fresh instance of its runtime value type (0,
        /// false), is an empty string, or is null; for example an int 0 or "" counts as default, 5
        /// or "a" does not.
        /// </summary>
        private static bool checkEqualDefault<T>(T value)
        {
            if (value is ValueType)
            {
                var def = Activator.CreateInstance(value.GetType());
                return def.Equals(value);
            }
            else if (value != null && value is string)
            {
                return string.IsNullOrEmpty(value.ToString());
            }
            return value == null;
        }
        public ICommand AcceptCommand
        {
            get
            {
                return acceptCommand ?? (acceptCommand = new DelegateCommand(accept, canAccept));
            }
        }
        /// <summary>
        /// Writes every leaf through Configure, persists with Save, then closes the view and
        /// publishes RefreshMenuEvent.
        /// </summary>
        private void accept()
        {
            var configurations = Items.SelectMany(x => retrieveConfigurations(x)).ToList();
            configurations.ForEach(x =>
            {
                ConfigurationManager.Configure(x.Path, x.Field, x.Local, x.HasDefault);
            });
            ConfigurationManager.Save();
            NavigationService.CloseWork(typeof(GrasslandConfigurationsV));
            EventAggregator.GetEvent<RefreshMenuEvent>().Publish(null);
        }
        private bool canAccept()
        {
            return true;
        }
        public ICommand SaveCommand
        {
            get
            {
                return saveCommand ?? (saveCommand = new DelegateCommand(save));
            }
        }
        /// <summary>
        /// Same write and persist steps as accept, but the view stays open.
        /// </summary>
        private void save()
        {
            var configurations = Items.SelectMany(x => retrieveConfigurations(x)).ToList();
            configurations.ForEach(x =>
            {
                ConfigurationManager.Configure(x.Path, x.Field, x.Local, x.HasDefault);
            });
            ConfigurationManager.Save();
            EventAggregator.GetEvent<RefreshMenuEvent>().Publish(null);
        }
        public ICommand RejectCommand
        {
            get
            {
                return rejectCommand ?? (rejectCommand = new DelegateCommand(reject, canReject));
            }
        }
        private void reject()
        {
            NavigationService.CloseWork(typeof(GrasslandConfigurationsV));
        }
        private bool canReject()
        {
            return true;
        }
        public ICommand ImportCommand
        {
            get
            {
                return importCommand ?? (importCommand = new DelegateCommand(import, canImport));
            }
        }
        private void import()
        {
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Grassland Settings files (*.gset)|*.gset|All files (*.*)|*.*";
            openFileDialog.RestoreDirectory = true;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                importFrom(openFileDialog.FileName);
            }
        }
        /// <summary>
        /// Matches file entries to nodes by Path; nodes with no matching entry keep their current
        /// value. Only nodes with a non-null Field, or a string-typed property, are considered,
        /// since the target type comes from Field's runtime type or from the string property type.
        /// </summary>
        private void importFrom(string fileName)
        {
            {
                var array = JsonConvert.DeserializeObject<List<ConfigurationExportModel>>(File.ReadAllText(fileName));
                var configurations = Items.SelectMany(x => retrieveConfigurations(x, true)).ToList();
                foreach (var configuration in configurations.Where(x => x.Field != null || (x.PropertyInfo != null && x.PropertyInfo.PropertyType == typeof(string))))
                {
                    var current = array.FirstOrDefault(y => y.Name == configuration.Path);
                    if (current != null)
                    {
                        Type fieldType = null;
                        if (configuration.Field != null)
                        {
                            fieldType = configuration.Field.GetType();
                        }
                        if (configuration.PropertyInfo.PropertyType == typeof(string))
                        {
                            fieldType = configuration.PropertyInfo.PropertyType;
                        }
                        // Serializing the imported value and deserializing it with fieldType
                        // converts it to the node's own type before it is stored in Field.
                        var json = JsonConvert.SerializeObject(current.Value);
                        var result = JsonConvert.DeserializeObject(json, fieldType);
                        configuration.Field = result;
                    }
                }
                // Signals a change of Items so bindings pick up the new Field values; nothing is
                // persisted until Accept or Save.
                RaisePropertyChanged(() => Items);
            }
        }
        private bool canImport()
        {
            return true;
        }
        public ICommand ExportCommand
        {
            get
            {
                return exportCommand ?? (exportCommand = new DelegateCommand(export, canExport));
            }
        }
        private void export()
        {
            var dialog = new SaveFileDialog();
            dialog.Filter = "Grassland Settings files (*.gset)|*.gset|All files (*.*)|*.*";
            dialog.FilterIndex = 1;
            dialog.RestoreDirectory = true;
            dialog.FileName = "GrSet.gset";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                exportTo(dialog.FileName);
            }
        }
        /// <summary>
        /// Exports only leaves whose values differ from their type default, as a JSON list of Path
        /// and value pairs; any existing file with that name is deleted before the new text is
        /// written.
        /// </summary>
        private void exportTo(string fileName)
        {
            var configurations = Items.SelectMany(x => retrieveConfigurations(x)).ToList();
            var array = configurations.Select(x =>
            {
                return new ConfigurationExportModel()
                {
                    Name = x.Path,
                    Value = x.Field
                };
            });
            array = array.Where(x => !checkEqualDefault(x.Value)).ToList();
            var json = JsonConvert.SerializeObject(array,
                new JsonSerializerSettings()
                {
                    DefaultValueHandling = DefaultValueHandling.Ignore
                });
            {
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
                File.WriteAllText(fileName, json);
            }
        }
        private bool canExport()
        {
            return true;
        }
        private List<ConfigurationExportModel> summary;
        /// <summary>
        /// List of non-default leaf values shown by the view, rebuilt by RefreshCommand.
        /// </summary>
        public List<ConfigurationExportModel> Summary
        {
            get
            {
                return summary;
            }

            set
            {
                summary = value;
                RaisePropertyChanged(() => Summary);
            }
        }


        private DelegateCommand refreshCommand;
        public ICommand RefreshCommand
        {
            get
            {
                return refreshCommand ?? (refreshCommand = new DelegateCommand(refresh));
            }
        }
        /// <summary>
        /// Builds the same Path and value list as exportTo, with default values removed, and
        /// publishes it through Summary instead of writing a file.
        /// </summary>
        private void refresh()
        {
            var configurations = Items.SelectMany(x => retrieveConfigurations(x)).ToList();
            var array = configurations.Select(x =>
            {
                return new ConfigurationExportModel()
                {
                    Name = x.Path,
                    Value = x.Field
                };
            });
            Summary = array.Where(x => !checkEqualDefault(x.Value)).ToList();
        }
    }
}
