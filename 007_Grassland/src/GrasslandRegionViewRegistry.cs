/*
 * Resolves region views through the service locator and, for a view whose class name ends in V and
 * that arrives with no DataContext, attaches a view model found by naming convention. The
 * view-model type found for each requested type is cached in viewModelList, so the reflection
 * lookup runs only until a match has been found for that type.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using System.Globalization;
using System.Windows;

namespace Grassland
{
    public class GrasslandRegionViewRegistry : RegionViewRegistry
    {
        private readonly IServiceLocator serviceLocator;
        /// <summary>
        /// Keyed by the requested type's FullName. It holds only lookups that succeeded, so a view
        /// with no matching view model is searched for again on every creation.
        /// </summary>
        Dictionary<string, Type> viewModelList = new Dictionary<string, Type>();

        public GrasslandRegionViewRegistry(IServiceLocator serviceLocator):  base(serviceLocator)
        {
            this.serviceLocator = serviceLocator;
        }
        protected override object CreateInstance(Type type)
        {
            object regionItem;
            try
            {
                regionItem = this.serviceLocator.GetInstance(type);
                // Views that already carry a DataContext, or whose class name does not end in V,
                // are returned untouched.
                if (regionItem is FrameworkElement && regionItem.GetType().Name.EndsWith("V")
                    && (regionItem as FrameworkElement).DataContext == null)
                {
                    if (viewModelList.ContainsKey(type.FullName))
                    {
                        (regionItem as FrameworkElement).DataContext = this.serviceLocator.GetInstance(viewModelList[type.FullName]);
                    }
                    else
                    {
                        // The name is derived from the resolved object's runtime type, while the
                        // cache is keyed by the requested type.
                        var viewModelType = retrieveIfAnyViewModel(regionItem.GetType());
                        if (viewModelType != null)
                        {
                            viewModelList.Add(type.FullName, viewModelType);
                            (regionItem as FrameworkElement).DataContext = this.serviceLocator.GetInstance(viewModelList[type.FullName]);
                        }
                    }
                }
            }
            catch (ActivationException e)
            {
                // Resolution failures surface as InvalidOperationException, with the
                // ActivationException kept as the inner exception.
                throw new InvalidOperationException(
                    string.Format(CultureInfo.CurrentCulture, "Cannot create navigation target '{0}'.", type.FullName), e);
            }

            return regionItem;
        }
        /// <summary>
        /// Appends M to the full type name and looks that name up in the view's own assembly, so
        /// Grassland.Views.OrderV becomes Grassland.Views.OrderVM. Type.GetType returns null when
        /// no such type exists.
        /// </summary>
        private Type retrieveIfAnyViewModel(Type viewType)
        {
            string viewTypeName = viewType.FullName;
            viewTypeName += "M";
            string assemblyName = viewType.Assembly.FullName;
            string viewModelTypeAssemblyQualifiedName = String.Format(CultureInfo.InvariantCulture, "{0}, {1}", viewTypeName, assemblyName);
            return Type.GetType(viewModelTypeAssemblyQualifiedName);
        }
    }
}
