/*
 * Runs WCF hosts on the loopback interface and drives the client-side classes against them. host
 * opens a UnityServiceHost for a service type on a free port and writes that address into the
 * shared local settings. The standard client, the client security guard and the authorization
 * provider are built from those settings afterwards. The standard client test serves an in-memory
 * note service through GrasslandCenter, and the security tests serve SecurityCenter with a fixed
 * Guard and one stored Sales role. Each host is disposed at the end of its using block, so every
 * test opens and closes its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Security.Principal;
using System.ServiceModel;
using Grassland.Business;
using Grassland.Domain;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Host;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Microsoft.Practices.Prism.Events;
using Xunit;

namespace Grassland.Client.Tests
{
    /// <summary>
    /// IsReference keeps object identity when the note is serialized across the channel.
    /// </summary>
    [DataContract(IsReference = true)]
    public class ClientNote : GrasslandEntity
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Text { get; set; }
    }

    // One class: the tests share the settings' ServerAddress, so they run one after another; and apart
    // from the installs' hosts (InstallTests).
    [Collection("Hosts")]
    public class ClientTests
    {
        /// <summary>
        /// Real local settings; host overwrites ServerAddress, and each test builds its client,
        /// guard or provider only after opening its host.
        /// </summary>
        private readonly GrasslandLocalSettingsManager settings = new GrasslandLocalSettingsManager();

        [Fact]
        public void The_standard_client_round_trips_entities_through_the_center()
        {
            // The center resolves IServiceBase<ClientNote> from this container, so the client's
            // calls land in NoteService.
            var container = new UnityContainer();
            container.RegisterInstance<IServiceBase<ClientNote>>(new NoteService());
            var guard = new Guard();
            var events = new EventAggregator();

            using (host<GrasslandCenter, IGrasslandCenter>(container))
            {
                var client = new GrasslandStandardClient<ClientNote, IGrasslandStandardCenterChannel>(guard, settings, events)
                {
                    ExceptionManager = new ExceptionManager()
                };

                // NoteService numbers notes from 1, so the first submit returns Id 1 and the
                // second gets Id 2.
                var saved = client.Submit(new ClientNote { Text = "first" });
                client.Submit(new ClientNote { Text = "second" });

                Assert.Equal(1, saved.Id);
                Assert.Equal("first", client.GetItemById(1).Text);
                Assert.Equal("second", client.GetItem("2").Text);
                // Only "second" contains "sec", so the page holds one item.
                var page = client.Query(new QueryModel { SearchText = "sec" });
                Assert.Equal(1, page.TotalItems);
                Assert.Equal("second", page.List.Single().Text);

                // Deletes by Id on the server, leaving only the second note.
                client.Delete(saved);
                Assert.Equal(new[] { "second" }, client.GetCollection().Select(x => x.Text));

                // The service's failure reaches the caller through the default policy (rethrow).
                Assert.Throws<FaultException>(() => client.GetItem("not a number"));

                // A user change rebuilds the channel with the guard's new credentials.
                guard.Authenticate("alice", "secret");
                events.GetEvent<UserChangeEvent>().Publish("alice");
                Assert.Equal("alice", client.ChannelFactory.Credentials.UserName.UserName);
                // The binding uses SecurityMode.None, so the server does not check these
                // credentials; this call only shows that the rebuilt channel still works.
                Assert.Equal("second", client.GetItemById(2).Text);
            }
        }

        [Fact]
        public void The_client_guard_logs_in_through_the_security_center_and_refuses_a_bad_password()
        {
            using (host<SecurityCenter, IGrasslandSecurityCenter>(securityContainer()))
            {
                // The guard and its provider both reach SecurityCenter at the address host has
                // just written.
                var guard = new GrasslandClientSecurityGuard(settings) { AuthorizationProvider = new GrasslandClientAuthorizationProvider(settings) };
                var logons = 0;
                // Counts UserLogOn so the test can see the event is raised only on a successful
                // login.
                guard.UserLogOn += () => logons++;

                // A refused login leaves CurrentUser empty, grants nothing and raises no event.
                Assert.False(guard.Authenticate("alice", "wrong"));
                Assert.Equal(string.Empty, guard.CurrentUser);
                Assert.False(guard.Authorized("Invoice.Edit"));
                Assert.Equal(0, logons);

                Assert.True(guard.Authenticate("alice", "secret"));
                Assert.Equal("alice", guard.CurrentUser);
                // The role comes from the server Guard's GetRoles, and Invoice.Edit is then
                // allowed through the Sales role's stored rights.
                Assert.True(guard.UserPrincipal.IsInRole("Sales"));
                Assert.True(guard.Authorized("Invoice.Edit"));
                Assert.Equal(1, logons);
            }
        }

        [Fact]
        public void The_authorization_provider_grants_by_the_roles_rights()
        {
            using (host<SecurityCenter, IGrasslandSecurityCenter>(securityContainer()))
            {
                var provider = new GrasslandClientAuthorizationProvider(settings);
                var alice = new GenericPrincipal(new GenericIdentity("alice"), new string[0]);

                // Rights come from the Sales role record: Edit is true, Delete is false.
                Assert.True(provider.Authorize(alice, "Invoice.Edit"));
                Assert.False(provider.Authorize(alice, "Invoice.Delete"));
                // root's only role is Administrator, which has no stored Role, yet it is granted
                // the right Sales is denied.
                Assert.True(provider.Authorize(new GenericPrincipal(new GenericIdentity("root"), new string[0]), "Invoice.Delete"));
                // An empty user name gets no rights.
                Assert.False(provider.Authorize(new GenericPrincipal(new GenericIdentity(""), new string[0]), "Invoice.Edit"));
            }
        }

        private static IUnityContainer securityContainer()
        {
            // Rights keyed by rule name; true grants and false denies.
            var authorization = new RoleAuthorization { Rights = new Dictionary<string, bool> { { "Invoice.Edit", true }, { "Invoice.Delete", false } } };
            // As a stored record: the rights travel in the serialized extension.
            authorization.Dynamic.Serialize();
            var container = new UnityContainer();
            container.RegisterInstance<IGrasslandSecurityGuard>(new Guard());
            // The only role the security center can list; RoleService answers GetCollection and
            // throws on everything else.
            container.RegisterInstance<IServiceBase<Role>>(new RoleService(new Role { Name = "Sales", Authorization = authorization }));
            return container;
        }

        /// <summary>
        /// Serves TService on a free port of 127.0.0.1 and points the settings' ServerAddress at it.
        /// </summary>
        private IDisposable host<TService, TContract>(IUnityContainer container)
        {
            // Port 0 makes the system choose a free port, and the listener is stopped at once so
            // the host can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            settings.ServerAddress = "127.0.0.1:" + port;
            var host = new UnityServiceHost(typeof(TService)) { Container = container };
            host.AddServiceEndpoint(typeof(TContract), new NetTcpBinding(SecurityMode.None), "net.tcp://127.0.0.1:" + port + "/" + typeof(TService).Name);
            host.Open();
            // Returned as IDisposable so the caller's using block closes the host.
            return host;
        }

        private class NoteService : IServiceBase<ClientNote>
        {
            private readonly List<ClientNote> notes = new List<ClientNote>();

            public ClientNote GetItemById(int? id, string[] includes = null) => notes.SingleOrDefault(x => x.Id == id);

            /// <summary>
            /// int.Parse throws FormatException for a non-number, which the standard client test
            /// uses to cause a fault.
            /// </summary>
            public ClientNote GetItem(string id, string[] includes = null) => GetItemById(int.Parse(id));

            public IEnumerable<ClientNote> GetCollection(string query = null, string[] includes = null) => notes.ToList();

            public ClientNote Submit(ClientNote model)
            {
                model.Id = notes.Count + 1;
                notes.Add(model);
                return model;
            }

            public IResultSet<ClientNote> Query(QueryModel query)
            {
                // string.Contains is ordinal and case-sensitive.
                var list = notes.Where(x => x.Text.Contains(query.SearchText)).ToList();
                return new ResultSet<ClientNote> { List = list, TotalItems = list.Count };
            }

            public void Delete(ClientNote item) => notes.RemoveAll(x => x.Id == item.Id);
        }

        private class RoleService : IServiceBase<Role>
        {
            private readonly Role[] roles;

            /// <summary>
            /// Keeps the roles as given, and GetCollection returns them whatever query is passed.
            /// </summary>
            public RoleService(params Role[] roles) => this.roles = roles;

            public IEnumerable<Role> GetCollection(string query = null, string[] includes = null) => roles;

            public Role GetItemById(int? id, string[] includes = null) => throw new NotSupportedException();
            public Role GetItem(string id, string[] includes = null) => throw new NotSupportedException();
            public Role Submit(Role model) => throw new NotSupportedException();
            public IResultSet<Role> Query(QueryModel query) => throw new NotSupportedException();
            public void Delete(Role item) => throw new NotSupportedException();
        }

        /// <summary>
        /// alice/secret in role Sales; root in role Administrator.
        /// </summary>
        private class Guard : IGrasslandSecurityGuard
        {
            public string CurrentUser { get; private set; } = string.Empty;

            public string Password { get; set; }

            /// <summary>
            /// The only accepted credentials; root appears only in GetRoles and cannot log in.
            /// </summary>
            public bool ValidateUser(string username, string password) => username == "alice" && password == "secret";

            public bool Authenticate(string username, string password)
            {
                // CurrentUser and Password change only on success.
                if (!ValidateUser(username, password)) return false;
                CurrentUser = username;
                Password = password;
                return true;
            }

            public string[] GetRoles(string username) => username == "alice" ? new[] { "Sales" } : username == "root" ? new[] { "Administrator" } : new string[0];

            public void AddUserToRole(string username, string[] roles) => throw new NotSupportedException();
            public bool Authorized(string rule) => throw new NotSupportedException();
            public void ChangePassword(string username, string oldPassword, string newPassword) => throw new NotSupportedException();
            public bool CreateUser(string username, string password, string email = null) => throw new NotSupportedException();
            public void Logout() => throw new NotSupportedException();
            public void ResetPassword(string username) => throw new NotSupportedException();
            public void UnblockUser(string username) => throw new NotSupportedException();
            /// <summary>
            /// Empty accessors: handlers attached to this guard are never called.
            /// </summary>
            public event Action UserChanged { add { } remove { } }
            public event Action UserLogOff { add { } remove { } }
            public event Action UserLogOn { add { } remove { } }
            public IPrincipal UserPrincipal { get; set; }
        }
    }
}
