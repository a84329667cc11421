/*
 * Edits a role's permissions as a tree of RuleVM nodes built by reflection over rule classes.
 * onModelChanged gathers GrasslandAuthorizationRules and every non-interface type marked with
 * AuthorizationRulesAttribute in the .dll files of the base and Modules directories. It then fills
 * each node's Allow from the role's stored Rights and derives each group's state from its leaves.
 * UpdateAllows applies a user's change and recomputes the group states across all Items. preSave
 * flattens the tree back into Rights, keeping only allowed leaves, before the base save runs.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Microsoft.Practices.Prism.Regions;

namespace Grassland
{
    [AutoCommands]
    public class RoleEditVM : GrasslandEditVM<Role>
    {
        [Dependency]
        public IServiceBase<Grassland.Domain.Application> Applications { get; set; }

        public RoleEditVM()
        {
            includes = new string[]{"Authorization"};
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
        }
        public List<RuleVM> Items { get; set; }

        protected override void onModelChanged(Role model)
        {
            // The list is rebuilt from scratch on each model change, so nodes from the previous
            // role are discarded.
            Items = new List<RuleVM>();
            // The shell is an .exe, which the *.dll scan below does not read: its own rules first.
            Items.AddRange(prepareRules(typeof(GrasslandAuthorizationRules), nameof(GrasslandAuthorizationRules)));
            var baseDirectory = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var directories = new List<string> { baseDirectory };
            // The Modules folder is scanned only when it exists, because Directory.GetFiles throws
            // on a missing directory.
            if (System.IO.Directory.Exists(System.IO.Path.Combine(baseDirectory, "Modules")))
            {
                directories.Add(System.IO.Path.Combine(baseDirectory, "Modules"));
            }
            
            foreach (var directory in directories)
            {
                foreach (var file in System.IO.Directory.GetFiles(directory, "*.dll"))
                {
                    try
                    {
                        var assembly = Assembly.LoadFile(file);
                        var types = assembly.GetTypes();
                        foreach (var type in types.Where(x => !x.IsInterface))
                        {
                            // Inherited attributes count too, because the flag passed is true.
                            // Each marked type becomes a root whose path starts with its short
                            // Name, not its namespace-qualified name.
                            if (type.GetCustomAttributes(true).OfType<AuthorizationRulesAttribute>().Any())
                            {
                                Items.AddRange(prepareRules(type, type.Name));
                            }
                        }
                    }
                    catch (ReflectionTypeLoadException ex)
                    {
                        // A type-load failure in one file is reported and the scan moves on to the
                        // next file. Any other exception propagates.
                        InteractionService.Error(ex.ToString());
                        InteractionService.Error(string.Join(Environment.NewLine, ex.LoaderExceptions.Select(x => x.ToString())));
                    }
                    
                }
            }
            // This runs before the Allow pass because updateAllow dereferences Model.Authorization
            // without a null check.
            if (Model.Authorization == null)
            {
                Model.Authorization = new RoleAuthorization();
            }
            // Order matters here. updateAllow first sets the leaves from stored Rights, then
            // updateAllowInternal overwrites each group node's Allow from its children.
            Items.ForEach(x =>
                {
                    updateAllow(x);
                    updateAllowInternal(x);
                });
            // Items is replaced rather than mutated, so the change must be announced for bindings
            // to see the new list.
            RaisePropertyChanged(() => Items);
        }

        /// <summary>
        /// Builds one node per public property of the type: bool properties become leaves with null
        /// Children, and any other property type is recursed into. For example, parentPath
        /// "GrasslandAuthorizationRules" with a class-typed property Orders that holds a bool Edit
        /// gives "GrasslandAuthorizationRules.Orders" with child
        /// "GrasslandAuthorizationRules.Orders.Edit".
        /// </summary>
        private List<RuleVM> prepareRules(Type type, string parentPath)
        {
            var path = parentPath;
            if (!string.IsNullOrEmpty(path))
            {
                path += ".";
            }
            return type.GetProperties().Select(x => new RuleVM { Name = DisplayNameHelper.GetDisplayName(x), Path = path + x.Name, Children = x.PropertyType != typeof(bool) ? prepareRules(x.PropertyType, path + x.Name) : null }).ToList();
        }

        /// <summary>
        /// A stored path wins. A rule leaf absent from Rights defaults to false. A group node with
        /// no stored entry keeps its Allow until updateAllowInternal recomputes it.
        /// </summary>
        private void updateAllow(RuleVM ruleVM)
        {
            if (Model.Authorization.Rights!=null && Model.Authorization.Rights.ContainsKey(ruleVM.Path))
            {
                ruleVM.Allow = Model.Authorization.Rights[ruleVM.Path];
            }
            else if (ruleVM.IsRule)
            {
                ruleVM.Allow = false;
            }
            if (ruleVM.Children != null)
            {
                ruleVM.Children.ForEach(x => updateAllow(x));
            }
        }

        protected override bool preSave(out bool isNew)
        {
            // A role with no application yet is bound to the first application the service
            // returns; First throws if there is none.
            if (Model.ApplicationId == 0)
            {
                Model.ApplicationId = Applications.GetCollection().First().Id;
            }
            if (Model.Authorization == null)
            {
                Model.Authorization = new RoleAuthorization();
            }
            else
            {
                // An existing Authorization is marked as modified because its Rights are replaced
                // below.
                Model.Authorization.EntityHandler.MarkAsModified();
            }

            // Only leaves with Allow true are stored, so false and null both become absence, which
            // updateAllow reads back as false. ToDictionary throws if two leaves share a path.
            Model.Authorization.Rights = Items.SelectMany(x => retrieveRules(x)).Where(x => x.Allow!=null && x.Allow.Value).ToDictionary(x => x.Path, y => y.Allow.GetValueOrDefault());
            Model.Authorization.Dynamic.Serialize();
            return base.preSave(out isNew);
        }

        /// <summary>
        /// Flattens a subtree into its rule leaves. A leaf returns itself, and a group returns its
        /// direct leaves first and then those of its nested groups.
        /// </summary>
        private List<RuleVM> retrieveRules(RuleVM parent)
        {
            var result = new List<RuleVM>();
            if (parent.IsRule)
            {
                result.Add(parent);
            }
            if (parent.IsRule)
            {
                return result;
            }
            result.AddRange(parent.Children.Where(x => x.IsRule).ToList());
            result.AddRange(parent.Children.Where(x => !x.IsRule).SelectMany(x => retrieveRules(x)));
            return result;
        }

        [AutoCommand]
        public void UpdateAllows(RuleVM ruleVM)
        {
            ruleVM.SetAllow(ruleVM.Allow);
            // Every root is recomputed because changing one leaf can change the three-state value
            // of all the groups above it.
            Items.ForEach(x => updateAllowInternal(x));
        }

        /// <summary>
        /// Works bottom-up: the children are settled first. A group then becomes true when all its
        /// children are true, false when all are false, and null when they are mixed or any child
        /// is null. Rule leaves return their Allow unchanged.
        /// </summary>
        private bool? updateAllowInternal(RuleVM ruleVM)
        {
            if (!ruleVM.IsRule)
            {
                ruleVM.Children.ForEach(x => updateAllowInternal(x));
                if (ruleVM.Children.All(x => x.Allow != null && x.Allow.Value))
                {
                    ruleVM.Allow = true;
                }
                else if (ruleVM.Children.All(x => x.Allow!=null && !x.Allow.Value))
                {
                    ruleVM.Allow = false;
                }
                else
                {
                    ruleVM.Allow = null;
                }
            }
            return ruleVM.Allow;
        }

        public void setAllow(RuleVM ruleVM)
        {
            if (ruleVM.IsRule)
            {
                ruleVM.Allow = ruleVM.Allow;
            }
        }
    }
}
