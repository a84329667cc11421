/*
 * Tests InvoiceDocumentGenerator on in-memory stores instead of a database. Each IServiceBase<T>
 * resolves to a single Store<T> for the container's lifetime, so records put in with Add are
 * exactly what the generator reads back. The constructor fixes the culture to en-US so currency
 * text is predictable. It also creates settings on their own separate store and adds an invoice
 * document control with serial 41 and a .docx template. The tests read the generator's output as
 * named data sets through Set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Grassland.Business;
using Grassland.Domain;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Xunit;

namespace ObsaLin.Common.Tests
{
    public class InvoiceDocumentGeneratorTests
    {
        /// <summary>The data services in the tests: records kept in memory, found by Id.</summary>
        class Store<T> : List<T>, IServiceBase<T> where T : GrasslandEntity, new()
        {
            /// <summary>
            /// Matches on Id through IId. Submit never assigns Ids, so tests set them on the
            /// records themselves.
            /// </summary>
            public T GetItemById(int? id, params string[] includes) => this.FirstOrDefault(x => ((IId)x).Id == id);
            /// <summary>
            /// int.Parse throws on text that is not a number.
            /// </summary>
            public T GetItem(string id, params string[] includes) => GetItemById(int.Parse(id));
            public T Submit(T model) { Add(model); return model; }
            /// <summary>
            /// The query is ignored and every record is returned.
            /// </summary>
            public IResultSet<T> Query(QueryModel query) => new ResultSet<T> { List = this };
            public IEnumerable<T> GetCollection(string query = null, params string[] includes) => this;
            public void Delete(T item) => Remove(item);
        }

        class NoRecheck : ILicenseManager
        {
            public bool Rechecking => false;
            public void Validate() { }
            public LicenseValidationResult CheckLicense(bool reload = false) => null;
            public string GetFeatures(string key) => null;
        }

        readonly IUnityContainer container = new UnityContainer();
        readonly GrasslandConfigurationManager settings;

        public InvoiceDocumentGeneratorTests()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            // The container-controlled lifetime keeps one store per closed type, so Add and the
            // generator see the same list.
            container.RegisterType(typeof(IServiceBase<>), typeof(Store<>), new ContainerControlledLifetimeManager());
            settings = new GrasslandConfigurationManager(new Store<ConfigurationSetting>(), new ExceptionManager(), new GrasslandLocalSettingsManager(), new NoRecheck());
            container.RegisterInstance<IConfigurationManager>(settings);
            // Serial 41 makes the next number 42. The template's three bytes and its ".docx"
            // filename are what the first test expects back.
            Add(new DocumentControl { Id = 1, DocumentTypeName = "Invoice", DocumentIdFormat = "INV {0:D5}", Serial = 41,
                Template = new DocumentTemplate { Filename = "Invoice.docx", FileStream = new byte[] { 1, 2, 3 } } });
        }

        T Add<T>(T item) where T : GrasslandEntity, new() => container.Resolve<IServiceBase<T>>().Submit(item);

        InvoiceDocumentGenerator Generator() => container.Resolve<InvoiceDocumentGenerator>();

        /// <summary>
        /// Single throws if no data set, or more than one, has that name.
        /// </summary>
        static object Set(DocumentGenerationData data, string name) => data.Data.Single(x => x.Item1 == name).Item2;

        [Fact]
        public void ASavedInvoiceIsStampedWithItsStatusAndGivenToWordWithItsBranchAndSerials()
        {
            // Serial tracking must be on for line serials to be appended to descriptions.
            settings.Set<EnterpriseConfiguration>().Configure(x => x.Product.SerialTrackingInInvoice, true);
            Add(new CompanyProfile { Id = 1, Name = "Head Office" });
            Add(new CompanyBranch { Id = 3, Name = "Branch North" });
            var serialized = new InvoiceLine { Id = 1, Order = 1, Description = "Drill" };
            serialized.Dynamic.SetProperty("Serials", new List<string> { "S-1", "S-2" });
            // "Bits" has Order 0 and "Drill" has Order 1, so the expected output sorted by Order
            // puts "Bits" first.
            var invoice = Add(new Invoice { Id = 7, Status = InvoiceStatus.Canceled, BranchId = 3, InvoiceLines = { serialized, new InvoiceLine { Id = 2, Order = 0, Description = "Bits" } } });
            // The store holds this same object, so setting the number after Add still reaches the
            // generator.
            invoice.Document.DocumentId = "INV 00007";
            var view = new DocumentViewData { DocumentName = "Invoice INV 00007" };
            view.Data.Id = 7;

            var data = Generator().PrepareDataForTemplate(null, null, view);

            Assert.Equal(TemplateType.Docx, data.Type);
            Assert.Equal(new byte[] { 1, 2, 3 }, data.TemplateStream);
            Assert.Equal("Invoice INV 00007", data.DocumentName);
            // A canceled invoice's number is stamped as "*CANCELED INV 00007*".
            Assert.Equal("*CANCELED INV 00007*", ((List<object>)Set(data, "Invoice")).Cast<Invoice>().Single().DocumentId);
            Assert.Equal(new[] { "Bits", "Drill" + Environment.NewLine + "S-1" + Environment.NewLine + "S-2" },
                ((List<InvoiceLine>)Set(data, "Lines")).Select(x => x.Description));
            // BranchId 3 makes the company data carry the branch's name, not the profile's "Head
            // Office".
            Assert.Equal("Branch North", ((List<object>)Set(data, "Company")).Cast<CompanyProfile>().Single().Name);
        }

        [Fact]
        public void WithoutAnInvoiceAReportTemplateGetsTheSampleNumberedAfterTheLastSerial()
        {
            // A .rdlc template with no view data gets four report data sets built from a sample
            // invoice.
            var template = new DocumentTemplate { Filename = "Invoice.rdlc", FileStream = new byte[0] };

            var data = Generator().PrepareDataForTemplate(null, template);

            Assert.Equal(new[] { "DataSet1", "DataSet2", "DataSet3", "DataSet4" }, data.Data.Select(x => x.Item1));
            var sample = ((List<object>)Set(data, "DataSet1")).Cast<Invoice>().Single();
            // A sample in Draft status is not stamped; 12 x 34.56 + 78.90 is summed by the summary.
            Assert.Equal("INV 00042", sample.DocumentId);
            // 12 × 34.56 = 414.72, plus 78.90 gives 493.62, shown in en-US currency format.
            Assert.Equal("Total: $493.62", string.Join("; ", ((List<TaxChargeItem>)Set(data, "DataSet4")).Select(x => x.Name + ": " + x.TotalText)));
            // No company profile is stored, so a placeholder name is expected.
            Assert.Equal("(Company not set)", ((List<object>)Set(data, "DataSet3")).Cast<CompanyProfile>().Single().Name);
        }
    }
}
