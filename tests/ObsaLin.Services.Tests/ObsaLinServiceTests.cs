/*
 * Drives the CRM services directly against the shared test database. The documents covered are
 * invoices, receipts, quotations, sales orders, cash bills, delivery notes, credit notes and stock
 * documents, together with the reports built on them. Each test's container maps the data contexts
 * by name, the open IServiceBase mapping, the CRM invoice, receipt and product services and the
 * stock service. A Movements list stands in for stock posting, so each stock effect appears as a
 * recorded ProductProcessDTO; KeepStockPerStore puts real posting back for the tests that read
 * stock rows. The constructor also makes sure the Invoice, Receipt and Quotation number formats
 * exist before any test submits one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Business;
using Grassland.Domain;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.BusinessDomain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Enterprise.Domain.DTO.Material;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Services;
using GarbeZo.Common;
using GarbeZo.Services;
using GarbeZo.Services.DTOServices;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using ObsaLin.Common;
using ObsaLin.Common.DocumentGeneration;
using Xunit;

namespace ObsaLin.Services.Tests
{
    [Collection("Database")]
    public partial class ObsaLinServiceTests
    {
        /// <summary>
        /// License manager that never reports a recheck, validates nothing and returns null from
        /// both lookups.
        /// </summary>
        class NoRecheck : ILicenseManager
        {
            public bool Rechecking => false;
            public void Validate() { }
            public LicenseValidationResult CheckLicense(bool reload = false) => null;
            public string GetFeatures(string key) => null;
        }

        /// <summary>
        /// Supplies "tester" as the current user for whatever the services record or print about
        /// the user.
        /// </summary>
        class Guard : IGrasslandAuthenticationManager
        {
            public string CurrentUser => "tester";
        }

        /// <summary>
        /// Local machine settings held only in memory; Save and Reset do nothing.
        /// </summary>
        class Machine : ILocalSettingsManager
        {
            public double WinLeft { get; set; } public double WinTop { get; set; } public double WinHeight { get; set; }
            public double WinWidth { get; set; } public int WinState { get; set; } public bool KeepLogIn { get; set; }
            public string User { get; set; } public string Password { get; set; } public string ServerAddress { get; set; }
            public string Title { get; set; } public bool IsClient { get; set; } public bool IsServer { get; set; }
            public bool IsHideWhenMinimized { get; set; } public bool IsStandalone { get; set; } public bool IsSingleUser { get; set; }
            public bool NoAuthentication { get; set; } public bool ShowOnlineResource { get; set; } public string DataDirectoryPath { get; set; }
            public string Email { get; set; } public string CompanyName { get; set; } public string ProductCode { get; set; }
            public DateTime StartDate { get; set; } public string CurrentDataFolder { get; set; }
            public void Save() { }
            public void Reset() { }
        }

        /// <summary>
        /// The stock posting service (023 GarbeZo.Services) in the tests: it keeps the movements
        /// the CRM services hand it.
        /// </summary>
        class Movements : List<ProductProcessDTO>, IServiceBase<ProductProcessDTO>
        {
            /// <summary>
            /// Appends the movement and returns the same object, so tests read every posting in the
            /// order it was submitted.
            /// </summary>
            public ProductProcessDTO Submit(ProductProcessDTO model) { Add(model); return model; }
            /// <summary>
            /// The read and delete members throw, so a service that reads movements back instead of
            /// only submitting them fails the test.
            /// </summary>
            public ProductProcessDTO GetItemById(int? id, params string[] includes) => throw new NotSupportedException();
            public ProductProcessDTO GetItem(string id, params string[] includes) => throw new NotSupportedException();
            public IResultSet<ProductProcessDTO> Query(QueryModel query) => throw new NotSupportedException();
            public IEnumerable<ProductProcessDTO> GetCollection(string query = null, params string[] includes) => throw new NotSupportedException();
            public void Delete(ProductProcessDTO item) => throw new NotSupportedException();
        }

        /// <summary>
        /// The same list the container hands the services; tests Clear it to count only what a
        /// later step posts.
        /// </summary>
        readonly Movements movements = new Movements();
        readonly IUnityContainer container = new UnityContainer();
        readonly GrasslandConfigurationManager settings;

        public ObsaLinServiceTests()
        {
            // The unnamed context is EnterpriseContext; the named "Data" and "ObsaLinData"
            // contexts are resolved by services that ask for those names.
            container.RegisterType<IGrasslandDataContext, EnterpriseContext>();
            container.RegisterType<IGrasslandDataContext, GrasslandDataContext>("Data");
            container.RegisterType<IGrasslandDataContext, CRMContext>("ObsaLinData");
            container.RegisterInstance<ILicenseManager>(new NoRecheck());
            container.RegisterInstance<IGrasslandAuthenticationManager>(new Guard());
            // Every entity without a closed registration falls back to ServiceBase<T>.
            container.RegisterType(typeof(IServiceBase<>), typeof(ServiceBase<>));
            // As the server module (036 ObsaLinModule) registers them.
            container.RegisterType<IServiceBase<Invoice>, InvoiceService>();
            container.RegisterType<IServiceBase<Receipt>, ReceiptService>();
            container.RegisterType<IServiceBase<Product>, ProductService>();
            // An instance registration, so every resolve, including dependencies injected into
            // other services, gets this one list.
            container.RegisterInstance<IServiceBase<ProductProcessDTO>>(movements);
            // As 021's ERPDataPreparationModule registers it.
            container.RegisterType<IProductStockService, GarbeZo.Services.ProductService>();
            // Built after the registrations, since the ConfigurationSetting service resolves
            // through the open generic mapping and the data contexts.
            settings = new GrasslandConfigurationManager(container.Resolve<IServiceBase<ConfigurationSetting>>(), new ExceptionManager(), new Machine(), new NoRecheck());
            container.RegisterInstance<IConfigurationManager>(settings);

            var documents = container.Resolve<GrasslandDocumentService>();
            // Each format is created only when missing, because the database outlives a single
            // test; "INV {0:D5}" numbers serial 7 as "INV 00007", which the ^INV \d{5}$ checks
            // rely on.
            if (!documents.CheckDocumentControlExists("Invoice"))
                documents.AddDocumentControl("Invoice", "Invoice", "INV {0:D5}", "-{0:D2}");
            if (!documents.CheckDocumentControlExists("Receipt"))
                documents.AddDocumentControl("Receipt", "Receipt", "RC {0:D5}", "-{0:D2}");
            if (!documents.CheckDocumentControlExists("Quotation"))
                documents.AddDocumentControl("Quotation", "Quotation", "QUO {0:D5}", "-{0:D2}");
        }

        /// <summary>
        /// Submits through the container's mapping for T, so Invoice, Receipt and Product go
        /// through their CRM services.
        /// </summary>
        T Save<T>(T item) where T : GrasslandEntity, new() => container.Resolve<IServiceBase<T>>().Submit(item);

        /// <summary>
        /// With NewInvoice's lines the components give SUBTOTAL = 2 x 25 + 50 = 100, GST =
        /// ROUND(100 x 0.06, 2) = 6 and TOTAL = 106. A different grand formula can be passed to
        /// make the table fail.
        /// </summary>
        TaxTable Gst(string grandFormula = "SUBTOTAL + GST")
        {
            var settings = new TaxChargeSettings();
            settings.TaxComponents.Add(new TaxChargeSetting { VariableName = "SUBTOTAL", ShortName = "Subtotal", Formula = "SUM" });
            settings.TaxComponents.Add(new TaxChargeSetting { VariableName = "GST", ShortName = "GST 6%", Formula = "ROUND(SUM * 0.06, 2)" });
            settings.TaxComponents.Add(new TaxChargeSetting { VariableName = "TOTAL", ShortName = "Total", Formula = grandFormula, Grand = true });
            // A six-character GUID suffix keeps the table name apart from tables other tests made.
            var table = new TaxTable { Name = "GST" + Guid.NewGuid().ToString("N").Substring(0, 6), Settings = settings };
            table.Dynamic.Serialize();
            return Save(table);
        }

        /// <summary>
        /// Two lines worth 100 before tax: 2 x 25 for the chair, which carries the product when one
        /// is given, and 1 x 50 for delivery with no product.
        /// </summary>
        Invoice NewInvoice(int? taxTableId, Product product = null) => new Invoice
        {
            CustomerName = "Walk-in",
            Status = InvoiceStatus.Open,
            TaxTableUsedId = taxTableId,
            InvoiceLines =
            {
                new InvoiceLine { Description = "Chair", ProductId = product?.Id, Quantity = 2, UnitValue = 25m, Unit = "PCS" },
                new InvoiceLine { Description = "Delivery", Quantity = 1, UnitValue = 50m }
            }
        };

        [Fact]
        public void InvoiceSubmit_NumbersTheInvoiceTotalsItThroughItsTaxTableAndDeductsStock()
        {
            // Both inventory switches are on, so submitting the invoice posts stock.
            settings.Set<CRMConfiguration>().Configure(x => x.Inventory.Enable, true);
            settings.Set<CRMConfiguration>().Configure(x => x.Invoicing.ProcessInventory, true);
            var chair = Save(new Product { ItemCode = "CHAIR", Name = "Chair", TypicalUnit = "PCS", Type = ProductType.Physical });
            var invoices = container.Resolve<InvoiceService>();

            var invoice = invoices.Submit(NewInvoice(Gst().Id, chair));

            // The number comes from the Invoice format made in the constructor.
            Assert.Matches(@"^INV \d{5}$", invoice.DocumentId);
            // Summary rows follow the component order of the tax table; the grand row gives the
            // 106 total worked out in Gst.
            Assert.Equal(new[] { "Subtotal", "GST 6%", "Total" }, invoice.Summary.Select(x => x.Name));
            Assert.Equal(106m, invoice.Currency.Total);
            // Read back with its lines to show the total and both lines were stored, not just
            // returned.
            var stored = invoices.GetItemById(invoice.Id, "InvoiceLines");
            Assert.Equal(106m, stored.Currency.Total);
            Assert.Equal(2, stored.InvoiceLines.Count);
            // Only the stocked product's line leaves the store.
            var deducted = movements.Single();
            Assert.Equal(ProductProcessType.Sales, deducted.Type);
            Assert.Equal(chair.Id, deducted.Product.Id);
            // The chair's 2 units are posted as a sale.
            Assert.Equal(2, deducted.StockUnit.Quantity);
        }

        /// <summary>
        /// 023's stock posting in place of the recorder: stock kept per stock row, its movements
        /// recorded.
        /// </summary>
        void KeepStockPerStore()
        {
            // Registering the posting service as a type replaces the Movements instance, so from
            // here on stock really moves in stock rows.
            container.RegisterType<IGrasslandDataContext, EnterpriseContext>("GarbeZoData");
            container.RegisterType<IServiceBase<ProductProcessDTO>, ProductProcessDTOService>();
            // Stock is kept per stock row, with each movement recorded as a transaction.
            settings.Set<ERPConfiguration>().Configure(x => x.Inventory.QuantityStoring, StockQuantityStoring.Stock);
            settings.Set<ERPConfiguration>().Configure(x => x.Inventory.RecordStockTransaction, true);
            settings.Set<CRMConfiguration>().Configure(x => x.Inventory.Enable, true);
            settings.Set<CRMConfiguration>().Configure(x => x.Invoicing.ProcessInventory, true);
            // Cancelling an invoice returns its stock.
            settings.Set<CRMConfiguration>().Configure(x => x.Invoicing.ReturnStock, true);
        }

        [Fact]
        public void InvoiceSale_TakesItsLinesFromStock_AndItsCancelPutsThemBack()
        {
            KeepStockPerStore();
            var store = Save(new Store { Name = "Front" });
            var chair = Save(new Product { ItemCode = "STOCK-CHAIR", Name = "Chair", TypicalUnit = "PCS", Type = ProductType.Physical });
            var stocks = container.Resolve<StockService>();
            // 10 chairs in the Front store to start.
            stocks.Buy(chair, new StockUnit { Quantity = 10, UnitValue = 10m, StoreId = store.Id }, new EntityLink());
            // Sums the quantity over every stock row of the chair.
            double OnHand() => stocks.GetCollection($"it.ProductId = {chair.Id}").Sum(x => x.Quantity);
            var invoices = container.Resolve<InvoiceService>();
            var sale = NewInvoice(null, chair);
            sale.StoreId = store.Id;

            // Selling 2 of the 10 leaves 8.
            var invoice = invoices.Submit(sale);
            Assert.Equal(8, OnHand());

            // What the invoice screen's Cancel (034 InvoiceActionVM) saves.
            var cancelled = invoices.GetItemById(invoice.Id, "InvoiceLines");
            cancelled.Status = InvoiceStatus.Canceled;
            // Saving the cancelled invoice puts the 2 back, giving 10.
            invoices.Submit(cancelled);
            Assert.Equal(10, OnHand());
        }

        [Fact]
        public void ARefusedDocument_LeavesTheStockAndTheStoredDocumentsAsTheyWere()
        {
            KeepStockPerStore();
            var from = Save(new Store { Name = "Store 1" });
            var to = Save(new Store { Name = "Store 2" });
            var nuts = Save(new Product { ItemCode = "NUT", Name = "Nut", TypicalUnit = "PCS", Type = ProductType.Physical });
            var desks = Save(new Product { ItemCode = "DESK", Name = "Desk", TypicalUnit = "PCS", Type = ProductType.Physical });
            var stocks = container.Resolve<StockService>();
            // Store 1 holds 35 nuts and 4 desks; store 2 holds nothing.
            stocks.Buy(nuts, new StockUnit { Quantity = 35, UnitValue = 1m, StoreId = from.Id }, new EntityLink());
            stocks.Buy(desks, new StockUnit { Quantity = 4, UnitValue = 100m, StoreId = from.Id }, new EntityLink());
            // The transfer's nut line fits the stock, but its desk line asks for 9999 of the 4.
            var transfer = Save(new StockTransfer { SourceStoreId = from.Id, DestinationStoreId = to.Id, StockTransferLines =
            {
                new StockTransferLine { ProductId = nuts.Id, Item = "NUT", Quantity = 5, Unit = "PCS" },
                new StockTransferLine { ProductId = desks.Id, Item = "DESK", Quantity = 9999, Unit = "PCS" }
            } });
            var invoices = container.Resolve<InvoiceService>();
            var sale = NewInvoice(null, desks);
            sale.StoreId = from.Id;
            // The invoice asks for 50 of the 4 desks.
            sale.InvoiceLines.First().Quantity = 50;
            // Invoice count before the refusals, compared at the end.
            var stored = invoices.GetCollection().Count();

            // The transfer out is refused as a whole; the checks at the end show its nut line
            // moved nothing either.
            Assert.Contains("Out of Stock", Assert.Throws<ApplicationException>(() => container.Resolve<StockTransferService>().StockTransferOut(transfer.Id)).Message);
            // The invoice is refused and, per the count at the end, not stored.
            Assert.Contains("Out of Stock", Assert.Throws<ApplicationException>(() => invoices.Submit(sale)).Message);

            // The other documents posted line by line: a delivery note posted Delivered, a
            // register's sales bill, a material issue note whose two lines together ask too much.
            settings.Set<CRMConfiguration>().Configure(x => x.Invoicing.ProcessInventory, false);
            // Invoice stock posting is now off, so this invoice saves without stock; the retail
            // bill posts stock instead.
            settings.Set<CRMConfiguration>().Configure(x => x.Retail.ProcessInventory, true);
            var owed = invoices.Submit(new Invoice { CustomerName = "Walk-in", Status = InvoiceStatus.Open, InvoiceLines =
            {
                new InvoiceLine { ProductId = nuts.Id, Quantity = 5, UnitValue = 1m, Unit = "PCS" },
                new InvoiceLine { ProductId = desks.Id, Quantity = 50, UnitValue = 100m, Unit = "PCS" }
            } });
            var notes = container.Resolve<DeliveryNoteService>();
            // Completing the back order is refused while the owed desks exceed the stock.
            Assert.Contains("Out of Stock", Assert.Throws<ApplicationException>(() => notes.CompleteBackOrder(owed.Id)).Message);
            var bills = container.Resolve<SalesBillService>();
            // Bill count before the refused bill.
            var billed = bills.GetCollection().Count();
            // The nut line of 5 fits, the desk line of 50 does not, and the whole bill is refused.
            Assert.Contains("Out of Stock", Assert.Throws<ApplicationException>(() => bills.Submit(new SalesBill
            {
                Currency = new GrasslandCurrency(),
                Summary = new List<TaxChargeItem> { new TaxChargeItem { Name = "Total", Total = 5005m, FinalAmount = true } },
                SalesBillLines = { new SalesBillLine { ProductId = nuts.Id, Quantity = 5, UnitPrice = 1m }, new SalesBillLine { ProductId = desks.Id, Quantity = 50, UnitPrice = 100m } }
            })).Message);
            var steel = Save(new Product { ItemCode = "STEEL", Name = "Steel", TypicalUnit = "KG", Type = ProductType.Material });
            // 10 kg of steel in store 1.
            stocks.Buy(steel, new StockUnit { Quantity = 10, UnitValue = 1m, StoreId = from.Id }, new EntityLink());
            var materials = container.Resolve<MaterialProcessDTOService>();
            // Each line fits alone, but together they ask for 4 + 7 = 11 kg.
            var issue = materials.Submit(new MaterialIssueNote { WorkOrderId = Save(new WorkOrder { BillOfMaterialId = Save(new BillOfMaterial { ReferenceID = "BOM" }).Id, Quantity = 1 }).Id, StoreId = from.Id, MaterialIssueNoteLines =
            {
                new MaterialIssueNoteLine { No = 1, RawMaterialId = steel.Id, Quantity = 4, Unit = "KG" },
                new MaterialIssueNoteLine { No = 2, RawMaterialId = steel.Id, Quantity = 7, Unit = "KG" }
            } });
            // Processing the issue note is refused for the combined amount.
            Assert.Contains("Out of Stock", Assert.Throws<ApplicationException>(() => materials.Submit(new MaterialProcessDTO { Type = MaterialProcessType.MaterialIssueNote, MaterialIssueNoteId = issue.Id })).Message);

            // The refused delivery leaves the note Open.
            Assert.Equal(DeliveryNoteStatus.Open, notes.GetCollection("it.InvoiceId = " + owed.Id).Single().Status);
            Assert.Equal(billed, bills.GetCollection().Count());
            // Each stock row is where it started, 35, 4 and 10, so no line that fit was posted
            // before its document was refused.
            Assert.Equal(new[] { 35.0, 4.0, 10.0 }, new[] { nuts, desks, steel }.Select(x => stocks.GetCollection($"it.ProductId = {x.Id}").Single(y => y.StoreId == from.Id).Quantity));
            // The refused transfer created no rows in the destination store.
            Assert.Empty(stocks.GetCollection($"it.StoreId = {to.Id}"));
            // The only nut transaction is the purchase.
            Assert.Single(container.Resolve<IServiceBase<StockTransaction>>().GetCollection($"it.ProductId = {nuts.Id}"));
            // Apart from the owed invoice, the stored invoices are exactly those counted before.
            Assert.Equal(stored, invoices.GetCollection().Count(x => x.Id != owed.Id));
        }

        [Fact]
        public void AStockIssueOfASerialTheStoreDoesNotHold_IsRefusedBeforeAnyLinePosts()
        {
            KeepStockPerStore();
            var south = Save(new Store { Name = "South" });
            var nuts = Save(new Product { ItemCode = "SOUTH-NUT", Name = "Nut", TypicalUnit = "PCS", Type = ProductType.Physical });
            var drills = Save(new Product { ItemCode = "SOUTH-DRILL", Name = "Drill", TypicalUnit = "PCS", Type = ProductType.Physical });
            var stocks = container.Resolve<StockService>();
            stocks.Buy(nuts, new StockUnit { Quantity = 15, UnitValue = 1m, StoreId = south.Id }, new EntityLink());
            // Two drills, serials DRL-1 and DRL-2.
            stocks.Buy(drills, new StockUnit { Quantity = 2, UnitValue = 80m, StoreId = south.Id, Serials = new List<string> { "DRL-1", "DRL-2" } }, new EntityLink());
            var drill = new StockIssueLine { ProductId = drills.Id, Quantity = 1, Unit = "PCS" };
            // The line asks for serial DRL-9, which the store does not hold; the serials list is
            // set as a dynamic property and then serialized into the line.
            drill.Dynamic.SetProperty("Serials", new List<string> { "DRL-9" });
            drill.Dynamic.Serialize();
            // The nut line comes before the drill line, so a line-by-line posting would already
            // have moved nuts when the drill line fails.
            var issue = Save(new StockIssue { StoreId = south.Id, StockIssueLines = { new StockIssueLine { ProductId = nuts.Id, Quantity = 2, Unit = "PCS" }, drill } });

            // What the stock issue screen's Process (021 StockIssueV) calls.
            Assert.Equal("Can not find Stock with particular serial: DRL-9", Assert.Throws<ApplicationException>(() => container.Resolve<StockIssueService>().StockIssueProcessed(issue.Id)).Message);

            // Still 15 nuts: the issue was checked as a whole before any line posted.
            Assert.Equal(15, stocks.GetCollection($"it.ProductId = {nuts.Id}").Single().Quantity);
            // No stock issue transaction was recorded for the nuts.
            Assert.DoesNotContain(container.Resolve<IServiceBase<StockTransaction>>().GetCollection($"it.ProductId = {nuts.Id}"), x => x.TransactionType == StockTransactionType.StockIssue);
        }

        [Fact]
        public void QuotationSubmit_TotalsTheLinesItsTotalTypeCounts()
        {
            var quotations = container.Resolve<QuotationService>();
            var tax = Gst().Id;
            // The first line is numbered and worth 2 x 25 = 50; the optional cushion has no number
            // and is worth 50.
            Quotation Quote(QuotationSumType type) => quotations.Submit(new Quotation
            {
                CustomerName = "Walk-in",
                TotalType = type,
                TaxTableUsedId = tax,
                QuotationLines =
                {
                    new QuotationLine { No = 1, Description = "Chair", Quantity = 2, UnitValue = 25m },
                    new QuotationLine { Description = "Cushion (optional)", Quantity = 1, UnitValue = 50m }
                }
            });

            // All lines count: 100 + GST 6 = 106.
            Assert.Equal(106m, Quote(QuotationSumType.SumAll).Currency.Total);
            // Only the numbered line counts: 50 + ROUND(50 x 0.06, 2) = 53.
            Assert.Equal(53m, Quote(QuotationSumType.SumNumberedLine).Currency.Total);
        }

        [Fact]
        public void OpenDocumentsForReceipt_OfferTheCustomersInvoicesStillOwed()
        {
            var customer = Save(new Customer { Name = "Owing Ltd" });
            var invoices = container.Resolve<InvoiceService>();
            // One invoice per status for the same customer.
            var statuses = new[] { InvoiceStatus.Draft, InvoiceStatus.Open, InvoiceStatus.Processed, InvoiceStatus.PartialPaid, InvoiceStatus.Closed, InvoiceStatus.Canceled, InvoiceStatus.Recurring };
            // Maps each saved invoice's Id to its status, so the offered documents can be
            // translated back to statuses.
            var saved = statuses.ToDictionary(status =>
            {
                var invoice = NewInvoice(null);
                invoice.CustomerId = customer.Id;
                invoice.Status = status;
                return invoices.Submit(invoice).Id;
            }, status => status);

            // What the receipt screen's document search (034 PaymentLinesVM) asks for.
            var offered = container.Resolve<OpenDocumentForReceiptService>().GetCollection($"?query=&customerId={customer.Id}");

            // Only Open, Processed and PartialPaid are offered; ordering by the enum keeps the
            // check independent of the order the service returns.
            Assert.Equal(new[] { InvoiceStatus.Open, InvoiceStatus.Processed, InvoiceStatus.PartialPaid },
                offered.Where(x => x.DocumentType == "Invoice").Select(x => saved[x.Id]).OrderBy(x => x).ToArray());
        }

        /// <summary>
        /// A single line of 1 x value with no tax table, saved already Approved, so its total
        /// equals value.
        /// </summary>
        CreditNote ApprovedCreditNote(Customer customer, decimal value) => container.Resolve<CreditNoteService>().Submit(new CreditNote
        {
            CustomerId = customer.Id,
            CustomerName = customer.Name,
            BillTo = customer.Name,
            Status = CreditNoteStatus.Approved,
            CreditNoteLines = { new CreditNoteLine { Description = "Returned", Quantity = 1, UnitValue = value } }
        });

        /// <summary>A customer with a draft and an open invoice of 100 each.</summary>
        Customer CustomerWithADraftAndAnOpenInvoice(string name)
        {
            var customer = Save(new Customer { Name = name });
            foreach (var status in new[] { InvoiceStatus.Draft, InvoiceStatus.Open })
            {
                // Each invoice totals 100 with no tax table: 2 x 25 + 50.
                var invoice = NewInvoice(null);
                invoice.CustomerId = customer.Id;
                invoice.Status = status;
                container.Resolve<InvoiceService>().Submit(invoice);
            }
            return customer;
        }

        [Fact]
        public void CustomerAging_CountsTheIssuedInvoicesLessTheApprovedCreditNotes()
        {
            var customer = CustomerWithADraftAndAnOpenInvoice("Aging Ltd");
            var note = ApprovedCreditNote(customer, 25m);

            // What the customer screen (034 CustomerVM) shows.
            var aging = container.Resolve<AgingAccountItemService>().GetItem(customer.Id.ToString());

            // The note's total is its single line, 1 x 25.
            Assert.Equal(25m, note.Currency.Total);
            // The draft is left out, so 100 for the open invoice less 25 for the approved note
            // gives 75, in the under-thirty-days bucket for a new invoice.
            Assert.Equal(75m, aging.BelowThirty);
        }

        [Fact]
        public void ACreditNotePartlyApplied_IsOfferedForWhatIsLeftOfIt()
        {
            var customer = Save(new Customer { Name = "Credit Ltd" });
            // A credit of 25, of which the receipt below uses 10.
            var note = ApprovedCreditNote(customer, 25m);
            // The receipt screen (034 PaymentLinesVM) enters a credit note's line at its negated balance; 10 of it is used.
            container.Resolve<ReceiptProcessDTOService>().Submit(new ReceiptProcessDTO
            {
                Receipt = new Receipt
                {
                    CustomerId = customer.Id,
                    CustomerName = customer.Name,
                    Status = ReceiptStatus.Paid,
                    ReceiptLines = { new ReceiptLine { CreditNoteId = note.Id, Due = -25m, PaymentValue = -10m, Balance = -15m } }
                },
                PaidDocumentList = new List<Tuple<int, string>>()
            });

            // The query has no search text, only the customer.
            var offered = container.Resolve<OpenDocumentForReceiptService>().GetCollection($"?customerId={customer.Id}");

            // What is left of the note is offered, negated as the receipt screen enters it: -25 +
            // 10 = -15.
            Assert.Equal(-15m, offered.Single(x => x.DocumentType == "CreditNote" && x.Id == note.Id).Balance);
        }

        [Fact]
        public void InvoiceSubmit_WithAnInvalidTaxFormulaFailsAndSavesNothing()
        {
            var invoices = container.Resolve<InvoiceService>();
            var before = invoices.GetCollection().Count();

            // "+*" leaves the grand formula unparseable, so the submit throws.
            var error = Assert.Throws<ApplicationException>(() => invoices.Submit(NewInvoice(Gst("SUBTOTAL +* GST").Id)));

            // The error names the failing component's variable.
            Assert.Contains("TOTAL", error.Message);
            // The failed submit stored no invoice.
            Assert.Equal(before, invoices.GetCollection().Count());
        }

        [Fact]
        public void ReceiptProcess_LowersTheInvoiceBalanceAndMarksItPaidOnceListedAsPaid()
        {
            var invoice = container.Resolve<InvoiceService>().Submit(NewInvoice(null));
            var receipts = container.Resolve<ReceiptProcessDTOService>();
            var balances = container.Resolve<InvoiceListItemService>();
            // Reads the remaining balance from the invoice list service rather than from the
            // invoice itself.
            decimal Balance() => balances.Query(new QueryModel { Query = "it.Id = " + invoice.Id }).List.Single().Balance;
            // A receipt as the receipt screen (034 PaymentEditVM) saves a new one.
            Receipt Pay(decimal value, decimal balance) => new Receipt
            {
                CustomerName = "Walk-in",
                Status = ReceiptStatus.Paid,
                ReceiptLines = { new ReceiptLine { InvoiceId = invoice.Id, Due = balance + value, PaymentValue = value, Balance = balance } }
            };
            // NewInvoice without a tax table totals 100.
            Assert.Equal(100m, invoice.Currency.Total);

            // Pays 60 of 100; PaidDocumentList is empty because the invoice is not settled yet.
            var first = receipts.Submit(new ReceiptProcessDTO { Receipt = Pay(60m, 40m), PaidDocumentList = new List<Tuple<int, string>>() }).Receipt;

            // Numbered from the Receipt format made in the constructor.
            Assert.Matches(@"^RC \d{5}$", first.DocumentId);
            Assert.Equal(60m, first.Currency.Total);
            Assert.Equal(new[] { "Total", "Balance" }, first.Summary.Select(x => x.Name));
            Assert.Equal(40m, Balance());
            // A part payment marks the invoice PartialPaid.
            Assert.Equal(InvoiceStatus.PartialPaid, container.Resolve<InvoiceService>().GetItemById(invoice.Id).Status);

            // The last 40 clears it, and the invoice is listed as paid.
            receipts.Submit(new ReceiptProcessDTO { Receipt = Pay(40m, 0m), PaidDocumentList = new List<Tuple<int, string>> { Tuple.Create(invoice.Id, "Invoice") } });

            Assert.Equal(0m, Balance());
            // Listed as paid with nothing left, the invoice is Closed.
            Assert.Equal(InvoiceStatus.Closed, container.Resolve<InvoiceService>().GetItemById(invoice.Id).Status);
        }

        [Fact]
        public void ARExport_OfAnInvoiceWhoseTaxIsIncluded_TakesTheTaxOutOfTheBeforeTaxAmount()
        {
            var tax = Gst().Id;
            // The table's id, as text, marks its tax as included in the amount.
            settings.Set<EnterpriseConfiguration>().Configure(x => x.TransactionExport.InclusiveTaxIds, tax.ToString());
            var invoice = container.Resolve<InvoiceService>().Submit(NewInvoice(tax));

            // What the transaction export screen (034 TransactionExportVM) asks for.
            var row = container.Resolve<ARExportService>().Query(new QueryModel { StartDate = DateTime.Today, EndDate = DateTime.Today })
                .List.Single(x => x.DocumentNumber == invoice.DocumentId);

            Assert.True(row.InclusiveTax);
            // The row amount is the invoice total of 106, tax included.
            Assert.Equal(106m, row.Amount);
            // The tax and before-tax parts, rounded to cents, add back up to 106: 6.93 + 99.07.
            Assert.Equal(6.93m, Math.Round(row.TaxAmount, 2));
            Assert.Equal(99.07m, Math.Round(row.BeforeTaxAmount, 2));
        }

        [Fact]
        public void FirstRunNumbering_NumbersSalesOrdersAndTheOtherDocumentsThatCarryAFormat()
        {
            // What the first run (034 DataPreparationModule) prepares.
            container.Resolve<GrasslandDocumentService>().PrepareDocumentControls();

            var order = container.Resolve<SalesOrderService>().Submit(new SalesOrder { CustomerName = "Walk-in", SalesOrderLines = { new SalesOrderLine { Description = "Chair", Quantity = 1, UnitValue = 25m } } });

            // Sales order numbers have no space between prefix and digits.
            Assert.Matches(@"^SO\d{5}$", order.DocumentId);
            var types = container.Resolve<IServiceBase<DocumentControl>>().GetCollection().Select(x => x.DocumentTypeName);
            // Assert.Subset checks that every listed type is among the stored document controls;
            // other types may also exist.
            Assert.Subset(new HashSet<string>(types), new HashSet<string> { "Payment", "StockTransfer", "StockIssue", "StockReceive", "BillOfMaterial",
                "WorkOrder", "WorkSheet", "MaterialIssueNote", "MaterialReturnNote", "IndirectMaterialIssueNote" });
        }

        [Fact]
        public void SalesOrderSubmit_TotalsTheOrderThroughItsTaxTable()
        {
            var orders = container.Resolve<SalesOrderService>();

            // 2 x 50 = 100 before tax, so GST 6 and a total of 106.
            var order = orders.Submit(new SalesOrder { CustomerName = "Walk-in", TaxTableUsedId = Gst().Id, SalesOrderLines = { new SalesOrderLine { Description = "Chair", Quantity = 2, UnitValue = 50m } } });

            // After the tax rows, a sales order's summary adds Deposit and Balance.
            Assert.Equal(new[] { "Subtotal", "GST 6%", "Total", "Deposit", "Balance" }, order.Summary.Select(x => x.Name));
            Assert.Equal(106m, order.Currency.Total);
            // The total is stored, not only returned.
            Assert.Equal(106m, orders.GetItemById(order.Id).Currency.Total);
        }

        [Fact]
        public void VoidsAndCancels_ReturnTheStockOfTheSavedLines()
        {
            var crm = settings.Set<CRMConfiguration>();
            crm.Configure(x => x.Inventory.Enable, true);
            crm.Configure(x => x.Invoicing.ProcessInventory, true);
            crm.Configure(x => x.Invoicing.ReturnStock, true);
            // Each document type has its own switch for returning stock on cancel; all three are
            // on.
            crm.Configure(x => x.CashBill.ReturnStock, true);
            crm.Configure(x => x.Delivering.ReturnStock, true);
            settings.Set<EnterpriseConfiguration>().Configure(x => x.Inventory.Type, InventoryConfigurationType.Perpetual);
            var chair = Save(new Product { ItemCode = "STOOL", Name = "Stool", TypicalUnit = "PCS", Type = ProductType.Physical });
            var invoices = container.Resolve<InvoiceService>();
            var cashBills = container.Resolve<CashBillService>();
            var notes = container.Resolve<DeliveryNoteService>();
            var invoice = invoices.Submit(NewInvoice(null, chair));
            // Makes the invoice's delivery note.
            notes.CompleteBackOrder(invoice.Id);
            var note = notes.GetCollection("it.InvoiceId = " + invoice.Id).Single();
            var bill = cashBills.Submit(new CashBill { CustomerName = "Walk-in", Status = CashBillStatus.Closed, CashBillLines = { new CashBillLine { Description = "Stool", ProductId = chair.Id, Quantity = 3, UnitValue = 25m, Unit = "PCS" } } });
            // Cleared so only the voids and cancels below are counted.
            movements.Clear();

            // As the invoice, cash bill and delivery note screens void and cancel.
            invoice.Status = InvoiceStatus.Canceled;
            invoices.Submit(invoice);
            bill.Status = CashBillStatus.Canceled;
            cashBills.Submit(bill);
            note.Status = DeliveryNoteStatus.Cancelled;
            notes.Submit(note);

            Assert.Equal(new[] { chair.Id, chair.Id, chair.Id }, movements.Select(x => x.ProductId));
            // Each cancel returns the quantity of its saved line, in the order cancelled: invoice
            // 2, cash bill 3, note 2.
            Assert.Equal(new double?[] { 2, 3, 2 }, movements.Select(x => x.StockUnit.Quantity));
        }
    

        [Fact]
        public void Delivered_OnANoteAlreadyDelivered_IssuesNoStockAgain()
        {
            settings.Set<CRMConfiguration>().Configure(x => x.Inventory.Enable, true);
            settings.Set<EnterpriseConfiguration>().Configure(x => x.Inventory.Type, InventoryConfigurationType.Perpetual);
            var bench = Save(new Product { ItemCode = "BENCH", Name = "Bench", TypicalUnit = "PCS", Type = ProductType.Physical });
            var notes = container.Resolve<DeliveryNoteService>();
            var invoice = container.Resolve<InvoiceService>().Submit(NewInvoice(null, bench));
            // Makes the note; stock it posts is cleared before the call under test.
            notes.CompleteBackOrder(invoice.Id);
            var note = notes.GetCollection("it.InvoiceId = " + invoice.Id).Single();
            movements.Clear();

            // Delivered is called again on the note CompleteBackOrder produced.
            notes.Delivered(note.Id);

            // Nothing is posted a second time.
            Assert.Empty(movements);
        }

        [Fact]
        public void InvoiceListReport_ShowsTheInvoicesOfTheRangeUnderTheCompanyAndUser()
        {
            container.RegisterInstance<IGrasslandSecurityGuard>(new Clerk());
            // Uses an existing company profile if one exists; the report shows the first one.
            if (!container.Resolve<IServiceBase<CompanyProfile>>().GetCollection().Any())
                Save(new CompanyProfile { Name = "Obsa Trading" });
            var company = container.Resolve<IServiceBase<CompanyProfile>>().GetCollection().First().Name;
            var invoice = container.Resolve<InvoiceService>().Submit(NewInvoice(Gst().Id));
            // What the report screen (034 GenericReportGeneratorVM) hands the generator.
            var view = new DocumentViewData { DocumentName = "Invoice List", DocumentType = "Invoice List" };
            // Today's range, ending at midnight tomorrow; DateRange is the label the report
            // prints.
            view.Data.Start = DateTime.Today;
            view.Data.End = DateTime.Today.AddDays(1);
            view.Data.DateRange = "Today";

            // Viewer.Show turns the prepared report into lines of text for the assertions below.
            var page = Viewer.Show(container.Resolve<InvoiceListReportGenerator>().PrepareData(null, view));

            // After the first line come the title, company, range label and user.
            Assert.Equal(new[] { "Invoice List Report", company, "Today", "tester" }, page.Skip(1).Take(4));
            // Exactly one line holds the invoice number.
            var row = Assert.Single(page, x => x.Contains(invoice.DocumentId));
            // That line shows the customer column.
            Assert.Contains("| Walk-in |", row);
        }

        /// <summary>
        /// Turns inventory on with stock returned on cancel for invoices and cash bills, and keeps
        /// the Movements list in place, so each posting shows as an entry.
        /// </summary>
        void ReturnStockPerLine()
        {
            var crm = settings.Set<CRMConfiguration>();
            crm.Configure(x => x.Inventory.Enable, true);
            crm.Configure(x => x.Invoicing.ProcessInventory, true);
            crm.Configure(x => x.Invoicing.ReturnStock, true);
            crm.Configure(x => x.CashBill.ReturnStock, true);
            settings.Set<EnterpriseConfiguration>().Configure(x => x.Inventory.Type, InventoryConfigurationType.Perpetual);
        }

        [Fact]
        public void AVoidCashBillSavedAgain_ReturnsNoStockAgain()
        {
            ReturnStockPerLine();
            var lamp = Save(new Product { ItemCode = "LAMP", Name = "Lamp", TypicalUnit = "PCS", Type = ProductType.Physical });
            var cashBills = container.Resolve<CashBillService>();
            var bill = cashBills.Submit(new CashBill { CustomerName = "Walk-in", Status = CashBillStatus.Closed, CashBillLines = { new CashBillLine { Description = "Lamp", ProductId = lamp.Id, Quantity = 3, UnitValue = 25m, Unit = "PCS" } } });
            bill.Status = CashBillStatus.Canceled;
            // The first save of the cancelled bill returns its 3 lamps; the list is then cleared.
            cashBills.Submit(bill);
            movements.Clear();

            // The bill is already cancelled, so saving it again must return nothing.
            cashBills.Submit(bill);

            Assert.Empty(movements);
        }

        [Fact]
        public void AnOpenInvoiceEdited_PutsBackTheLinesItHadDelivered()
        {
            ReturnStockPerLine();
            var sofa = Save(new Product { ItemCode = "SOFA", Name = "Sofa", TypicalUnit = "PCS", Type = ProductType.Physical });
            var invoices = container.Resolve<InvoiceService>();
            var invoice = invoices.Submit(NewInvoice(null, sofa));
            movements.Clear();

            // An open invoice saved with its line changed, then cancelled, then saved once more.
            invoice.InvoiceLines.First().Quantity = 5;
            invoices.Submit(invoice);
            invoice.Status = InvoiceStatus.Canceled;
            invoices.Submit(invoice);
            invoices.Submit(invoice);

            // The edit returns the 2 first delivered and takes 5; the cancel returns 5; the third
            // save of a cancelled invoice posts nothing.
            Assert.Equal(new[] { "SalesReturn 2", "Sales 5", "SalesReturn 5" }, movements.Select(x => x.Type + " " + x.StockUnit.Quantity));
        }

        [Fact]
        public void CloseSalesReport_OfToday_CountsTheInvoicesPaidToday()
        {
            // Paid in full on the same day it was made.
            var invoice = container.Resolve<InvoiceService>().Submit(NewInvoice(null));
            container.Resolve<ReceiptProcessDTOService>().Submit(new ReceiptProcessDTO
            {
                Receipt = new Receipt { CustomerName = "Walk-in", Status = ReceiptStatus.Paid, ReceiptLines = { new ReceiptLine { InvoiceId = invoice.Id, Due = 100m, PaymentValue = 100m, Balance = 0m } } },
                PaidDocumentList = new List<Tuple<int, string>> { Tuple.Create(invoice.Id, "Invoice") }
            });

            // What the report's generator (012 CloseSalesReportGenerator) asks for on "Today".
            var rows = container.Resolve<CloseSalesReportService>().Query(new QueryModel { StartDate = DateTime.Today, EndDate = DateTime.Today.AddDays(1), Type = "Document.Date", QueryType = "DateTime" }).List;

            Assert.Contains(rows, x => x.DocumentId == invoice.DocumentId);
        }

        [Fact]
        public void SettlementReport_CountsAReceiptOfItsLastMinute()
        {
            container.RegisterType(typeof(ICollectionService<>), typeof(ServiceBase<>)); // as the shell (007 GrasslandBootstrapper) maps it
            var cash = Save(new PaymentMethod { Name = "Cash" });
            // A fixed time of day late in the day, so the query's end time comes only seconds
            // after it.
            var paidAt = new DateTime(2020, 3, 4, 17, 45, 20);
            var receipt = new Receipt { CustomerName = "Walk-in", Status = ReceiptStatus.Paid, PaymentMethodId = cash.Id };
            receipt.Document.Date = paidAt;
            receipt = container.Resolve<ReceiptService>().Submit(receipt);

            // What the register's summary print (034 SummaryTextPrinter) asks for, up to the moment it prints.
            var rows = container.Resolve<SettlementReportService>().Query(new SettlementReportItemQueryModel { StartDate = paidAt.Date, EndDate = paidAt.AddSeconds(10) }).List;

            Assert.Contains(rows, x => x.DocumentId == receipt.DocumentId);
        }

        [Fact]
        public void InvoicingTransactionHistory_ListsOnlyTheEntriesOfItsRange()
        {
            var old = NewInvoice(null);
            // Dated well before today, so it lies outside the range queried below.
            old.Document.Date = new DateTime(2019, 5, 6);
            old = container.Resolve<InvoiceService>().Submit(old);
            var today = container.Resolve<InvoiceService>().Submit(NewInvoice(null));

            // What the transaction history report (034 CRMDocumentManager, 012 InvoicingTransactionHistoryReportGenerator) asks for on "Today".
            var direct = container.Resolve<StatementofAccountService>().GetAllReceivableAccountItems(DateTime.Today, DateTime.Today.AddDays(1));
            var queried = container.Resolve<CustomerStatementofAccountItemService>().Query(new CustomerStatementofAccountItemQueryModel { StartDate = DateTime.Today, EndDate = DateTime.Today.AddDays(1), GetAllReceivableAccountItems = true }).List;

            foreach (var items in new[] { direct, queried })
            {
                Assert.Contains(items, x => x.DocumentId == today.DocumentId);
                // The old invoice must not appear in either list.
                Assert.DoesNotContain(items, x => x.DocumentId == old.DocumentId);
            }
        }

        [Fact]
        public void CustomerStatement_LeavesOutTheDraftInvoices()
        {
            var customer = CustomerWithADraftAndAnOpenInvoice("Draft Ltd");

            // What the customer screen (034 CustomerVM) and the invoice screen's credit limit check read.
            var statement = container.Resolve<CustomerStatementofAccountItemService>().Query(new CustomerStatementofAccountItemQueryModel { CustomerId = customer.Id }).List;

            // The draft is left out, so the last balance is the open invoice's 100, not 200.
            Assert.Equal(100m, statement.Last().Balance);
        }

        [Fact]
        public void AReceivedSalesReturnNote_LowersTheCustomersAgingAndStatement()
        {
            var customer = CustomerWithADraftAndAnOpenInvoice("Return Ltd");
            // What the credit note screen's Receive (034 CreditNoteActionVM) saves.
            var note = ApprovedCreditNote(customer, 25m);
            note.Status = CreditNoteStatus.Received;
            // Saving the approved note as Received, as the screen's Receive does.
            container.Resolve<CreditNoteService>().Submit(note);

            var aging = container.Resolve<AgingAccountItemService>().GetItem(customer.Id.ToString());
            var statement = container.Resolve<CustomerStatementofAccountItemService>().Query(new CustomerStatementofAccountItemQueryModel { CustomerId = customer.Id }).List;

            Assert.Equal(75m, aging.BelowThirty);
            // The received note lowers both the aging and the statement from 100 to 75.
            Assert.Equal(75m, statement.Last().Balance);
        }

        [Fact]
        public void AnOpenInvoiceSavedAgain_WithoutStockReturn_TakesNoStockAgain()
        {
            ReturnStockPerLine();
            // Stock return switched off after the helper turned it on.
            settings.Set<CRMConfiguration>().Configure(x => x.Invoicing.ReturnStock, false);
            var bed = Save(new Product { ItemCode = "BED", Name = "Bed", TypicalUnit = "PCS", Type = ProductType.Physical });
            var invoices = container.Resolve<InvoiceService>();
            var invoice = invoices.Submit(NewInvoice(null, bed));
            movements.Clear();

            // Saving the unchanged open invoice again posts no second sale.
            invoices.Submit(invoice);

            Assert.Empty(movements);
        }

        [Fact]
        public void InventorySalesReport_ListsAnInvoicesLineWithoutAProduct()
        {
            var invoice = container.Resolve<InvoiceService>().Submit(NewInvoice(null));

            // What the report screen (034 CRMDocumentManager) asks for on "Today".
            var rows = container.Resolve<InventorySalesReportService>().GetReport(DateTime.Today, DateTime.Today.AddDays(1));

            // The product-less Delivery line is still listed, with ItemId 0.
            Assert.Contains(rows, x => x.DocumentId == invoice.DocumentId && x.Description == "Delivery" && x.ItemId == 0);
        }

        [Fact]
        public void CustomerAging_LeavesOutTheRecurringTemplates()
        {
            var customer = CustomerWithADraftAndAnOpenInvoice("Template Ltd");
            // What the recurring screen (034 RecurringDocumentVM) saves as the template.
            var template = NewInvoice(null);
            template.CustomerId = customer.Id;
            // Saved as Recurring, the state the template has.
            template.Status = InvoiceStatus.Recurring;
            container.Resolve<InvoiceService>().Submit(template);

            var aging = container.Resolve<AgingAccountItemService>().GetItem(customer.Id.ToString());

            // The template is left out, so only the open invoice's 100 counts and the draft is
            // excluded as before.
            Assert.Equal(100m, aging.BelowThirty);
        }
    }
}
