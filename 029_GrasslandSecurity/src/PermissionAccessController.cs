/*
 * Builds the set of permission rules by reflecting over the assemblies on disk.
 * RetrieveRelatedRules loads every DLL beside the executing assembly and in an optional Modules
 * folder, and picks the non-interface types marked with AuthorizationRulesAttribute. prepareRules
 * turns each such type's public properties into a tree of PermissionAccessRule nodes, and
 * retrieveAttribute accumulates access types and permissions from ancestors down to each node. The
 * trees are kept in Items and flattened into leaf rules in Rules. visitingTypes is shared by the
 * whole recursion to stop cycles, so one instance must not run two scans at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Unity;

namespace Grassland.Security
{
    /// <summary>
    /// Permission access controller
    /// </summary>
    public class PermissionAccessController
    {
        /// <summary>
        /// Gets or sets restricted access settings
        /// </summary>
        [Dependency]
        public IServiceBase<RestrictedAccessSetting> RestrictedAccessSettings { get; set; }

        /// <summary>
        /// Gets or sets permission access rules
        /// </summary>
        public List<PermissionAccessRule> Items { get; set; }

        /// <summary>
        /// Gets or sets all valid all the rules
        /// </summary>
        public List<PermissionAccessRule> Rules { get; set; }

        /// <summary>
        /// Gets or sets restricted access rules
        /// </summary>
        public Dictionary<string, List<PermissionAccessRule>> RestrictedAccessRules { get; set; }

        /// <summary>
        /// Types currently being expanded on the recursion path
        /// </summary>
        private readonly HashSet<Type> visitingTypes = new HashSet<Type>();

        /// <summary>
        /// Retrieve related rules
        /// </summary>
        public void RetrieveRelatedRules()
        {
            // Items is recreated on every call, so a repeated scan rebuilds the list instead of
            // appending to it.
            this.Items = new List<PermissionAccessRule>();

            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var assemblyPaths = new List<string>() { path };

            if (Directory.Exists(Path.Combine(path, "Modules")))
            {
                assemblyPaths.Add(Path.Combine(path, "Modules"));
            }

            foreach (var assemblyPath in assemblyPaths)
            {
                // Only DLLs directly in each folder are read, not those in subfolders.
                foreach (var assemblyFile in Directory.GetFiles(assemblyPath, "*.dll"))
                {
                    try
                    {
                        var assembly = Assembly.LoadFile(assemblyFile);
                        // GetTypes throws ReflectionTypeLoadException if any type fails to load,
                        // so one bad type makes the whole assembly be skipped by the catch below.
                        foreach (var type in (from x in assembly.GetTypes() where !x.IsInterface select x))
                        {
                            if ((from x in type.GetCustomAttributes(true).OfType<AuthorizationRulesAttribute>() select x).Any())
                            {
                                // Root paths start with the type's short name; for example, type
                                // Orders with property Edit gives the path "Orders.Edit". The
                                // empty arrays mean only attributes found along the property chain
                                // contribute to a rule. Exceptions other than the two caught below
                                // end the whole scan.
                                this.Items.AddRange(this.prepareRules(type, type.Name, new Tuple<Type[], AccessPermission[]>(new Type[] { }, new AccessPermission[] { })));
                            }
                        }
                    }
                    catch (ReflectionTypeLoadException)
                    {
                        // unable to complete loading, just skip
                    }
                    catch (BadImageFormatException)
                    {
                        // not a managed assembly, just skip
                    }
                }
            }

            // Items keeps the full trees, while Rules holds only the leaves that flattenRules
            // accepts.
            this.Rules = new List<PermissionAccessRule>(from x in this.Items from y in this.flattenRules(x) select y);
        }

        /// <summary>
        /// Flatten rules into one rule
        /// </summary>
        /// <param name="rule">Rule tree</param>
        /// <returns>Flattened rules, return the original if source type is rule itself</returns>
        private List<PermissionAccessRule> flattenRules(PermissionAccessRule rule)
        {
            // The leaf test comes before any filtering. A root item that is itself a leaf is kept
            // even with no access types, while leaves found below it are kept only if they carry
            // at least one.
            if (rule.IsRule)
            {
                return new List<PermissionAccessRule>() { rule };
            }

            // Intermediate nodes are dropped, and their children are merged into a single list in
            // property order.
            return (from x in rule.Children from y in this.flattenRules(x) where y.IsRule && y.PermissionAccessTypes.Any() select y).ToList();
        }

        /// <summary>
        /// 依据递归原理，造树
        /// </summary>
        /// <param name="type">类型</param>
        /// <param name="parentPath">父级路径</param>
        /// <param name="parentAttributes">父级的属性</param>
        /// <returns>规则</returns>
        private List<PermissionAccessRule> prepareRules(Type type, string parentPath, Tuple<Type[], AccessPermission[]> parentAttributes)
        {
            // One node is produced per public property of the type. Nested properties extend the
            // dotted path; for example, "Orders" with property Lines, whose type has property
            // Delete, gives "Orders.Lines" and then "Orders.Lines.Delete".
            return type.GetProperties().Select(x =>
            {
                string prefix = parentPath;
                // An empty parent path gets no leading dot.
                if (!string.IsNullOrEmpty(prefix))
                {
                    prefix += ".";
                }

                var attributes = this.retrieveAttribute(x, parentAttributes);
                var rule = new PermissionAccessRule
                {
                    PermissionAccessTypes = attributes.Item1,
                    AccessPermissions = attributes.Item2,
                    Path = prefix + x.Name
                };

                // A bool property is always a leaf. A property whose type is already on the
                // current recursion path gets an empty child list, so a type that refers back to
                // itself stops there instead of recursing forever. Any other type, including
                // string or a collection, is expanded into its own public properties.
                if (x.PropertyType != typeof(bool) && !this.visitingTypes.Add(x.PropertyType))
                {
                    rule.Children = new List<PermissionAccessRule>();
                }
                else if (x.PropertyType != typeof(bool))
                {
                    try
                    {
                        // Children start from this node's accumulated types and permissions, so
                        // attributes flow down the whole subtree.
                        rule.Children = this.prepareRules(x.PropertyType, prefix + x.Name, new Tuple<Type[], AccessPermission[]>(rule.PermissionAccessTypes, rule.AccessPermissions));
                    }
                    finally
                    {
                        // The type is removed on the way out, even when an exception occurs, so
                        // the guard only blocks cycles along one path. The same type can still be
                        // expanded again under a different sibling.
                        this.visitingTypes.Remove(x.PropertyType);
                    }
                }

                return rule;
            }).ToList();
        }

        /// <summary>
        /// Retrieve property info attribute definition
        /// </summary>
        /// <param name="propertyInfo">Property information</param>
        /// <param name="parentAttributes">Property's ancestors</param>
        /// <returns>Permission access and permissions</returns>
        private Tuple<Type[], AccessPermission[]> retrieveAttribute(PropertyInfo propertyInfo, Tuple<Type[], AccessPermission[]> parentAttributes)
        {
            // if custom attribute is defined on datatype, then all properties defined by this datatype will inherit the type attribute
            var attributes = AttributeRetriever.GetAttributes<PermissionAccessAttribute>(propertyInfo);
            // Attributes on the property's type are added too, so every property of that type
            // gains them, wherever it is declared.
            attributes.AddRange(AttributeRetriever.GetAttributes<PermissionAccessAttribute>(propertyInfo.PropertyType));

            var tempTypeArray = parentAttributes.Item1.ToList();
            var tempPermissions = parentAttributes.Item2.ToList();
            // The lists are appended without removing duplicates, so a type declared on both an
            // ancestor and the property appears twice.
            tempTypeArray.AddRange(from x in attributes from y in x.AccessTypes select y);
            tempPermissions.AddRange(from x in attributes from y in x.AccessPermissions select y);

            return new Tuple<Type[], AccessPermission[]>(tempTypeArray.ToArray(), tempPermissions.ToArray());
        }
    }
}
