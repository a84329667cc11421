/*
 * End-to-end tests that host the Grassland WCF services over net.tcp on loopback and call them
 * through a client channel. The helper open picks a free port, opens a UnityServiceHost with the
 * test's container, and builds a ChannelFactory whose serializers also get each operation's known
 * types. Client holds the host and the factory so that one Dispose shuts down both. NoteService
 * and Guard are in-memory implementations registered in the container. The center dispatches each
 * call, by the assembly-qualified type name it receives, to the IServiceBase<T> registered for
 * that type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Description;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Xunit;

namespace Grassland.Host.Tests
{
    /// <summary>
    /// IsReference = true makes DataContractSerializer write reference ids, so shared or cyclic
    /// references in an entity graph keep their identity across the wire.
    /// </summary>
    [DataContract(IsReference = true)]
    public class HostNote : GrasslandEntity
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Text { get; set; }
    }

    public class HostTests
    {
        [Fact]
        public void TheCenterServesTheContainersServiceOfTheNamedType()
        {
            var container = new UnityContainer();
            var notes = new NoteService();
            container.RegisterInstance<IServiceBase<HostNote>>(notes);

            using (var client = open<GrasslandCenter, IGrasslandCenter>(container))
            {
                // Every center call passes this name, which selects the registered
                // IServiceBase<HostNote>.
                var type = typeof(HostNote).AssemblyQualifiedName;

                var saved = (HostNote)client.Channel.Submit(type, new HostNote { Text = "first" });
                client.Channel.Submit(type, new HostNote { Text = "second" });

                // NoteService numbers notes from its count plus one, so the first submitted note
                // comes back with Id 1 and the second gets 2.
                Assert.Equal(1, saved.Id);
                Assert.Equal("first", ((HostNote)client.Channel.GetItemById(type, 1, null)).Text);
                // GetItem sends the id as text; NoteService parses "2" and looks it up by number.
                Assert.Equal("second", ((HostNote)client.Channel.GetItem(type, "2", null)).Text);

                // Only "second" contains the substring "sec", so the page holds exactly one note.
                var page = client.Channel.Query(type, new QueryModel { SearchText = "sec" });
                Assert.Equal(1, page.TotalItems);
                Assert.Equal("second", page.List.Cast<HostNote>().Single().Text);

                // saved is a deserialized copy, not the stored object, so Delete has to match on
                // Id.
                client.Channel.Delete(type, saved);
                Assert.Equal(new[] { "second" }, client.Channel.GetCollection(type, null, null).Cast<HostNote>().Select(x => x.Text));
            }
        }

        [Fact]
        public void TheSecurityCenterChecksCredentialsWithoutSigningTheServerIn()
        {
            var container = new UnityContainer();
            var guard = new Guard();
            container.RegisterInstance<IGrasslandSecurityGuard>(guard);

            using (var client = open<SecurityCenter, IGrasslandSecurityCenter>(container))
            {
                // The server's guard accepts only alice/secret, so the wrong password returns
                // false.
                Assert.True(client.Channel.Authenticate("alice", "secret"));
                Assert.False(client.Channel.Authenticate("alice", "wrong"));
                Assert.Equal(new[] { "Sales" }, client.Channel.GetRoles("alice"));
            }

            // The guard still reports "server" after a successful check, so the security center
            // validated the credentials without calling the guard's Authenticate, which would have
            // set CurrentUser to alice.
            Assert.Equal("server", guard.CurrentUser);
        }

        private static Client<TContract> open<TService, TContract>(IUnityContainer container)
        {
            // Binding to port 0 makes the OS pick a free port; the listener is stopped right away
            // so the service host can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            // The path ends in the service type's name, so each service gets its own address.
            var address = new Uri("net.tcp://127.0.0.1:" + port + "/" + typeof(TService).Name);
            var host = new UnityServiceHost(typeof(TService)) { Container = container };
            // Both host and client use NetTcpBinding with SecurityMode.None; the two sides'
            // bindings must match for the channel to connect.
            host.AddServiceEndpoint(typeof(TContract), new NetTcpBinding(SecurityMode.None), address);
            host.Open();

            var factory = new ChannelFactory<TContract>(new NetTcpBinding(SecurityMode.None), new EndpointAddress(address));
            // Mono's client formatter drops [ServiceKnownType] types on synchronous operations
            // (the host hands them on itself).
            foreach (var operation in factory.Endpoint.Contract.Operations.Where(x => x.KnownTypes.Any()))
            {
                // The stock serializer behavior is replaced by KnownTypesBehavior, but only on
                // operations that declare known types.
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesBehavior(operation));
            }
            return new Client<TContract>(host, factory);
        }

        /// <summary>
        /// Builds each serializer through the base behavior, with the operation's declared
        /// KnownTypes appended to the list it is given, so the client can read derived types such
        /// as HostNote.
        /// </summary>
        private class KnownTypesBehavior : DataContractSerializerOperationBehavior
        {
            private readonly OperationDescription operation;

            public KnownTypesBehavior(OperationDescription operation) : base(operation)
            {
                this.operation = operation;
            }

            public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
            {
                return base.CreateSerializer(type, name, ns, knownTypes.Concat(this.operation.KnownTypes).ToList());
            }
        }

        /// <summary>
        /// Pairs a client channel with the host that serves it, so a test's using block disposes
        /// both.
        /// </summary>
        private class Client<TContract> : IDisposable
        {
            private readonly ServiceHost host;
            private readonly ChannelFactory<TContract> factory;

            public Client(ServiceHost host, ChannelFactory<TContract> factory)
            {
                this.host = host;
                this.factory = factory;
                // One channel is created per Client and used for every call in the test.
                this.Channel = factory.CreateChannel();
            }

            public TContract Channel { get; private set; }

            public void Dispose()
            {
                // The factory is aborted rather than closed, which drops the client without a
                // closing exchange; the host is closed afterwards.
                this.factory.Abort();
                this.host.Close();
            }
        }

        /// <summary>
        /// Notes kept in memory; Submit numbers a new note, Query matches the search text.
        /// </summary>
        private class NoteService : IServiceBase<HostNote>
        {
            private readonly List<HostNote> notes = new List<HostNote>();

            /// <summary>
            /// Returns null for an unknown id, and a null id matches no note.
            /// </summary>
            public HostNote GetItemById(int? id, string[] includes = null) => this.notes.SingleOrDefault(x => x.Id == id);

            /// <summary>
            /// int.Parse throws on text that is not a number.
            /// </summary>
            public HostNote GetItem(string id, string[] includes = null) => this.GetItemById(int.Parse(id));

            /// <summary>
            /// Returns a copy of the list, so later submits or deletes do not change a collection
            /// already handed out.
            /// </summary>
            public IEnumerable<HostNote> GetCollection(string query = null, string[] includes = null) => this.notes.ToList();

            public HostNote Submit(HostNote model)
            {
                model.Id = this.notes.Count + 1;
                this.notes.Add(model);
                return model;
            }

            public IResultSet<HostNote> Query(QueryModel query)
            {
                // string.Contains is case-sensitive, so "Sec" would not match "second".
                var list = this.notes.Where(x => x.Text.Contains(query.SearchText)).ToList();
                return new ResultSet<HostNote> { List = list, TotalItems = list.Count };
            }

            public void Delete(HostNote item) => this.notes.RemoveAll(x => x.Id == item.Id);
        }

        private class Guard : IGrasslandSecurityGuard
        {
            /// <summary>
            /// Starts as "server"; only the guard's own Authenticate changes it.
            /// </summary>
            public string CurrentUser { get; private set; } = "server";

            public bool ValidateUser(string username, string password) => username == "alice" && password == "secret";

            public bool Authenticate(string username, string password)
            {
                if (!this.ValidateUser(username, password)) return false;
                this.CurrentUser = username;
                return true;
            }

            /// <summary>
            /// Unknown users get an empty array rather than null.
            /// </summary>
            public string[] GetRoles(string username) => username == "alice" ? new[] { "Sales" } : new string[0];

            /// <summary>
            /// Members outside credential and role checks throw NotSupportedException, so a call
            /// that reaches one fails.
            /// </summary>
            public void AddUserToRole(string username, string[] roles) => throw new NotSupportedException();
            public bool Authorized(string rule) => throw new NotSupportedException();
            public void ChangePassword(string username, string oldPassword, string newPassword) => throw new NotSupportedException();
            public bool CreateUser(string username, string password, string email = null) => throw new NotSupportedException();
            public void Logout() => throw new NotSupportedException();
            public void ResetPassword(string username) => throw new NotSupportedException();
            public void UnblockUser(string username) => throw new NotSupportedException();
            /// <summary>
            /// The event accessors are empty, so subscribers are dropped and no event is ever
            /// raised.
            /// </summary>
            public event Action UserChanged { add { } remove { } }
            public event Action UserLogOff { add { } remove { } }
            public event Action UserLogOn { add { } remove { } }
            public IPrincipal UserPrincipal { get; set; }
            public string Password { get; set; }
        }
    }
}
