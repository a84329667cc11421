/*
 * Exercises ObsaLin application logic: first-run document numbering, invoice printing and tax
 * table saving against the shared test database, and recurring invoices, cart lines and receipt
 * text in memory. The database tests get a Unity container per test with a real data context, a
 * licence manager that never fails and the user tester, then resolve services and view models from
 * it. Tests that need more types register them on top of that container before resolving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.BusinessDomain;
using Grassland.Foundation;
using Grassland.Business;
using Grassland.Services;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using ObsaLin.Common;
using ObsaLin.Services;
using ObsaLin.Services.Tests;
using Xunit;

namespace ObsaLin.Applications.Tests
{
    /// <summary>
    /// The first run's data preparation (DataPreparationModule): its module continuation also holds
    /// the company wizard (WPF), so it cannot run here; the document numbering it prepares can.
    /// </summary>
    [Collection("Database")]
    public class DataPreparationTests
    {
        /// <summary>
        /// Validate does nothing and Rechecking is false, so licence checks never stop a call.
        /// </summary>
        class NoRecheck : ILicenseManager
        {
            public bool Rechecking => false;
            public void Validate() { }
            public LicenseValidationResult CheckLicense(bool reload = false) => null;
            public string GetFeatures(string key) => null;
        }

        class Auth : IGrasslandAuthenticationManager
        {
            public string CurrentUser => "tester";
        }

        readonly IUnityContainer container = new UnityContainer();

        public DataPreparationTests()
        {
            // Both the unnamed and the Data lookups map to GrasslandDataContext; Unity's default
            // lifetime gives a new instance on each resolve.
            container.RegisterType<IGrasslandDataContext, GrasslandDataContext>();
            container.RegisterType<IGrasslandDataContext, GrasslandDataContext>("Data");
            container.RegisterInstance<ILicenseManager>(new NoRecheck());
            container.RegisterInstance<IGrasslandAuthenticationManager>(new Auth());
            container.RegisterType(typeof(IServiceBase<>), typeof(ServiceBase<>));
        }

        [Fact]
        public void FirstRun_GivesEachCrmDocumentTypeItsNumberingOnce()
        {
            // Touching typeof(CRMDocumentType) makes the runtime load its assembly before
            // PrepareDocumentControls runs.
            Assert.NotNull(typeof(CRMDocumentType).Assembly);
            var documents = container.Resolve<GrasslandDocumentService>();
            documents.PrepareDocumentControls();
            var controls = container.Resolve<IServiceBase<DocumentControl>>().GetCollection().ToList();
            // Single requires exactly one Invoice control.
            var invoice = controls.Single(x => x.DocumentTypeName == "Invoice");
            Assert.Equal("INV {0:D5}", invoice.DocumentIdFormat);
            Assert.Equal("-{0:D2}", invoice.RevisionFormat);

            // A second call on the same database must add no controls, so the counts before and
            // after are compared.
            documents.PrepareDocumentControls();
            Assert.Equal(controls.Count, container.Resolve<IServiceBase<DocumentControl>>().GetCollection().Count());
        }

        [Fact]
        public void FreshInstall_PrintsAnInvoiceWithTheLayoutItsDocumentTypeWasGiven()
        {
            // Replaces the constructor's unnamed mapping for this test only, and maps ObsaLinData
            // to CRMContext.
            container.RegisterType<IGrasslandDataContext, EnterpriseContext>();
            container.RegisterType<IGrasslandDataContext, CRMContext>("ObsaLinData");
            container.RegisterType<IServiceBase<Invoice>, InvoiceService>();
            container.RegisterInstance<IConfigurationManager>(new GrasslandConfigurationManager(
                container.Resolve<IServiceBase<ConfigurationSetting>>(), new ExceptionManager(), new GrasslandLocalSettingsManager(), new NoRecheck()));
            // Controls are prepared before the invoice is submitted, as on a fresh install.
            container.Resolve<GrasslandDocumentService>().PrepareDocumentControls();
            var invoice = container.Resolve<IServiceBase<Invoice>>().Submit(new Invoice
            {
                CustomerName = "First Customer",
                InvoiceLines = { new InvoiceLine { No = 1, Description = "Chair", Quantity = 2, UnitValue = 25m } }
            });
            // What the invoice's Print (InvoiceActionVM) asks for.
            var view = new DocumentViewData { DocumentName = invoice.DocumentId };
            view.Data.Id = invoice.Id;

            // PrepareData gets a null first argument and the view data; the test reads the result
            // of Viewer.Show as a list of text lines whose cells are set off by | signs.
            var page = Viewer.Show(container.Resolve<InvoiceDocumentGenerator>().PrepareData(null, view));

            Assert.Equal("Invoice", page[1]);
            Assert.Contains(page, x => x.Contains("| First Customer |") && x.Contains("| " + invoice.DocumentId + " |"));
            Assert.Contains(page, x => x.Contains("| Chair |"));
        }

        [Fact]
        public void ATwoTierTaxTable_IsSavedAgainWithItsStoredTaxesAndTotal()
        {
            container.RegisterInstance<IRuntimeStorage>(new Grassland.RuntimeStorage());
            container.RegisterInstance<IConfigurationManager>(new GrasslandConfigurationManager(
                container.Resolve<IServiceBase<ConfigurationSetting>>(), new ExceptionManager(), new GrasslandLocalSettingsManager(), new NoRecheck()));
            // The tiers chain by variable name: with SUM 100, TIER1 is 5, TIER2 is (100 + 5) *
            // 0.08 = 8.40 and GTOTAL is 113.40.
            var stored = new TaxChargeSettings();
            stored.TaxComponents.Add(new TaxChargeSetting { Name = "Service", ShortName = "SVC 5%", Formula = "SUM * 0.05", VariableName = "TIER1" });
            stored.TaxComponents.Add(new TaxChargeSetting { Name = "Sales Tax", ShortName = "ST 8%", Formula = "(SUM + TIER1) * 0.08", VariableName = "TIER2" });
            stored.TaxComponents.Add(new TaxChargeSetting { Name = "Grand Total", ShortName = "Total", Formula = "TIER1 + TIER2 + SUM", VariableName = "GTOTAL" });
            var settings = container.Resolve<TaxChargeSettingsVM>();

            // The tax table screen (TaxTableEditVM): its OnNavigatedTo, then its preSave.
            settings.RetrieveAndProcessCurrentTaxSettings(TaxStructure.TwoTier, stored);
            settings.UpdateSettings();

            // Expects the three components back in order with their short names and formulas
            // unchanged.
            Assert.Equal(new[] { "SVC 5% SUM * 0.05", "ST 8% (SUM + TIER1) * 0.08", "Total TIER1 + TIER2 + SUM" },
                settings.CurrentSettings.TaxComponents.Select(x => x.ShortName + " " + x.Formula));
        }
    }

    public class RecurringInvoiceTests
    {
        [Fact]
        public void ARecurringInvoiceSwitchedOffAndSaved_ReopensWithoutRecurring()
        {
            var invoice = new Invoice { Status = InvoiceStatus.Recurring };
            var recurring = new RecurringDocumentVM();
            recurring.SetModel(invoice);
            recurring.EnableRecurring = false;
            // The invoice screen's save (InvoiceEditVM.saving), then its reopening.
            recurring.SavingModel(invoice);
            // Only the invoice carries state from the first view model to this one, so what
            // SavingModel wrote on it decides the reopened EnableRecurring.
            var reopened = new RecurringDocumentVM();
            reopened.SetModel(invoice);

            Assert.False(reopened.EnableRecurring);
        }
    }

    public class RetailTests
    {
        [Fact]
        public void CartLine_PriceFollowsTheQuantity_TheTotalAddsTheAdjustment()
        {
            // Price is UnitPrice times Quantity, 2.50 * 3 = 7.50; Total adds PriceAdjust, 7.50 - 1
            // = 6.50; raising Quantity to 4 recomputes Price as 10.00.
            var line = new CartListItem { UnitPrice = 2.50m, Quantity = 3, PriceAdjust = -1m };
            Assert.Equal(7.50m, line.Price);
            Assert.Equal(6.50m, line.Total);
            line.Quantity = 4;
            Assert.Equal(10.00m, line.Price);
        }

        [Fact]
        public void ReceiptText_ItemLinesAndTheSeparatedSummaryFitThePaperWidth()
        {
            // On a 24-character line the four-letter header is preceded by (24 - 4) / 2 = 10
            // spaces.
            var printer = new TextPrinter(24) { Header = { "SHOP" } };
            Assert.Equal("          SHOP", printer.PrintHeader().Single());
            // The item line puts quantity and unit price on the left and the line total with the
            // SR suffix on the right, 9 + 7 spaces + 5 + 3 = 24 characters.
            Assert.Equal(new[] { "Chair (CH1)", "2 x 25.00       50.00 SR" },
                printer.Formatter.Print(2, "Chair", 25m, 50m, "CH1", null, null, "SR", null));

            var summary = printer.Formatter.PrintSeparateSummary(new List<Tuple<string, decimal>>
            {
                Tuple.Create("Total", 50m), Tuple.Create("Cash", 60m), Tuple.Create("Change", 10m)
            }, "Change", "{0:F1}");
            // Each summary line is padded to 24; a full-width dash line precedes the Change line,
            // the one named as separated, whose value alone uses the {0:F1} format, giving 10.0.
            Assert.Equal(new[] { "Total              50.00", "Cash               60.00", new string('-', 24), "Change              10.0" }, summary);
        }
    }
}
