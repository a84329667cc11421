/*
 * In-memory fakes that the MRP view model tests assign to the view models' service properties.
 * They cover a list-backed data service, stock units filtered by product, a security guard that
 * grants every right, and a way to build a work order search with only its Service set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.MRP.Applications;
using Microsoft.Practices.Prism;

namespace Grassland.MRP.Applications.Tests
{
    /// <summary>A data service kept in memory, found by Id.</summary>
    class Store<T> : List<T>, IServiceBase<T> where T : GrasslandEntity, IId, new()
    {
        public Store() { }
        public Store(IEnumerable<T> items) : base(items) { }
        /// <summary>
        /// Single throws unless exactly one stored item has the Id.
        /// </summary>
        public T GetItemById(int? id, params string[] includes) => this.Single(x => x.Id == id);
        public T GetItem(string id, params string[] includes) => GetItemById(int.Parse(id));
        /// <summary>
        /// Appends without assigning an Id or replacing anything, so resubmitting a record stores
        /// it twice.
        /// </summary>
        public T Submit(T model) { Add(model); return model; }
        /// <summary>
        /// Query always throws NotSupportedException.
        /// </summary>
        public IResultSet<T> Query(QueryModel query) => throw new NotSupportedException();
        public IEnumerable<T> GetCollection(string query = null, params string[] includes) => this;
        public void Delete(T item) => Remove(item);
    }

    /// <summary>Stock units in memory, filtered by the "productId" of the query the callers send.</summary>
    class Stock : List<StockUnit>, ICollectionService<StockUnit>
    {
        public IEnumerable<StockUnit> GetCollection(string query = null, params string[] includes) =>
            this.Where(x => x.ProductId.ToString() == new UriQuery(query)["productId"]);
        public void Delete(StockUnit item) => Remove(item);
    }

    /// <summary>A user granted every right.</summary>
    class Guard : IGrasslandSecurityGuard
    {
        /// <summary>
        /// Every rule is granted, so a disabled command reflects only the view model's own state.
        /// </summary>
        public bool Authorized(string rule) => true;
        public string CurrentUser => "planner";
        public void AddUserToRole(string username, string[] roles) { }
        public bool Authenticate(string username, string password) => true;
        public void ChangePassword(string username, string oldPassword, string newPassword) { }
        public bool CreateUser(string username, string password, string email = null) => true;
        public void Logout() { }
        public void ResetPassword(string username) { }
        public void UnblockUser(string username) { }
        public event Action UserChanged { add { } remove { } }
        public event Action UserLogOff { add { } remove { } }
        public event Action UserLogOn { add { } remove { } }
        public System.Security.Principal.IPrincipal UserPrincipal { get; set; }
        public bool ValidateUser(string username, string password) => true;
        public string Password { get; set; }
        public string[] GetRoles(string username) => new string[0];
    }

    static class Search
    {
        /// <summary>
        /// The work order search with only its Service: its constructor names WPF list views, which
        /// do not load under Mono.
        /// </summary>
        public static WorkOrderSearch WorkOrders(IServiceBase<Grassland.Enterprise.Domain.WorkOrder> service)
        {
            // GetUninitializedObject runs no constructor and no field initializers. Every member
            // except Service stays at its default.
            var search = (WorkOrderSearch)FormatterServices.GetUninitializedObject(typeof(WorkOrderSearch));
            search.Service = service;
            return search;
        }
    }
}
