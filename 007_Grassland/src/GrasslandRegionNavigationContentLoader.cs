using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.UnityExtensions;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Globalization;

namespace Grassland
{
    /// <summary>
    /// Uses type names as contracts for navigation rather than the registered names
    /// </summary>
    public class GrasslandRegionNavigationContentLoader : IRegionNavigationContentLoader
    {
        private readonly IServiceLocator serviceLocator;
        /// <summary>
        /// Maps a contract to the view-model type found for it. Only successful lookups are stored,
        /// so a contract without a view model repeats the lookup on every creation.
        /// </summary>
        Dictionary<string, Type> viewModelList = new Dictionary<string, Type>();

        public GrasslandRegionNavigationContentLoader(IServiceLocator serviceLocator)
        {
            this.serviceLocator = serviceLocator;
        }

        /// <summary>
        /// Loads the content for a candidate navigation contract within a region.
        /// </summary>
        /// <param name="region">The region that holds the views and where the new view must be placed.</param>
        /// <param name="navigationContext">The context that contains the candidate navigation contract.</param>
        /// <returns>The view instance that was discovered or created for the candidate navigation contract.</returns>
        public object LoadContent(IRegion region, NavigationContext navigationContext)
        {
            if (region == null) throw new ArgumentNullException("region");
            if (navigationContext == null) throw new ArgumentNullException("navigationContext");

            // The contract is the URI path with every leading slash removed, so "/OrderV" and
            // "OrderV" both name the view type OrderV.
            var candidateTargetContract = GetContractFromNavigationContext(navigationContext);
            var regionItems = GetCandidatesFromRegion(region, candidateTargetContract);
            // A view is accepted unless it or its DataContext implements INavigationAware and
            // declines. The view is asked first, then its DataContext.
            var acceptingCandidates = regionItems.Where(v =>
            {
                var navigationAware = v as INavigationAware;
                if (navigationAware != null && !navigationAware.IsNavigationTarget(navigationContext))
                {
                    return false;
                }

                var frameworkElement = v as FrameworkElement;
                if (frameworkElement == null)
                {
                    return true;
                }

                navigationAware = frameworkElement.DataContext as INavigationAware;
                return navigationAware == null || navigationAware.IsNavigationTarget(navigationContext);
            });

            // The first accepting view already in the region is reused. A new one is created only
            // when none accepts.
            var item = acceptingCandidates.FirstOrDefault();
            if (item != null)
            {
                return item;
            }

            item = CreateNewRegionItem(candidateTargetContract);
            // Adding the new view to the region lets the next navigation with the same contract
            // find it as a candidate instead of creating another.
            region.Add(item);
            return item;
        }
        #region Helpers
        /// <summary>
        /// By convention, the view model is the view's full type name plus "M" in the same
        /// assembly, so App.OrderV pairs with App.OrderVM. The result is null when no such type
        /// exists.
        /// </summary>
        Type retrieveIfAnyViewModel(Type viewType)
        {
            string viewTypeName = viewType.FullName;
            viewTypeName += "M";
            string assemblyName = viewType.Assembly.FullName;
            string viewModelTypeAssemblyQualifiedName = String.Format(CultureInfo.InvariantCulture, "{0}, {1}", viewTypeName, assemblyName);
            return Type.GetType(viewModelTypeAssemblyQualifiedName);
        }
        #endregion
        /// <summary>
        /// Create the new item that will be used in the region.
        /// </summary>
        /// <param name="candidateTargetContract">The candidate target contract.</param>
        /// <returns>The new view instance.</returns>
        protected virtual object CreateNewRegionItem(string candidateTargetContract)
        {
            object newRegionItem;
            try
            {
                newRegionItem = this.serviceLocator.GetInstance<object>(candidateTargetContract);
                // Only FrameworkElements whose type name ends in "V" and whose DataContext is
                // still null get a view model. An existing DataContext is left as it is.
                if (newRegionItem is FrameworkElement && newRegionItem.GetType().Name.EndsWith("V")
                    && (newRegionItem as FrameworkElement).DataContext == null)
                {
                    if (viewModelList.ContainsKey(candidateTargetContract))
                    {
                        (newRegionItem as FrameworkElement).DataContext = this.serviceLocator.GetInstance(viewModelList[candidateTargetContract]);
                    }
                    else
                    {
                        var viewModelType = retrieveIfAnyViewModel(newRegionItem.GetType());
                        if (viewModelType != null)
                        {
                            viewModelList.Add(candidateTargetContract, viewModelType);
                            (newRegionItem as FrameworkElement).DataContext = this.serviceLocator.GetInstance(viewModelList[candidateTargetContract]);
                        }
                    }
                }
            }
            catch (ActivationException e)
            {
                throw new InvalidOperationException(
                    string.Format(CultureInfo.CurrentCulture, "Cannot create navigation target '{0}'.", candidateTargetContract), e);
            }

            return newRegionItem;
        }

        /// <summary>
        /// Gets the target region contract from the navigation context. This defaults to the last
        /// segment of the URI, but can be overridden to apply different policies.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        /// <returns>The candidate target contract.</returns>
        protected virtual string GetContractFromNavigationContext(NavigationContext navigationContext)
        {
            if (navigationContext == null) throw new ArgumentNullException("navigationContext");
            var candidateTargetContract = UriParsingHelper.GetAbsolutePath(navigationContext.Uri);
            candidateTargetContract = candidateTargetContract.TrimStart('/');
            return candidateTargetContract;
        }

        /// <summary>
        /// Returns the set of candidate target views from the region for the navigation. This method can be overridden to have a
        /// different strategy for selecting candidates from the region. This class requires that the views have been already 
        /// created and added to the region. To do this you can use the constructor injection pattern
        /// </summary>
        /// <param name="region">The region to get the candidates from.</param>
        /// <param name="candidateNavigationContract">The candidate navigation contract.</param>
        /// <returns>The set of candidate target objects from the view.</returns>
        protected virtual IEnumerable<object> GetCandidatesFromRegion(IRegion region, string candidateNavigationContract)
        {
            if (region == null) throw new ArgumentNullException("region");

            // Matches on the short or the full type name with ordinal, case-sensitive comparison,
            // so "orderv" never matches OrderV.
            return region.Views.Where(v => string.Equals(v.GetType().Name, candidateNavigationContract, StringComparison.Ordinal) ||
                                           string.Equals(v.GetType().FullName, candidateNavigationContract, StringComparison.Ordinal));
        }
    }
}
