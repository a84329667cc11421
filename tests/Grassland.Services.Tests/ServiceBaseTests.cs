/*
 * Drives the generic ServiceBase through a Unity container whose data context, licence manager and
 * user are in-memory fakes, then asserts on what the fake context recorded. xUnit builds a new
 * class instance per test, so each test starts with a fresh context holding one document control,
 * a licence that passes and the user alice. Submit and Delete are checked through the Applied list
 * and the Saves count; the support test adds a mail sink that collects what is sent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Grassland.Domain;
using Grassland.Foundation;
using Grassland.Foundation.MailServices;
using Xunit;

namespace Grassland.Services.Tests
{
    /// <summary>
    /// Its type name matches the DocumentTypeName of the control seeded in the constructor, whose
    /// formats the numbering asserts expect.
    /// </summary>
    public class TestOrder : GrasslandDocumentable
    {
    }

    public class ServiceBaseTests
    {
        private readonly MemoryContext context = new MemoryContext();
        private readonly Licence licence = new Licence();
        private readonly UnityContainer container = new UnityContainer();

        public ServiceBaseTests()
        {
            // The same context is registered unnamed and as Data, so either lookup reads from and
            // records into one instance.
            this.container.RegisterInstance<IGrasslandDataContext>(this.context)
                .RegisterInstance<IGrasslandDataContext>("Data", this.context)
                .RegisterInstance<ILicenseManager>(this.licence)
                .RegisterInstance<IGrasslandAuthenticationManager>(new User())
                .RegisterType(typeof(IServiceBase<>), typeof(ServiceBase<>));
            // Serial 41 with format ORD {0:D4} makes the first submit expect ORD 0042 and the
            // serial raised to 42; a later revision appends -01 from -{0:D2}.
            this.context.Items.Add(new DocumentControl { DocumentTypeName = "TestOrder", DocumentIdFormat = "ORD {0:D4}", RevisionFormat = "-{0:D2}", Serial = 41 });
        }

        [Fact]
        public void SubmitStampsTheAuditNumbersANewDocumentAndSavesIt()
        {
            var orders = this.container.Resolve<IServiceBase<TestOrder>>();

            var order = orders.Submit(new TestOrder());

            Assert.Equal("alice", order.Audit.CreatedBy);
            Assert.Equal("ORD 0042", order.DocumentId);
            Assert.Equal(42, this.context.Items.OfType<DocumentControl>().Single().Serial);
            Assert.Same(order, this.context.Applied.Last());

            order.Document.UpdateRevision = true;
            orders.Submit(order);
            Assert.Equal("ORD 0042-01", order.DocumentId);
            // Two Submit calls are expected to call Save three times in all.
            Assert.Equal(3, this.context.Saves);
        }

        [Fact]
        public void DeletingAnAuditableRecordOnlyFlagsIt()
        {
            var order = new TestOrder { Id = 7 };

            this.container.Resolve<IServiceBase<TestOrder>>().Delete(order);

            Assert.True(order.Audit.Deleted);
            Assert.NotEqual(GrasslandEntityState.Deleted, order.EntityHandler.State);
            Assert.Same(order, this.context.Applied.Single());
            Assert.Equal(1, this.context.Saves);
        }

        [Fact]
        public void AFailedLicenceRecheckStopsTheCall()
        {
            // Validate always throws InvalidOperationException, the exception both calls below are
            // expected to raise once rechecking is on.
            this.licence.Rechecking = true;
            var orders = this.container.Resolve<IServiceBase<TestOrder>>();

            Assert.Throws<InvalidOperationException>(() => orders.Submit(new TestOrder()));
            Assert.Throws<InvalidOperationException>(() => orders.GetCollection());
            Assert.Empty(this.context.Applied);
        }

        [Fact]
        public void ASupportRequestIsSentWhileTheLoggerHoldsTheErrorLog()
        {
            var mails = new Mails();
            this.container.RegisterInstance<IEmailGrasslandService>(mails);
            try
            {
                // FileShare.None keeps error.log locked against any other open while Submit runs.
                using (new FileStream("error.log", FileMode.Create, FileAccess.Write, FileShare.None))
                    this.container.Resolve<GrasslandSupportService>().Submit("It stopped", "Help");
            }
            finally
            {
                // Runs whether or not Submit throws; File.Delete does nothing when a file is
                // absent.
                File.Delete("error.log");
                File.Delete("error.txt");
            }

            Assert.Equal("Help", Assert.Single(mails).Subject);
        }

        private class Mails : List<GrasslandEmail>, IEmailGrasslandService
        {
            public void SendEmail(GrasslandEmail mail) => this.Add(mail);
            /// <summary>
            /// Send throws, so the test fails if the support service takes that path instead of
            /// SendEmail.
            /// </summary>
            public void Send(string subject, string content, string desinationEmailAddress, List<Tuple<string, byte[]>> attachments) => throw new NotSupportedException();
        }

        /// <summary>
        /// Records what the service applies and saves; queries read the records it holds.
        /// </summary>
        private class MemoryContext : IGrasslandDataContext
        {
            public List<object> Items { get; } = new List<object>();
            public List<object> Applied { get; } = new List<object>();
            public int Saves { get; private set; }

            /// <summary>
            /// The dynamic argument is cast to object so List.Add binds statically instead of at
            /// run time.
            /// </summary>
            public void ApplyChanges(dynamic item) => this.Applied.Add((object)item);

            public void Save() => this.Saves++;

            /// <summary>
            /// The query string is ignored: every query returns the held items of type T, so
            /// DocumentControl queries find the control seeded in the constructor.
            /// </summary>
            public IQueryable<T> CreateQuery<T>(string queryString) => this.Items.OfType<T>().AsQueryable();

            public void Dispose() { }
        }

        private class Licence : ILicenseManager
        {
            /// <summary>
            /// Only Validate throws; Rechecking, false by default, is what the licence test turns
            /// on.
            /// </summary>
            public bool Rechecking { get; set; }
            public void Validate() => throw new InvalidOperationException("The licence is not valid.");
            public LicenseValidationResult CheckLicense(bool reload = false) => throw new NotSupportedException();
            public string GetFeatures(string key) => null;
        }

        private class User : IGrasslandAuthenticationManager
        {
            /// <summary>
            /// The name the submit test expects in Audit.CreatedBy.
            /// </summary>
            public string CurrentUser => "alice";
        }
    }
}
