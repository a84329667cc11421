/*
 * Test doubles for the view-model tests: an Order entity with a required name, an in-memory order
 * service that pages and searches, a variant whose save always throws, two synchronization
 * contexts (one keeps posted work unrun, one runs it inline) and Shell helpers. Shell.Container
 * installs a Unity-backed ServiceLocator with an ExtensionRegistry singleton, Interaction builds
 * an interaction service over an event aggregator, and Toasts gathers every published notification
 * into a list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading;
using Grassland.Applications;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Infrastructure.Interaction;
using GrasslandInfrastructure.Interaction;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.UnityExtensions;

namespace Grassland.Applications.Tests
{
    public class Order : GrasslandEntity, IId
    {
        public int Id { get; set; }

        [Required]
        public string Name { get; set; }
    }

    public class ResultSet : IResultSet<Order>
    {
        public int PageSize { get; set; }
        public int CurrentPage { get; set; }
        public int TotalItems { get; set; }
        public IEnumerable<Order> List { get; set; }
    }

    /// <summary>An in-memory order service: pages and searches Name as a data service would.</summary>
    public class OrderService : IServiceBase<Order>
    {
        public readonly List<Order> Orders = new List<Order>();
        public readonly List<QueryModel> Queries = new List<QueryModel>();

        public IResultSet<Order> Query(QueryModel query)
        {
            Queries.Add(query);
            // An empty or null search text matches every order; otherwise Name must contain it
            // with an ordinal, case-sensitive match.
            var found = Orders.Where(x => string.IsNullOrEmpty(query.SearchText) || x.Name.Contains(query.SearchText)).ToList();
            return new ResultSet
            {
                PageSize = query.PageSize,
                CurrentPage = query.CurrentPage,
                TotalItems = found.Count,
                List = found.Skip(query.CurrentPage * query.PageSize).Take(query.PageSize).ToList()
            };
        }

        public Order Submit(Order model)
        {
            // Ids run from the count, so the first order submitted gets Id 1.
            if (model.Id == 0) model.Id = Orders.Count + 1;
            Orders.Add(model);
            return model;
        }

        /// <summary>
        /// Single throws when no order, or more than one, has the id.
        /// </summary>
        public Order GetItem(string id, params string[] includes) => Orders.Single(x => x.Id.ToString() == id);
        public Order GetItemById(int? id, params string[] includes) => Orders.Single(x => x.Id == id);
        public IEnumerable<Order> GetCollection(string query = null, params string[] includes) => Orders;
        public void Delete(Order item) => Orders.Remove(item);
    }

    /// <summary>An order service whose store refuses every save.</summary>
    public class RefusingOrderService : OrderService, IServiceBase<Order>
    {
        /// <summary>
        /// Re-listing IServiceBase&lt;Order&gt; on this class makes interface calls reach this
        /// Submit rather than the hidden one in OrderService.
        /// </summary>
        public new Order Submit(Order model) => throw new InvalidOperationException("The store refused the order.");
    }

    /// <summary>A UI thread that never runs what is posted to it: keeps it.</summary>
    public class HeldContext : SynchronizationContext
    {
        public readonly List<object> Held = new List<object>();
        /// <summary>
        /// Locked because Post may be called from other threads; the callback is never run and only
        /// its state is kept.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state) { lock (Held) Held.Add(state); }
    }

    /// <summary>Runs posted continuations on the calling thread, as the UI thread would.</summary>
    public class InlineContext : SynchronizationContext
    {
        /// <summary>
        /// The callback runs synchronously on whichever thread posts it.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state) => d(state);
    }

    public static class Shell
    {
        /// <summary>The container the view models' ServiceLocator look-ups (the extension registry) use.</summary>
        public static UnityContainer Container()
        {
            var container = new UnityContainer();
            var locator = new UnityServiceLocatorAdapter(container);
            container.RegisterInstance<IServiceLocator>(locator);
            container.RegisterSingleton<ExtensionRegistry>();
            // Sets the global provider, replacing any provider an earlier test installed.
            ServiceLocator.SetLocatorProvider(() => locator);
            return container;
        }

        public static GrasslandInteractionService Interaction(EventAggregator events) =>
            new GrasslandInteractionService { EventAggregator = events };

        public static List<ToastNotification> Toasts(EventAggregator events)
        {
            var toasts = new List<ToastNotification>();
            // Each published notification is cast to ToastNotification, so any other type fails
            // the cast.
            events.GetEvent<ShowNotificationEvent>().Subscribe(n => toasts.Add((ToastNotification)n), keepSubscriberReferenceAlive: true);
            return toasts;
        }
    }
}
