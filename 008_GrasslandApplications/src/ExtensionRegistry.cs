/*
 * Keeps three separate registries of extension types (forms, actions and menus), each keyed by a
 * target type, and later turns them into ordered lists of instances resolved from the Unity
 * container. A registration call appends a tuple of the type it replaces (or null for an added
 * extension), the extension type and a sort weight. The matching retrieval call applies
 * replacements to a caller-supplied list, adds the extensions that replace nothing, and sorts by
 * weight. Container must be set before any retrieval resolves an extension.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;

namespace Grassland.Applications
{
    public class ExtensionRegistry
    {
        /// <summary>
        /// Filled by Unity property injection when the registry is built through the container;
        /// every retrieval that resolves an extension reads it.
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        public ExtensionRegistry()
        {
            this.registry = new Dictionary<Type, List<Tuple<Type, Type, int>>>();
            this.actionRegistry = new Dictionary<Type, List<Tuple<Type, Type, int>>>();
            this.menuRegistry = new Dictionary<Type, List<Tuple<Type, Type, int>>>();
        }

        /// <summary>
        /// Form extensions per target type; each tuple holds the type being replaced or null, the
        /// extension type, and a sort weight where higher comes first.
        /// </summary>
        private Dictionary<Type, List<Tuple<Type, Type, int>>> registry { get; set; }

        private Dictionary<Type, List<Tuple<Type, Type, int>>> actionRegistry { get; set; }

        private Dictionary<Type, List<Tuple<Type, Type, int>>> menuRegistry { get; set; }

        /// <summary>
        /// Appends without checking duplicates, so registering the same pair twice gives two
        /// entries; the action and menu methods below follow the same shape on their own
        /// dictionaries.
        /// </summary>
        public void RegisterExtensionForm(Type type, Type extensionForm, Type overwrite = null, int inverseSort = 0)
        {
            if (this.registry.ContainsKey(type))
                this.registry[type].Add(new Tuple<Type, Type, int>(overwrite, extensionForm, inverseSort));
            else
                this.registry.Add(type,
                    new List<Tuple<Type, Type, int>>()
                        {new Tuple<Type, Type, int>(overwrite, extensionForm, inverseSort)});
        }

        public void RegisterActionExtension(Type type, Type actionExtension, Type overwrite = null, int inverseSort = 0)
        {
            if (this.actionRegistry.ContainsKey(type))
                this.actionRegistry[type].Add(new Tuple<Type, Type, int>(overwrite, actionExtension, inverseSort));
            else
                this.actionRegistry.Add(type,
                    new List<Tuple<Type, Type, int>>()
                        {new Tuple<Type, Type, int>(overwrite, actionExtension, inverseSort)});
        }

        public void RegisterMenuExtension(Type type, Type menuExtension, Type overwrite = null, int inverseSort = 0)
        {
            if (this.menuRegistry.ContainsKey(type))
                this.menuRegistry[type].Add(new Tuple<Type, Type, int>(overwrite, menuExtension, inverseSort));
            else
                this.menuRegistry.Add(type,
                    new List<Tuple<Type, Type, int>>()
                        {new Tuple<Type, Type, int>(overwrite, menuExtension, inverseSort)});
        }

        /// <summary>
        /// Returns the incoming list unchanged, even when it is null, if nothing is registered for
        /// currentType. Otherwise each incoming extension whose runtime type is named as an
        /// overwrite is replaced by a resolved instance carrying that weight, the others keep
        /// weight 0, and every null-overwrite registration is resolved and added. Example: incoming
        /// [A, B] with registrations (A, C, 5) and (null, D, 2) yields [C, D, B].
        /// </summary>
        public List<IMenuExtension> RetrieveMenuExtensions(Type currentType,
            List<IMenuExtension> extensions = null)
        {
            if (this.menuRegistry.Count == 0 || !this.menuRegistry.ContainsKey(currentType))
                return extensions;
            if (extensions == null) extensions = new List<IMenuExtension>();
            var currentMenuExtensions = this.menuRegistry[currentType];
            // Standard Extensions
            var standardExtensions = extensions
                .Select(x =>
                {
                    // SingleOrDefault throws if two registrations for this target overwrite the
                    // same type.
                    var ext = currentMenuExtensions.SingleOrDefault(y => y.Item1 == x.GetType());
                    return new
                    {
                        View = ext == null ? x : this.Container.Resolve(ext.Item2) as IMenuExtension,
                        Order = ext == null ? 0 : ext.Item3
                    };
                });
            // New extensions
            var extensionObjects = currentMenuExtensions.Where(x => x.Item1 == null).Select(x =>
                new
                {
                    View = this.Container.Resolve(x.Item2) as IMenuExtension,
                    Order = x.Item3
                });

            // Union drops entries equal in both view and weight, and a resolved object that does
            // not implement the interface becomes null and is filtered out. OrderByDescending is
            // stable, so entries with equal weights keep the kept or replaced extensions before
            // the added ones, each group in its original order.
            var unionExtensions = standardExtensions.Union(extensionObjects)
                .Where(x => x.View != null).OrderByDescending(x => x.Order)
                .Select(x => x.View).ToList();
            return unionExtensions;
        }

        /// <summary>
        /// Same algorithm as RetrieveMenuExtensions, applied to form registrations.
        /// </summary>
        public List<IFormExtension> RetrieveExtensions(Type currentType, List<IFormExtension> extensions = null)
        {
            if (this.registry.Count == 0 || !this.registry.ContainsKey(currentType))
                return extensions;
            if (extensions == null) extensions = new List<IFormExtension>();
            var currentFormExtensions = this.registry[currentType];
            // Standard Extensions
            var standardExtensions = extensions
                .Select(x =>
                {
                    var ext = currentFormExtensions.SingleOrDefault(y => y.Item1 == x.GetType());
                    return new
                    {
                        View = ext == null ? x : this.Container.Resolve(ext.Item2) as IFormExtension,
                        Order = ext == null ? 0 : ext.Item3
                    };
                });
            // New extensions
            var extensionObjects = currentFormExtensions.Where(x => x.Item1 == null).Select(x =>
                new
                {
                    View = this.Container.Resolve(x.Item2) as IFormExtension,
                    Order = x.Item3
                });

            var unionExtensions = standardExtensions.Union(extensionObjects)
                .Where(x => x.View != null).OrderByDescending(x => x.Order)
                .Select(x => x.View).ToList();
            return unionExtensions;
        }

        /// <summary>
        /// Same algorithm applied to action registrations; Resolve runs on each call, when ToList
        /// forces the query.
        /// </summary>
        public List<IActionExtension> RetrieveActionExtensions(Type currentType, List<IActionExtension> extensions = null)
        {
            if (this.actionRegistry.Count == 0 || !this.actionRegistry.ContainsKey(currentType))
                return extensions;
            if (extensions == null) extensions = new List<IActionExtension>();
            var currentFormExtensions = this.actionRegistry[currentType];
            // Standard Extensions
            var standardExtensions = extensions
                .Select(x =>
                {
                    var ext = currentFormExtensions.SingleOrDefault(y => y.Item1 == x.GetType());
                    return new
                    {
                        View = ext == null ? x : this.Container.Resolve(ext.Item2) as IActionExtension,
                        Order = ext == null ? 0 : ext.Item3
                    };
                });
            // New extensions
            var extensionObjects = currentFormExtensions.Where(x => x.Item1 == null).Select(x =>
                new
                {
                    View = this.Container.Resolve(x.Item2) as IActionExtension,
                    Order = x.Item3
                });

            var unionExtensions = standardExtensions.Union(extensionObjects)
                .Where(x => x.View != null).OrderByDescending(x => x.Order)
                .Select(x => x.View).ToList();
            return unionExtensions;
        }
    }
}
