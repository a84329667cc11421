/*
 * List view model for sales bills whose base query is chosen from navigation parameters: today,
 * yesterday, or no date limit. The query is narrowed to the current branch when branch support and
 * separate sales bills are both enabled in EnterpriseConfiguration. The query is built before the
 * base navigation handling runs. Selecting a bill in View mode shows the RetailSalesActionV menu,
 * which is removed on navigating away.
 */
using Grassland.Applications;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Enterprise.Domain;
using Grassland.POSDevice;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System;
using System.ComponentModel;
using ObsaLin.Common;
using Grassland.Enterprise.Common;

namespace ObsaLin.Applications
{
    public class SalesVM : GrasslandCollectionVM<SalesBill>
    {
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        [Dependency]
        public IUnityContainer Container { get; set; }

        public SalesVM(IEventAggregator eventService)
            : base(eventService)
        {
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // With a null context, query keeps its previous value and only the base handling runs.
            if (navigationContext != null)
            {
                // today is checked first, so it wins if both parameters are present; its range
                // runs from midnight today to midnight tomorrow, formatted to the minute.
                if (navigationContext.Parameters["today"] != null)
                {
                    query = string.Format("it.Audit.CreatedDate BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}'", DateTime.Today, DateTime.Today.AddDays(1));
                }
                else if (navigationContext.Parameters["yesterday"] != null)
                {
                    // Runs from midnight yesterday to midnight today.
                    query = string.Format("it.Audit.CreatedDate BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}'", DateTime.Today.AddDays(-1), DateTime.Today);
                }
                else
                {
                    // With no day parameter there is no date condition.
                    query = null;
                }

                if (ConfigurationManager
                    .Set<EnterpriseConfiguration>()
                    .Get<bool>(x => x.Branch.Enable))
                {
                    if (ConfigurationManager
                        .Set<EnterpriseConfiguration>()
                        .Get<bool>(x => x.Branch.SeparateSalesBill))
                    {
                        // Example: with today and CurrentBranchId 3, the query ends in AND
                        // it.BranchId = 3; with no day parameter, it is just it.BranchId = 3.
                        var currentBranch = ConfigurationManager
                        .Set<EnterpriseConfiguration>()
                        .Get<int>(x => x.Branch.CurrentBranchId);
                        // Appended with AND only when a preceding condition exists.
                        var branchFilter = string.Format("it.BranchId = {0}", currentBranch);
                        query = string.IsNullOrEmpty(query) ? branchFilter : query + " AND " + branchFilter;
                    }
                }


            }

            base.OnNavigatedTo(navigationContext);
        }
        protected override void SelectItem(SalesBill item)
        {
            base.SelectItem(item);

            if (item != null && Mode == DisplayMode.View)
            {
                var query = new UriQuery();
                query.Add("id", item.Id.ToString());
                NavigationService.RequestContextualMenu(typeof(RetailSalesActionV), query);
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            NavigationService.RemoveContextualMenu(typeof(RetailSalesActionV));
        }
    }
}
