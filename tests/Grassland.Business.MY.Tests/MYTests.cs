/*
 * These tests drive the setup wizard, the tax processor, the GST return, the GST report and the
 * audit file against the `Settings` and `Container` that `Shell` provides. `FinishSetup` is the
 * shared entry point: it fills the wizard's view model, lets a test override its answers, and runs
 * its non-public `Finish`, which writes configuration and tax tables. Later tests read those
 * tables back through the container or feed hand-built documents into the services directly. Tests
 * that create their own tables or change the thread culture undo this in `finally`, so that later
 * tests still find exactly one table per name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Grassland.Business.MY.GST.Controllers;
using Grassland.Business.MY.GST.Services;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.BusinessDomain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Services;
using ObsaLin.Common;
using ObsaLin.Services.Tests;
using Xunit;

namespace Grassland.Business.MY.Tests
{
    [Collection("Database")]
    public class MYTests : Shell
    {
        /// <summary>
        /// Builds a summary line with tax code SR, putting the tax in `Total` and the taxable
        /// amount in `Amount`; the return and audit tests read these two fields.
        /// </summary>
        static TaxChargeItem Line(string name, decimal tax, decimal amount) => new TaxChargeItem { Name = name, TaxCode = "SR", Total = tax, Amount = amount };

        /// <summary>
        /// What the setup wizard page's Finish runs (MalaysiaFormV, a view), for the company profile saved first.
        /// </summary>
        void FinishSetup(Action<MalaysiaFormVM> choose = null)
        {
            // The profile store is shared across calls, so a profile is added only when none
            // exists; repeated calls, and other tests, reuse whichever profile is already there.
            var profiles = Container.Resolve<IServiceBase<CompanyProfile>>();
            if (!profiles.GetCollection().Any())
            {
                var profile = new CompanyProfile { Name = "Kedai Satu", RegistrationNumber = "REG-1", Address = "Jalan 1", Phone = "03-1", Fax = "03-2" };
                // Its dynamic data is serialized before `Submit`, as is done for the bill and
                // order in the report test.
                profile.Dynamic.Serialize();
                profiles.Submit(profile);
            }
            // These defaults describe a GST-registered retail shop with a narrow printer; the
            // first test's assertions depend on them.
            var form = new MalaysiaFormVM
            {
                Container = Container, ConfigurationManager = Settings, CompanyProfiles = profiles,
                TaxTables = Container.Resolve<IServiceBase<TaxTable>>(), LocalSettingsManager = Container.Resolve<ILocalSettingsManager>(),
                Products = Container.Resolve<IServiceBase<Product>>(),
                HasGST = HasGST.Yes, GSTRegistrationNumber = "GST-77", POSType = POSType.Retail, PrinterType = PrinterType.Narrow
            };
            // `choose` runs after the defaults are set, so it overrides any of them before
            // `Finish` reads the form.
            choose?.Invoke(form);
            // `Finish` is a private instance method, so it is reached by reflection; if it is
            // renamed, `GetMethod` returns null and the `Invoke` call throws
            // `NullReferenceException`.
            typeof(MalaysiaFormVM).GetMethod("Finish", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(form, null);
        }

        [Fact]
        public void SetupWizard_WritesTheSettingsAndBuildsTheTaxTablesOnce()
        {
            // Running the wizard twice checks that a second run adds no tables: if any name
            // existed twice, the `Single` lookups below would throw.
            FinishSetup();
            FinishSetup();

            // With `PrinterType.Narrow` chosen, the receipt width is expected to be 32.
            Assert.Equal(32, Settings.Set<CRMConfiguration>().Get(x => x.Retail.Receipt.Width));
            Assert.Contains("REG NO: REG-1", Settings.Set<CRMConfiguration>().Get(x => x.Retail.Receipt.Header));
            Assert.Contains("GST REG NO: GST-77", Settings.Set<CRMConfiguration>().Get(x => x.Retail.Receipt.Header));
            Assert.True(Settings.Set<MalaysiaBusinessConfiguration>().Get(x => x.GSTEnable));
            Assert.Equal("Incl. GST", Settings.Set<EnterpriseConfiguration>().Get(x => x.TaxCharge.DefaultTaxTableName));
            var tables = Container.Resolve<IServiceBase<TaxTable>>().GetCollection().ToList();
            // Names are sorted before comparing, so the order in which the wizard stores the
            // tables does not matter.
            Assert.Equal(new[] { "GST", "GST Adv", "Incl. GST", "Incl. GST Adv", "None" }, tables.Select(x => x.Name).OrderBy(x => x));
            // The plain GST table has three components: the sum, the tax at 6%, and the sum with
            // tax added.
            Assert.Equal(new[] { "SUM", "SUM * 0.06", "SUM * 1.06" }, tables.Single(x => x.Name == "GST").Settings.TaxComponents.Select(x => x.Formula));
            Assert.Equal("SUM / 1.06 * 0.06", tables.Single(x => x.Name == "Incl. GST").Settings.TaxComponents[0].Formula);
            // The runtime setting `DefaultTaxTable` holds the Id of the inclusive table, matching
            // the default table name asserted above.
            Assert.Equal(tables.Single(x => x.Name == "Incl. GST").Id, Container.Resolve<IRuntimeStorage>().GetConfiguration<int>("DefaultTaxTable"));
        }

        [Fact]
        public void SetupWizard_WithAServiceCharge_BuildsTablesThatAddTheChargeAndTheTaxOnItOnce()
        {
            // A tax name typed in by hand, so the tables are this test's own.
            FinishSetup(x => { x.TaxName = "SST"; x.HasServiceCharge = true; });
            var taxTables = Container.Resolve<IServiceBase<TaxTable>>();
            // Filtering on the typed name picks out only the tables this test created, so the
            // `finally` block deletes those and leaves the GST tables alone.
            var tables = taxTables.GetCollection().Where(x => x.Name.Contains("SST")).ToList();
            try
            {
                // What a bill on the table gets as its summary (013 CashBillService, the register).
                decimal?[] Summary(string table, decimal price)
                {
                    var processor = new GrasslandTaxChargeProcessor();
                    processor.SetSettings(tables.Single(x => x.Name == table).Settings);
                    // A single line of quantity 1 at `price` with code SR; the result is the
                    // `Total` of each summary component, in table order.
                    return processor.ProcessTax(new List<ITaxable> { new CashBillLine { Quantity = 1, UnitValue = price, TaxChargeCode = "SR" } }).Select(x => x.Total).ToArray();
                }

                // At 10% service and 6% tax, 100 gives a charge of 10 and a tax of 110 * 0.06 = 6.6.
                Assert.Equal(new decimal?[] { 100m, 10m, 6.6m, 116.6m }, Summary("SST", 100m));
                // Tax included per item: 106 holds 6 of tax, the charge is on the 100 before it.
                Assert.Equal(new decimal?[] { 6m, 0m, 10m, 0.6m, 116.6m }, Summary("Incl. SST Adv", 106m));
            }
            finally
            {
                // Deleting the tables keeps later wizard runs and `Single` lookups seeing only
                // their own tables.
                tables.ForEach(taxTables.Delete);
            }
        }

        [Fact]
        public void SetupWizard_OnAMachineThatWritesDecimalCommas_BuildsTablesTheTaxProcessorReads()
        {
            // The culture is saved so `finally` can restore it; otherwise the comma format would
            // carry over into later tests on this thread.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            var taxTables = Container.Resolve<IServiceBase<TaxTable>>();
            try
            {
                // Indonesian regional settings write a tenth as 0,1.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("id-ID");
                // With a 10% rate, the wizard writes its formulas while the culture formats
                // decimals with a comma.
                FinishSetup(x => { x.TaxName = "PPN"; x.TaxRate = 10; });

                var processor = new GrasslandTaxChargeProcessor();
                processor.SetSettings(taxTables.GetCollection().Single(x => x.Name == "Incl. PPN").Settings);
                var line = new CashBillLine { Quantity = 1, UnitValue = 110m };
                // An inclusive price of 110 at 10% holds 110 / 1.1 × 0.1 = 10 of tax, and the
                // total stays 110; this passes only if the processor can read what the wizard
                // wrote.
                Assert.Equal(new decimal?[] { 10m, 110m }, processor.ProcessTax(new List<ITaxable> { line }).Select(x => x.Total));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                // The culture is restored before cleanup, and every table whose name contains the
                // typed tax name is removed.
                taxTables.GetCollection().Where(x => x.Name.Contains("PPN")).ToList().ForEach(taxTables.Delete);
            }
        }

        [Fact]
        public void GSTReturn_SumsTheConfiguredTaxLinesPerSourceAndCodeInLocalCurrency()
        {
            // The `Total` line has no counterpart in the return's rows. The second sales bill has
            // an empty summary and adds nothing.
            var salesBill = new SalesBill { Currency = new GrasslandCurrency { Rate = 1 }, Summary = new List<TaxChargeItem> { Line("SR @6%", 6, 100), Line("Total", 106, 106) } };
            var cashBills = Enumerable.Range(0, 2).Select(_ => new CashBill { Summary = new List<TaxChargeItem> { Line("Incl. GST @6%", 0.6m, 10.6m) } });
            var creditNote = new CreditNote { Summary = new List<TaxChargeItem> { Line("SR @6%", 3, 50) } };
            // At rate 4 the purchase is converted to local currency: tax 1 becomes 4 and amount 10
            // becomes 40.
            var purchase = new PurchaseOrder { Currency = new GrasslandCurrency { Rate = 4 }, Summary = new List<TaxChargeItem> { Line("GST @6%", 1, 10) } };
            var service = new GSTFillingModelService
            {
                ConfigurationManager = Settings,
                SalesBills = new Documents<SalesBill> { salesBill, new SalesBill { Currency = new GrasslandCurrency() } },
                CashBills = new Documents<CashBill>(),
                Invoices = new Documents<Invoice>(),
                CreditNotes = new Documents<CreditNote> { creditNote },
                PurchaseOrders = new Documents<PurchaseOrder> { purchase }
            };
            ((Documents<CashBill>)service.CashBills).AddRange(cashBills);

            // The query covers today through tomorrow, and only `List` is read from the result.
            var rows = service.Query(new QueryModel { StartDate = DateTime.Today, EndDate = DateTime.Today.AddDays(1) }).List.ToList();

            // From the values below, cash bills are reported as "Cash Sales" and the sales bill as
            // "POS".
            Assert.Equal(new[] { "Credit Notes", "Cash Sales", "POS", "Purchases" }, rows.Select(x => x.Source));
            // Tracing the values: the credit note's tax 3 is negated to -3, the two cash bills
            // give 0.6 + 0.6 = 1.2, the sales bill gives 6, and the purchase gives 1 × 4 = 4.
            Assert.Equal(new[] { -3m, 1.2m, 6m, 4m }, rows.Select(x => x.TaxAmount));
            // Inclusive lines carry their tax in the amount.
            Assert.Equal(new[] { -50m, 20m, 100m, 40m }, rows.Select(x => x.TaxableAmount));
            // Sales-side documents are typed as collected tax and purchases as paid tax.
            Assert.Equal(new[] { TaxChargeType.Collected, TaxChargeType.Collected, TaxChargeType.Collected, TaxChargeType.Paid }, rows.Select(x => x.Type).ToArray());
        }

        [Fact]
        public void GSTFillingReport_ShowsThePeriodsOutputTaxAndInputTaxInTheirTables()
        {
            // The guard, the generic collection service and the filling model service must be
            // registered before `GSTFillingGenerator` is resolved.
            Container.RegisterInstance<IGrasslandSecurityGuard>(new Clerk())
                .RegisterType(typeof(ICollectionService<>), typeof(ServiceBase<>))
                // As MYGSTModule registers it.
                .RegisterType<IServiceBase<GSTFillingModel>, GSTFillingModelService>();
            var profiles = Container.Resolve<IServiceBase<CompanyProfile>>();
            if (!profiles.GetCollection().Any())
                profiles.Submit(new CompanyProfile { Name = "Kedai Tiga" });
            var bill = new CashBill { Summary = new List<TaxChargeItem> { Line("SR @6%", 6, 100) } };
            bill.Dynamic.Serialize();
            Container.Resolve<IServiceBase<CashBill>>().Submit(bill);
            var order = new PurchaseOrder { VendorName = "Pembekal", Summary = new List<TaxChargeItem> { Line("GST @6%", 2, 40) } };
            order.Dynamic.Serialize();
            Container.Resolve<IServiceBase<PurchaseOrder>>().Submit(order);
            // What the report screen (034 GenericReportGeneratorV, opened from the GST side bar) hands the generator.
            var view = new DocumentViewData { DocumentName = "GST Filling", DocumentType = "GST Filling" };
            view.Data.Start = DateTime.Today;
            view.Data.End = DateTime.Today.AddDays(1);
            view.Data.DateRange = "Today";

            // `Viewer.Show` turns the prepared report into lines of text. The header parameters
            // start at the second line.
            var page = Viewer.Show(Container.Resolve<GSTFillingGenerator>().PrepareData(null, view)).ToList();

            Assert.Equal(new[] { "GST Filling", profiles.GetCollection().First().Name, "Today", "tester" }, page.Skip(1).Take(4));
            // The two data set markers split the page into its output-tax table and its input-tax
            // table.
            var output = page.IndexOf("DataSet1");
            var input = page.IndexOf("DataSet2");
            Assert.Equal("Source | Name | TaxableAmount | TaxCode | TaxAmount | Type", page[output + 1]);
            // Rows of the first table run from two lines after its marker up to two lines before
            // the second marker. The pattern accepts `100` or `100.0`, whichever way the decimal
            // is formatted.
            Assert.Matches(@"^Cash Sales \| SR @6% \| 100(\.0)? \| SR \| 6(\.0)? \| Collected$", Assert.Single(page.Skip(output + 2).Take(input - output - 3)));
            Assert.Matches(@"^Purchases \| GST @6% \| 40(\.0)? \| SR \| 2(\.0)? \| Paid$", Assert.Single(page.Skip(input + 2)));
        }

        [Fact]
        public void AuditFile_WritesCompanySupplyAndFooterRecords_AnUnwritablePathReportsFailure()
        {
            // This number appears as the fourth field of the company record.
            Settings.Set<MalaysiaBusinessConfiguration>().Configure(x => x.CompanyProfile.CompanyGSTNumber, "GST-9");
            var date = new DateTime(2017, 3, 5);
            var bill = new SalesBill { DocumentId = "SB-1", Currency = new GrasslandCurrency() };
            bill.Document.Date = date;
            bill.SalesBillLines.Add(new SalesBillLine { Quantity = 2, UnitPrice = 5m, TaxChargeCode = "SR" });
            var note = new CreditNote { DocumentId = "CN-1", CustomerName = "Ali" };
            note.Document.Date = date;
            note.CreditNoteLines.Add(new CreditNoteLine { Quantity = 1, UnitValue = 4m, TaxChargeCode = "SR" });
            var currencies = new Documents<Currency>();
            var service = new GAFService(new Documents<Product>())
            {
                ConfigurationManager = Settings,
                PurchaseOrders = new Documents<PurchaseOrder>(), SalesBills = new Documents<SalesBill> { bill }, Invoices = new Documents<Invoice>(),
                CashBills = new Documents<CashBill>(), CreditNotes = new Documents<CreditNote> { note },
                CompanyProfiles = new Documents<CompanyProfile> { new CompanyProfile { Name = "Kedai Dua" } },
                Currencies = currencies, SummaryProcessor = new ReportSummaryProcessor(new GrasslandTaxChargeProcessor(), currencies)
            };
            // Only a unique path is wanted, so the empty file is deleted and the serializer
            // creates it.
            var file = Path.GetTempFileName();
            File.Delete(file);

            Assert.True(new GAFSerializer().WriteBarDelimitedFile(service.GetContainer("it.Id > 0"), file));
            // Made again to the same path, the report replaces the first one.
            Assert.True(new GAFSerializer().WriteBarDelimitedFile(service.GetContainer("it.Id > 0"), file));

            var lines = File.ReadAllLines(file);
            File.Delete(file);
            Assert.StartsWith("C|Kedai Dua||GST-9|", lines[0]);
            // A sales bill with no customer is written as `(Retail)`. Its amount is 2 × 5 = 10.00,
            // with 0.00 of tax on this bare bill.
            Assert.StartsWith("S|(Retail)||5/3/2017|SB-1|1||10.00|0.00|SR|", lines[1]);
            Assert.StartsWith("S|Ali||5/3/2017|CN-1|1||-4.00|", lines[2]);
            // The footer counts 2 supply lines totalling 10.00 + (-4.00) = 6.00.
            Assert.Equal("F|0|0.00|0.00|2|6.00|0.00|0|0.00|0.00|0.00|", lines[3]);
            Assert.Equal(4, lines.Length);
            // The temp folder is a directory, not a file, so the write fails and reports this by
            // returning false.
            Assert.False(new GAFSerializer().WriteBarDelimitedFile(service.GetContainer(), Path.GetTempPath()));
        }

        [Fact]
        public void AuditFile_TakesEachDocumentsGSTFromTheTaxTableItUsed()
        {
            // The sales services the scan of the program's folder registers, on the context 034's ObsaLinModule names.
            Container.RegisterType<IGrasslandDataContext, CRMContext>("ObsaLinData")
                .RegisterType<IServiceBase<Invoice>, ObsaLin.Services.InvoiceService>()
                .RegisterType<IServiceBase<CashBill>, ObsaLin.Services.CashBillService>();
            // The wizard supplies the "GST" and "GST Adv" tables whose Ids the documents below
            // record.
            FinishSetup();
            var tables = Container.Resolve<IServiceBase<TaxTable>>().GetCollection().ToList();
            // The wizard's table per tax code (SR and ZR lines) and its table on the whole bill.
            var byCode = tables.Single(x => x.Name == "GST Adv");
            var whole = tables.Single(x => x.Name == "GST");
            var date = new DateTime(2017, 4, 7);
            var invoice = new Invoice { CustomerName = "Ali", Status = InvoiceStatus.Open, TaxTableUsedId = byCode.Id, InvoiceLines =
            {
                new InvoiceLine { Description = "Chair", Quantity = 2, UnitValue = 100m, TaxChargeCode = "SR" },
                new InvoiceLine { Description = "Rice", Quantity = 1, UnitValue = 50m, TaxChargeCode = "ZR" }
            } };
            invoice.Document.Date = date;
            var bill = new CashBill { CustomerName = "Abu", Status = CashBillStatus.Closed, TaxTableUsedId = whole.Id, CashBillLines = { new CashBillLine { Description = "Desk", Quantity = 1, UnitValue = 150m, TaxChargeCode = "SR" } } };
            bill.Document.Date = date;
            // The per-code table taxes only the SR line: 2 × 100 × 0.06 = 12. The ZR line of 50
            // adds nothing.
            Assert.Equal(12m, Container.Resolve<IServiceBase<Invoice>>().Submit(invoice).Summary[0].Total);
            // On the whole-bill table, the tax is the second component: 150 × 0.06 = 9.
            Assert.Equal(9m, Container.Resolve<IServiceBase<CashBill>>().Submit(bill).Summary[1].Total);
            var file = Path.GetTempFileName();
            File.Delete(file);

            // What the GST audit file screen (GAFReportGeneratorVM.Accept) writes for the day.
            var filter = string.Format("(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}')", date, date.AddDays(1));
            Assert.True(new GAFSerializer().WriteBarDelimitedFile(Container.Resolve<GAFService>().GetContainer(filter), file));

            var records = File.ReadAllLines(file).Select(x => x.Split('|')).ToList();
            File.Delete(file);
            // Fields 1, 7, 8 and 9 of each supply record are the customer, amount, GST and tax
            // code. Ordinal sorting makes the comparison independent of storage order.
            Assert.Equal(new[] { "Abu 150.00 9.00 SR", "Ali 200.00 12.00 SR", "Ali 50.00 0.00 ZR" },
                records.Where(x => x[0] == "S").Select(x => string.Join(" ", x[1], x[7], x[8], x[9])).OrderBy(x => x, StringComparer.Ordinal));
            // The footer counts 3 lines, with 150 + 200 + 50 = 400.00 and 9 + 12 + 0 = 21.00.
            Assert.Equal(new[] { "F", "0", "0.00", "0.00", "3", "400.00", "21.00" }, records.Last().Take(7));
        }

        [Fact]
        public void AuditFile_LeavesOutACancelledInvoice()
        {
            var invoices = Container.Resolve<IServiceBase<Invoice>>();
            // Each saved invoice has one SR line of 8 and differs from the other only in customer
            // and status.
            void Save(string customer, InvoiceStatus status)
            {
                var invoice = new Invoice { CustomerName = customer, Status = status, Currency = new GrasslandCurrency() };
                invoice.Document.Date = new DateTime(2017, 3, 6);
                invoice.InvoiceLines.Add(new InvoiceLine { Quantity = 1, UnitValue = 8m, TaxChargeCode = "SR" });
                invoices.Submit(invoice);
            }
            Save("Open Buyer", InvoiceStatus.Open);
            // What the invoice screen's Cancel (034 InvoiceActionVM) leaves.
            Save("Cancelled Buyer", InvoiceStatus.Canceled);
            var currencies = new Documents<Currency>();
            var service = new GAFService(new Documents<Product>())
            {
                ConfigurationManager = Settings,
                PurchaseOrders = new Documents<PurchaseOrder>(), SalesBills = new Documents<SalesBill>(), Invoices = invoices,
                CashBills = new Documents<CashBill>(), CreditNotes = new Documents<CreditNote>(),
                CompanyProfiles = new Documents<CompanyProfile> { new CompanyProfile { Name = "Kedai Tiga" } },
                Currencies = currencies, SummaryProcessor = new ReportSummaryProcessor(new GrasslandTaxChargeProcessor(), currencies)
            };
            var file = Path.GetTempFileName();

            // The filter `it.Id > 0` takes in every saved invoice, so only the status can keep one
            // out.
            Assert.True(new GAFSerializer().WriteBarDelimitedFile(service.GetContainer("it.Id > 0"), file));

            var lines = File.ReadAllLines(file);
            File.Delete(file);
            Assert.Contains(lines, x => x.StartsWith("S|Open Buyer|"));
            // The cancelled invoice must be missing from every line, including any record that
            // would carry the customer name.
            Assert.DoesNotContain(lines, x => x.Contains("Cancelled Buyer"));
        }
    }
}
