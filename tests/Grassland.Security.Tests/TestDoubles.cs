/*
 * Test doubles for the security tests: a role provider that fixes the roles of the authorization
 * tests' users, an in-memory role list that stands in for the role service, and local settings
 * whose NoAuthentication flag a test can set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Security;
using Grassland.Domain;
using Grassland.Foundation;
using Grassland.Foundation.DTO;

namespace Grassland.Security.Tests
{
    /// <summary>
    /// The roles of the authorization tests' users, configured as the role provider in App.config; other
    /// users' roles are kept by the project's provider on the test database.
    /// </summary>
    public class TestRoleProvider : GrasslandRoleProvider
    {
        /// <summary>
        /// eve maps to an empty array, meaning a known user with no roles. An unknown name instead
        /// falls through to the base provider.
        /// </summary>
        public static readonly Dictionary<string, string[]> UserRoles = new Dictionary<string, string[]>
        {
            { "ann", new[] { "Sales" } },
            { "bob", new[] { "Administrator" } },
            { "cid", new[] { "Guests" } },
            { "dan", new[] { "Stock" } },
            { "eve", new string[0] },
            { "fay", new[] { "Twice" } },
        };

        /// <summary>
        /// Users in the table get their fixed roles; everyone else is looked up by the base
        /// provider on the test database.
        /// </summary>
        public override string[] GetRolesForUser(string username) =>
            UserRoles.TryGetValue(username, out var roles) ? roles : base.GetRolesForUser(username);
    }

    /// <summary>The stored roles, as the role service returns them.</summary>
    public class RoleList : IServiceBase<Role>
    {
        /// <summary>
        /// Returned as is, duplicates included, so two roles with one name reach the provider.
        /// </summary>
        public List<Role> Roles = new List<Role>();
        public IEnumerable<Role> GetCollection(string query = null, string[] includes = null) => Roles;
        /// <summary>
        /// Only GetCollection is supported; every other member throws.
        /// </summary>
        public Role GetItemById(int? id, string[] includes = null) => throw new NotSupportedException();
        public Role GetItem(string id, string[] includes = null) => throw new NotSupportedException();
        public Role Submit(Role model) => throw new NotSupportedException();
        public IResultSet<Role> Query(QueryModel query) => throw new NotSupportedException();
        public void Delete(Role item) => throw new NotSupportedException();
    }

    public class LocalSettings : ILocalSettingsManager
    {
        /// <summary>
        /// The only flag the authorization tests set; the other members keep their defaults.
        /// </summary>
        public bool NoAuthentication { get; set; }
        public double WinLeft { get; set; }
        public double WinTop { get; set; }
        public double WinHeight { get; set; }
        public double WinWidth { get; set; }
        public int WinState { get; set; }
        public bool KeepLogIn { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public string ServerAddress { get; set; }
        public string Title { get; }
        public bool IsClient { get; }
        public bool IsServer { get; }
        public bool IsHideWhenMinimized { get; }
        public bool IsStandalone { get; }
        public bool IsSingleUser { get; }
        public bool ShowOnlineResource { get; }
        public string DataDirectoryPath { get; set; }
        public string Email { get; }
        public string CompanyName { get; }
        public string ProductCode { get; }
        public DateTime StartDate { get; set; }
        public string CurrentDataFolder { get; }
        /// <summary>
        /// Save and Reset do nothing, so no setting is ever persisted.
        /// </summary>
        public void Save() { }
        public void Reset() { }
    }
}
