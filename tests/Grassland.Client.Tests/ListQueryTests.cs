using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Prism.Regions;
using Xunit;

namespace Grassland.Client.Tests
{
    /// <summary>
    /// The list screens give the rows their query's AdditionalPredicate names, on the server install and,
    /// through the standard center, on the client.
    /// </summary>
    [Collection("Hosts")]
    public class ListQueryTests
    {
        private readonly Installs installs;

        public ListQueryTests(Installs installs)
        {
            this.installs = installs;
        }

        /// <summary>
        /// Work order requests: their list sets its archive mode before its refresh starts (the work order
        /// list sets it after, on a refresh already running).
        /// </summary>
        [Fact]
        public void OpenAndArchiveWorkOrderRequestLists_EachListOnlyItsOwnRequests()
        {
            var ids = installs.Server.Run(c => new[] { WorkOrderRequestStatus.Open, WorkOrderRequestStatus.Canceled }
                .Select(x => c.Resolve<IServiceBase<WorkOrderRequest>>().Submit(new WorkOrderRequest { CustomerName = "Northwind", Status = x }).Id).ToArray());

            foreach (var install in new[] { installs.Server, installs.Client })
            {
                var open = install.Run(c => Lists.WorkOrderRequests(c, "WorkOrderRequestListV"));
                var archive = install.Run(c => Lists.WorkOrderRequests(c, "WorkOrderRequestListV?Archive=true"));
                Assert.Contains(ids[0], open);
                Assert.DoesNotContain(ids[1], open);
                Assert.Contains(ids[1], archive);
                Assert.DoesNotContain(ids[0], archive);
            }
        }
    }

    /// <summary>What the jobs call in the install's domain.</summary>
    public static class Lists
    {
        /// <summary>
        /// The ids 026's WorkOrderRequestListVM lists when its screen is navigated to uri. Its constructor
        /// only lays out its grid's columns, WPF, absent under Mono: the list is built up by the container
        /// without it and given the paginator it makes.
        /// </summary>
        public static int[] WorkOrderRequests(IUnityContainer container, string uri)
        {
            var type = Type.GetType("Grassland.MRP.Applications.WorkOrderRequestListVM, Grassland.MRP.Applications", true);
            dynamic list = container.BuildUp(type, FormatterServices.GetUninitializedObject(type));
            list.Paginator = new Grassland.Applications.PaginationVM();
            list.OnNavigatedTo(new NavigationContext(null, new Uri(uri, UriKind.Relative)));
            for (var wait = 0; list.Items == null && wait < 600; wait++)
                Thread.Sleep(50);
            return ((IEnumerable<WorkOrderRequest>)list.Items).Select(x => x.Id).ToArray();
        }
    }
}
