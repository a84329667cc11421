/*
 * Tests the point-of-sale and sales-settings view models and services against the shared test
 * database. The constructor fills a new Unity container for each test. It registers stub license
 * and security objects, the event and region services, the data contexts under their names, open
 * generic service mappings and closed mappings for the CRM services, then registers a
 * configuration manager built from that container. Tests store entities through Save and open edit
 * screens with Open's relative URIs. Where a screen saves in the background, a test swaps in
 * InlineContext around the command and then polls the store for the result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Xml.Serialization;
using Grassland.Business;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.BusinessDomain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Enterprise.Domain.DTO.Accounts;
using Grassland.Foundation;
using Grassland.Services;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using ObsaLin.Common;
using ObsaLin.Services;
using Xunit;

namespace ObsaLin.Applications.Tests
{
    /// <summary>
    /// The point of sale and the sales settings, through the view models and services their screens
    /// resolve. The container holds what the shell registers, and what ObsaLinModule.Initialize and
    /// the shell's GenericServiceRegistry give the CRM screens: Initialize names WPF views and cannot
    /// run here, so its "ObsaLinData" line is repeated, and the services the registry finds beside the
    /// program are registered by hand. The register itself (SalesRegisterVM), its selection grid and
    /// cash-register keypads hold WPF images (PresentationCore) and cannot be built here, so its other
    /// dependencies and the services of its Pay are tested.
    /// </summary>
    [Collection("Database")]
    public class PointOfSaleTests
    {
        /// <summary>
        /// License manager that never reports a recheck, accepts every Validate call and returns
        /// null from CheckLicense and GetFeatures.
        /// </summary>
        class NoRecheck : ILicenseManager
        {
            public bool Rechecking => false;
            public void Validate() { }
            public LicenseValidationResult CheckLicense(bool reload = false) => null;
            public string GetFeatures(string key) => null;
        }

        /// <summary>
        /// One instance serves as both the security guard and the authentication manager: every
        /// rule is authorized, every credential accepted, the user is "cashier", and its three
        /// events accept subscriptions but neither keep nor raise them.
        /// </summary>
        class Guard : IGrasslandSecurityGuard, IGrasslandAuthenticationManager
        {
            public string CurrentUser => "cashier";
            public bool Authorized(string rule) => true;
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
            public IPrincipal UserPrincipal { get; set; }
            public bool ValidateUser(string username, string password) => true;
            public string Password { get; set; }
            public string[] GetRoles(string username) => new string[0];
        }

        /// <summary>Runs posted continuations on the calling thread, as the window's thread would.</summary>
        class InlineContext : SynchronizationContext
        {
            /// <summary>
            /// Invokes the callback at once on whatever thread posts it, so work a view model
            /// marshals back to the captured context runs without a dispatcher loop.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => d(state);
        }

        /// <summary>
        /// xUnit builds the class once per test, so each test gets its own container and
        /// registrations made inside one test do not reach another.
        /// </summary>
        readonly IUnityContainer container = new UnityContainer();
        /// <summary>
        /// Shared by the tests and, through the IConfigurationManager registration, by every view
        /// model resolved here, so a setting a test configures is the one the screen reads.
        /// </summary>
        readonly GrasslandConfigurationManager settings;

        public PointOfSaleTests()
        {
            var guard = new Guard();
            // The unnamed IGrasslandDataContext maps to EnterpriseContext and the named ones to
            // the other contexts; the open generic mappings send every IServiceBase<T>,
            // IAsyncServiceBase<T> and IAsyncCollectionService<T> without a closed registration to
            // ServiceBase<T>.
            container.RegisterInstance<IEventAggregator>(new EventAggregator())
                .RegisterInstance<IRegionManager>(new RegionManager())
                .RegisterInstance<ILicenseManager>(new NoRecheck())
                .RegisterInstance<IGrasslandSecurityGuard>(guard)
                .RegisterInstance<IGrasslandAuthenticationManager>(guard)
                .RegisterInstance(new ExceptionManager())
                .RegisterInstance<IRuntimeStorage>(new Grassland.RuntimeStorage())
                .RegisterType<IGrasslandDataContext, EnterpriseContext>()
                .RegisterType<IGrasslandDataContext, GrasslandDataContext>("Data")
                .RegisterType(typeof(IServiceBase<>), typeof(ServiceBase<>))
                .RegisterType(typeof(IAsyncServiceBase<>), typeof(ServiceBase<>))
                .RegisterType(typeof(IAsyncCollectionService<>), typeof(ServiceBase<>));
            // ObsaLinModule.Initialize's own line.
            container.RegisterType<IGrasslandDataContext, CRMContext>("ObsaLinData");
            // Found beside the program by the shell's GenericServiceRegistry.
            container.RegisterType<IServiceBase<SalesBill>, SalesBillService>()
                .RegisterType<IServiceBase<Product>, ObsaLin.Services.ProductService>()
                .RegisterType<IServiceBase<ARExport>, ARExportService>()
                .RegisterType<IServiceBase<CashBookExport>, CashBookExportService>()
                .RegisterType<IServiceBase<CashBookTransactionExport>, CashBookTransactionExportService>()
                .RegisterType<IServiceBase<DetailInvoiceTransactionExport>, ARInvoiceDetailExportService>()
                .RegisterType<IServiceBase<DetailPaymentTransactionExport>, ARPaymentDetailExportService>();
            // Built only after the mappings above, because resolving the ConfigurationSetting
            // service needs the open generic mapping and the data contexts; registered as an
            // instance right after so later resolves share this one manager.
            settings = new GrasslandConfigurationManager(container.Resolve<IServiceBase<ConfigurationSetting>>(), new ExceptionManager(), new GrasslandLocalSettingsManager(), new NoRecheck());
            container.RegisterInstance<IConfigurationManager>(settings);
        }

        /// <summary>
        /// Submits through whatever IServiceBase&lt;T&gt; the container maps, so SalesBill and
        /// Product go through their own services and other types through ServiceBase&lt;T&gt;; the
        /// returned entity gives tests its Id.
        /// </summary>
        T Save<T>(T item) where T : GrasslandEntity, new() => container.Resolve<IServiceBase<T>>().Submit(item);

        /// <summary>
        /// A navigation context with no navigation service, whose relative URI carries the query
        /// parameters, such as "CurrencyEditV?id=5", that OnNavigatedTo reads.
        /// </summary>
        static NavigationContext Open(string uri) => new NavigationContext(null, new Uri(uri, UriKind.Relative));

        [Fact]
        public void AtLogOn_TheRegistersReceiptPrinterAndTheSalesActionsResolve_WithTheDefaultTaxTable()
        {
            var taxes = new TaxChargeSettings();
            // A single component, the grand total, summing the lines; the GUID suffix keeps the
            // table name unique in a database shared by every test in the collection.
            taxes.TaxComponents.Add(new TaxChargeSetting { VariableName = "TOTAL", ShortName = "Grand Total", Formula = "SUM", Grand = true });
            var table = new TaxTable { Name = "Retail" + Guid.NewGuid().ToString("N"), Settings = taxes };
            // The dynamic part is serialized before the table is saved.
            table.Dynamic.Serialize();
            Save(table);
            // The log-on handler is expected to pick this table up as the default, which the
            // "Grand Total" assertion below checks.
            settings.Set<Grassland.Enterprise.Common.EnterpriseConfiguration>().Configure(x => x.TaxCharge.DefaultTaxTableName, table.Name);

            // The module's UserLogOn handler, as the guard raises it (Initialize subscribes it).
            typeof(ObsaLinModule).GetMethod("SecurityGuard_UserLogOn", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(new ObsaLinModule { Container = container }, null);

            // Resolving RetailSalesActionVM after the handler runs shows what its receipt printer
            // was given.
            var printer = container.Resolve<RetailSalesActionVM>().ReceiptTextPrinter;
            // One line of 1 x 2.00 yields exactly one tax item, the grand component; Single throws
            // if the default table gave more or none.
            Assert.Equal("Grand Total", printer.TaxChargeProcessor.ProcessTax(new List<ITaxable> { new SalesBillLine { Quantity = 1, UnitPrice = 2m } }).Single().Name);
            Assert.NotNull(container.Resolve<SlipPrinter>());
            Assert.NotNull(container.Resolve<BarcodeEnterVM>());
            // The settlement report items resolve through the open generic mapping, since no
            // closed service is registered for them.
            Assert.NotNull(container.Resolve<IServiceBase<SettlementReportItem>>());
        }

        [Fact]
        public void APaidBill_IsStoredWithItsTotalAndItsSummary()
        {
            // As the register's Pay builds it: 2 x 4.50 + 3.00, paid 10 cash and 2 card.
            var bill = new SalesBill
            {
                Currency = new GrasslandCurrency(),
                Summary = new List<TaxChargeItem>
                {
                    new TaxChargeItem { Name = "Total", Total = 12m, FinalAmount = true },
                    new TaxChargeItem { Name = "Cash", Total = 10m },
                    new TaxChargeItem { Name = "Card", Total = 2m }
                },
                SalesBillLines = { new SalesBillLine { Quantity = 2, UnitPrice = 4.50m }, new SalesBillLine { Quantity = 1, UnitPrice = 3m } }
            };

            // Goes through SalesBillService, the closed registration, rather than
            // ServiceBase<SalesBill>.
            container.Resolve<IServiceBase<SalesBill>>().Submit(bill);

            var stored = container.Resolve<IServiceBase<SalesBill>>().GetItemById(bill.Id);
            // 12 matches both the FinalAmount summary item and the lines, 2 x 4.50 + 1 x 3.00.
            Assert.Equal(12m, stored.Currency.Total);
            // Rows come back in the order submitted; "0.##" drops trailing zeros, so 12m prints as
            // "12". Total is nullable, hence Value.
            Assert.Equal(new[] { "Total 12", "Cash 10", "Card 2" }, stored.Summary.Select(x => x.Name + " " + x.Total.Value.ToString("0.##")));
        }

        [Fact]
        public void ACategoryPrinter_IsReadSettingBySetting_WithItsDefaults()
        {
            // As the settings screen stores them.
            var retail = settings.Set<CRMConfiguration>();
            // Only three settings are written; Width and the rest of Category1Printer keep their
            // defaults.
            retail.Configure(x => x.Retail.Category1Printer.Enable, true);
            retail.Configure(x => x.Retail.Category1Printer.PrinterName, "KITCHEN");
            retail.Configure(x => x.Retail.Category1Printer.CategoryNames, "Drinks, Desserts");

            // Configure takes a selector for one category printer's settings and returns the
            // printer configuration read setting by setting.
            var printer = container.Resolve<SlipPrinter>().Configure(x => x.Retail.Category1Printer);

            Assert.True(printer.Enable);
            Assert.Equal("KITCHEN", printer.PrinterName);
            // Width was never written, so 32 is the default supplied when it is read.
            Assert.Equal(32, printer.Width);
            // The stored text "Drinks, Desserts" is split at the comma and trimmed into two names.
            Assert.Equal(new[] { "Drinks", "Desserts" }, printer.CategoryNames);
            // No Category2Printer setting is written anywhere here, so Enable reads as false.
            Assert.False(container.Resolve<SlipPrinter>().Configure(x => x.Retail.Category2Printer).Enable);
        }

        [Fact]
        public void AKitchenSlip_ReadsTheProductsCategoriesOnTheSalesContext()
        {
            var drinks = Save(new ProductCategory { Name = "Drinks" });
            // ServiceBase<Product> is resolved as a concrete class, not through the
            // IServiceBase<Product> mapping, so these saves skip ObsaLin.Services.ProductService.
            var products = container.Resolve<ServiceBase<Product>>();
            var tea = products.Submit(new Product { ItemCode = "TEA", Name = "Tea", ProductCategoryId = drinks.Id });
            // Rice has no category, so the Drinks-only printer leaves it off the slip.
            var rice = products.Submit(new Product { ItemCode = "RICE", Name = "Rice" });
            // Configured from an object rather than stored settings: 20 characters wide, Drinks
            // only.
            var printer = container.Resolve<SlipPrinter>().Configure(new CategoryPrinterConfiguration { Width = 20, CategoryNames = "Drinks" });

            var slip = printer.Slip(new[]
            {
                new CartListItem { ProductId = tea.Id, Item = "Tea", Quantity = 2 },
                new CartListItem { ProductId = rice.Id, Item = "Rice", Quantity = 1 }
            }, "SB 00001");

            // Each row is padded to the width of 20: "Order" plus 7 spaces plus "SB 00001", twenty
            // dashes, then "Tea" plus 16 spaces plus the quantity 2.
            Assert.Equal(new[] { "Order       SB 00001", new string('-', 20), "Tea                2" }, slip);
        }

        [Fact]
        public void ADiscountEdited_KeepsItsType()
        {
            // Saved with Percentage so the test can tell whether the edit resets the type.
            var discount = Save(new RetailDiscount { Name = "Ten", Type = RetailDiscountType.Percentage, Rate = 10 });
            var editor = container.Resolve<RetailDiscountEditVM>();
            // OnNavigatedTo loads the stored discount by the id in the query string.
            editor.OnNavigatedTo(Open("RetailDiscountEditV?id=" + discount.Id));
            Assert.Equal(RetailDiscountType.Percentage, editor.Type);

            editor.Model.Name = "Ten off";
            // The current context is kept, InlineContext stands in during Execute, and the old one
            // is restored right after; Execute can return before the save finishes.
            var window = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new InlineContext());
            editor.SaveCommand.Execute(null);
            SynchronizationContext.SetSynchronizationContext(window);
            var stored = container.Resolve<IServiceBase<RetailDiscount>>();
            // Polls up to 100 times at 50 ms, about five seconds, until the new name is stored; if
            // it never is, the assertion still runs against the stored record.
            for (var i = 0; i < 100 && stored.GetItemById(discount.Id).Name != "Ten off"; i++) Thread.Sleep(50);

            Assert.Equal(RetailDiscountType.Percentage, stored.GetItemById(discount.Id).Type);
        }

        [Fact]
        public void ANewCurrency_OpensInTheCurrentFormat()
        {
            var editor = container.Resolve<CurrencyEditVM>();
            editor.OnNavigatedTo(Open("CurrencyEditV"));

            // Opening without an id gives a new model whose sample is 123456789 in the current
            // culture's currency format, for example "$123,456,789.00" under en-US.
            Assert.Equal(123456789.ToString("c", CultureInfo.CurrentCulture.NumberFormat), editor.Model.SampleFormat);
        }

        [Fact]
        public void AStoredCurrency_IsEditedInItsOwnFormat()
        {
            // Clone gives a writable copy, so the symbol changes without touching the culture
            // itself.
            var format = (NumberFormatInfo)CultureInfo.CurrentCulture.NumberFormat.Clone();
            format.CurrencySymbol = "US$";
            var usd = new Currency { Name = "USD", Symbol = "US$", Rate = 4.5m };
            using (var text = new StringWriter())
            {
                // The currency's format is kept as the XML that XmlSerializer writes for the
                // NumberFormatInfo.
                new XmlSerializer(typeof(NumberFormatInfo)).Serialize(text, format);
                usd.CurrencyFormat = text.ToString();
            }
            usd = Save(usd);
            var editor = container.Resolve<CurrencyEditVM>();
            editor.OnNavigatedTo(Open("CurrencyEditV?id=" + usd.Id));

            // Only the rate is edited; the poll waits for 4.60 to reach the store before checking
            // that the symbol survived the save.
            editor.Model.Rate = 4.60m;
            var window = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new InlineContext());
            editor.SaveCommand.Execute(null);
            SynchronizationContext.SetSynchronizationContext(window);
            var stored = container.Resolve<IServiceBase<Currency>>();
            for (var i = 0; i < 100 && stored.GetItemById(usd.Id).Rate != 4.60m; i++) Thread.Sleep(50);

            Assert.Equal("US$", stored.GetItemById(usd.Id).Symbol);
        }

        [Fact]
        public void ADeliveryNotePreviewed_KeepsItsNumber()
        {
            var editor = container.Resolve<DeliveryNoteEditVM>();
            editor.Model = new DeliveryNote { DocumentId = "DN 00007" };

            // Previewing must not renumber or clear the note's DocumentId.
            editor.PreviewCommand.Execute(null);

            Assert.Equal("DN 00007", editor.Model.DocumentId);
        }

        [Fact]
        public void TheDeliveryNoteList_FindsANoteByItsInvoicesNumber()
        {
            var documents = container.Resolve<GrasslandDocumentService>();
            // Created only if missing, since earlier tests may already have made it in the shared
            // database; "INV {0:D5}" numbers serial 7 as "INV 00007".
            if (!documents.CheckDocumentControlExists("Invoice"))
                documents.AddDocumentControl("Invoice", "Invoice", "INV {0:D5}", "-{0:D2}");
            var invoice = Save(new Invoice { CustomerName = "Acme" });
            var note = Save(new DeliveryNote { InvoiceId = invoice.Id });
            // A note with no invoice, which the query must leave out.
            Save(new DeliveryNote());
            var list = container.Resolve<DeliveryNotesAsyncVM>();

            list.SelectedQuery = "Invoice No";
            // The query text is the invoice's serial number alone, not its formatted DocumentId.
            list.QueryText = invoice.Document.Serial.ToString();
            list.Refresh();

            // Only the note linked to the invoice is listed; Items is read right after Refresh
            // returns.
            Assert.Equal(new[] { note.Id }, list.Items.Select(x => x.Id));
        }

        [Fact]
        public void TheReceiptList_FindsTodaysReceiptsByDate()
        {
            var receipt = Save(new Receipt { CustomerName = "Acme" });
            var list = container.Resolve<PaymentsAsyncVM>();

            list.SelectedQuery = "Receipt Date";
            // No query text is set, so only the date choice applies; Contains rather than an exact
            // list because other tests' receipts are in the same database.
            list.Refresh();

            Assert.Contains(receipt.Id, list.Items.Select(x => x.Id));
        }

        [Fact]
        public void AReceiptOpened_KeepsItsPaymentMethod()
        {
            Save(new PaymentMethod { Name = "Cash" });
            // Cash is saved as well, so the cheque is not the only method the list offers.
            var cheque = new PaymentMethod { Name = "Cheque", SortOrder = 1 };
            cheque.Dynamic.Serialize();
            cheque = Save(cheque);
            var receipt = Save(new Receipt { PaymentMethodId = cheque.Id });
            var editor = container.Resolve<PaymentEditVM>();
            // The list is read before navigation so it is filled when the editor is built.
            Assert.NotEmpty(editor.PaymentMethodList); // read by the screen's list as it is built

            editor.OnNavigatedTo(Open("PaymentEditV?id=" + receipt.Id));

            // The selection follows the receipt's PaymentMethodId, not the first entry of the
            // list.
            Assert.Equal(cheque.Id, editor.SelectedPaymentMethod.Id);
        }

        [Fact]
        public void ADeliveryNoteScreen_KeepsItsNote_WhenAnotherNoteIsRefreshed()
        {
            var shown = new DeliveryNote { Id = 1 };
            var actions = container.Resolve<DeliveryNoteActionVM>();
            actions.Model = shown;

            // A refresh for note 2 is published while note 1 is shown; Assert.Same checks that the
            // model reference is not replaced.
            container.Resolve<IEventAggregator>().GetEvent<Grassland.Infrastructure.Event.RefreshEvent<DeliveryNote>>().Publish(new DeliveryNote { Id = 2 });

            Assert.Same(shown, actions.Model);
        }

        [Fact]
        public void ACustomersProductScreen_KeepsItsCustomer_WhenAnotherCustomerIsRefreshed()
        {
            var shown = new Customer { Id = 1 };
            var screen = container.Resolve<ProductforCustomerVM>();
            screen.Model = shown;

            // Same check for customers: a refresh for customer 2 must leave customer 1 on the
            // screen.
            container.Resolve<IEventAggregator>().GetEvent<Grassland.Infrastructure.Event.RefreshEvent<Customer>>().Publish(new Customer { Id = 2 });

            Assert.Same(shown, screen.Model);
        }

        /// <summary>A receipt's third-party QR plug-in, as a plug-in assembly holds it.</summary>
        public static class ReceiptPlugIn
        {
            public static string Qr(string branch, string user, string bill, string amount, string date)
            {
                // Records the bill argument in the AppDomain's data so the test can see the call,
                // which may come on another thread.
                AppDomain.CurrentDomain.SetData("ReceiptPlugIn", bill);
                return bill;
            }
        }

        [Fact]
        public void AReceipt_CallsTheThirdPartyPlugIn_InTheAssemblyItNames()
        {
            var plugIn = settings.Set<CRMConfiguration>();
            plugIn.Configure(x => x.Retail.Receipt.ThirdPartyIntegration.Enable, true);
            // The assembly is located by file path, the type by FullName, which for this nested
            // class joins the outer and inner names with '+'.
            plugIn.Configure(x => x.Retail.Receipt.ThirdPartyIntegration.AssemblyName, typeof(ReceiptPlugIn).Assembly.Location);
            plugIn.Configure(x => x.Retail.Receipt.ThirdPartyIntegration.TypeFullName, typeof(ReceiptPlugIn).FullName);
            plugIn.Configure(x => x.Retail.Receipt.ThirdPartyIntegration.MethodInvoke, "Qr");

            // The printer is built by hand with its settings and interaction service instead of
            // being resolved.
            new ReceiptTextPrinter(settings) { ConfigurationManager = settings, InteractionService = container.Resolve<Grassland.Applications.GrasslandInteractionService>() }
                .Print(new SalesBill { DocumentId = "SB 00009", Currency = new GrasslandCurrency(), Summary = new List<TaxChargeItem>() }, false);
            // Polls for up to about five seconds, since the plug-in call need not finish before
            // Print returns.
            for (var i = 0; i < 100 && AppDomain.CurrentDomain.GetData("ReceiptPlugIn") == null; i++) Thread.Sleep(50);
            // Disabled before the assertion, so later tests run without the plug-in even when the
            // assertion fails.
            plugIn.Configure(x => x.Retail.Receipt.ThirdPartyIntegration.Enable, false);

            // The plug-in received the bill's DocumentId as its bill argument.
            Assert.Equal("SB 00009", AppDomain.CurrentDomain.GetData("ReceiptPlugIn"));
        }

        [Fact]
        public void TransactionExport_Resolves()
        {
            Assert.NotNull(container.Resolve<TransactionExportVM>());
        }

        [Fact]
        public void AQifExportWhoseSaveIsCancelled_KeepsTheLastExportDate()
        {
            var accounting = settings.Set<Grassland.Enterprise.Common.AccountingConfiguration>();
            // An empty account name list is stored before the export runs.
            accounting.Configure(x => x.AccountNames, new List<Grassland.Enterprise.Common.AccountName>());
            var before = accounting.Get(x => x.LastExportDate);
            // The user closes the save dialog with Cancel.
            EventHandler cancel = (s, e) => { foreach (System.Windows.Forms.Form dialog in new System.Collections.ArrayList(System.Windows.Forms.Application.OpenForms)) dialog.DialogResult = System.Windows.Forms.DialogResult.Cancel; };
            System.Windows.Forms.Application.Idle += cancel;
            // The idle handler is removed in finally, so a failing export does not leave it
            // cancelling dialogs in later tests.
            try { container.Resolve<ExportQIFVM>().ExportCommand.Execute(null); }
            finally { System.Windows.Forms.Application.Idle -= cancel; }

            // A cancelled save must leave LastExportDate as it was read before the export.
            Assert.Equal(before, settings.Set<Grassland.Enterprise.Common.AccountingConfiguration>().Get(x => x.LastExportDate));
        }

        [Fact]
        public void AnInvoiceWithoutAContactPerson_FillsItsEmail()
        {
            Save(new CompanyProfile { Name = "Shop" });
            var email = new EmailTemplate { Subject = "@DocumentName", Content = "Dear @ContactPerson," };

            // The invoice has no contact person, so @ContactPerson becomes empty text while
            // @DocumentName becomes "INV 00009".
            container.Resolve<EmailPlaceholderProcessor>().Process(email, new Invoice { DocumentId = "INV 00009", Currency = new GrasslandCurrency() });

            Assert.Equal(new[] { "INV 00009", "Dear ," }, new[] { email.Subject, email.Content });
        }

        [Fact]
        public void ASavedCashBillsLine_TakesTheProductOfTheCodeTypedOnIt()
        {
            // Registered inside the test because the constructor maps only the other open generic
            // services.
            container.RegisterType(typeof(ICollectionService<>), typeof(ServiceBase<>)); // as the shell (007 GrasslandBootstrapper) maps it
            var cup = container.Resolve<ServiceBase<Product>>().Submit(new Product { ItemCode = "CUP", Name = "Cup" });
            // The line's item "CU" matches no product code, so it is saved without a product.
            var bill = Save(new CashBill { CashBillLines = { new CashBillLine { No = 1, Item = "CU", Quantity = 1 } } });
            var lines = container.Resolve<CashBillLinesVM>();
            lines.Model = container.Resolve<IServiceBase<CashBill>>().GetItemById(bill.Id, "CashBillLines", "CashBillReceipts"); // as CashBillEditVM opens it

            var line = lines.CashBillLines.Single();
            var window = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new InlineContext());
            // Typing the full code "CUP" on the loaded line should look up the product, possibly
            // in the background, hence the polling below.
            line.Model.Item = "CUP";
            SynchronizationContext.SetSynchronizationContext(window);
            for (var i = 0; i < 100 && line.Model.ProductId == null; i++) Thread.Sleep(50);

            // The product found for "CUP" is the one saved at the start of the test.
            Assert.Equal(cup.Id, line.Model.ProductId);
        }

        [Fact]
        public void ASavedQuotationsLine_TakesTheProductOfTheCodeTypedOnIt()
        {
            var jug = container.Resolve<ServiceBase<Product>>().Submit(new Product { ItemCode = "JUG", Name = "Jug" });
            // As with the cash bill, "JU" matches no product code, so the saved line has no
            // product.
            var quotation = Save(new Quotation { CustomerName = "Acme", QuotationLines = { new QuotationLine { No = 1, Item = "JU", Quantity = 1 } } });
            var lines = container.Resolve<QuotationLinesVM>();
            lines.Model = container.Resolve<IServiceBase<Quotation>>().GetItemById(quotation.Id, "QuotationLines"); // as QuotationEditVM opens it

            var line = lines.QuotationLines.Single();
            var window = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new InlineContext());
            line.Model.Item = "JUG";
            SynchronizationContext.SetSynchronizationContext(window);
            for (var i = 0; i < 100 && line.Model.ProductId == null; i++) Thread.Sleep(50);

            Assert.Equal(jug.Id, line.Model.ProductId);
        }

        [Fact]
        public void ACancelledSalesReturnNote_CannotBeReceived()
        {
            var actions = container.Resolve<CreditNoteActionVM>();
            actions.Model = new CreditNote { Type = CreditNoteType.SalesReturn, Status = CreditNoteStatus.Cancelled };

            // A sales return note that is already cancelled cannot be marked as received.
            Assert.False(actions.ReturnedProcessCommand.CanExecute(null));
        }

        [Fact]
        public void ACashBillOfASalesOrder_OpensWithTheSalesOrderFeatureOff()
        {
            // The sales order feature is switched off before the screen reads its settings.
            settings.Set<CRMConfiguration>().Configure(x => x.SalesOrder.Enable, false);
            container.RegisterType(typeof(ICollectionService<>), typeof(ServiceBase<>)); // as the shell (007 GrasslandBootstrapper) maps it
            var order = Save(new SalesOrder { CustomerName = "Acme" });
            // Its customer search names WPF views, so the screen is built with what opening a bill reads.
            var editor = new CashBillEditVM(container, container.Resolve<IEventAggregator>(), settings)
            {
                ConfigurationManager = settings,
                SalesOrders = container.Resolve<IServiceBase<SalesOrder>>(),
                CashBillLines = container.Resolve<CashBillLinesVM>()
            };

            // Setting Model is what opening a bill does; the editor must still find the bill's
            // order with the feature off.
            editor.Model = new CashBill { SalesOrderId = order.Id };

            Assert.Equal(order.Id, editor.SelectedSalesOrder.Id);
        }

        [Fact]
        public void ACreditNoteWithoutAnInvoice_IsApproved()
        {
            var tab = container.Resolve<CreditNoteTabVM>();
            // The note is saved first, so its status is read back from the store after approval.
            tab.Model = Save(new CreditNote { CustomerName = "Acme", BillTo = "Main Street" });

            tab.ApproveCommand.Execute(null);

            Assert.Equal(CreditNoteStatus.Approved, container.Resolve<IServiceBase<CreditNote>>().GetItemById(tab.Model.Id).Status);
        }

        [Fact]
        public void AReceiptOpenedForAnInvoice_TakesTheInvoicesCustomer()
        {
            // Registered only here, because opening a receipt for an invoice reads the open
            // documents through this service.
            container.RegisterType<IServiceBase<DocumentListItem>, OpenDocumentForReceiptService>(); // found beside the program
            var documents = container.Resolve<GrasslandDocumentService>();
            if (!documents.CheckDocumentControlExists("Invoice"))
                documents.AddDocumentControl("Invoice", "Invoice", "INV {0:D5}", "-{0:D2}");
            var invoice = Save(new Invoice { CustomerName = "Acme" });
            var editor = container.Resolve<PaymentEditVM>();

            // The invoiceid parameter starts a new receipt for that invoice rather than opening a
            // stored receipt.
            editor.OnNavigatedTo(Open("PaymentEditV?invoiceid=" + invoice.Id));

            Assert.Equal("Acme", editor.Model.CustomerName);
        }

        class FailingInvoices : ServiceBase<Invoice>
        {
            /// <summary>
            /// Every save fails, so the generation must deal with the exception.
            /// </summary>
            public override Invoice Submit(Invoice model) => throw new InvalidOperationException("The database is down");
        }

        [Fact]
        public void AGeneratedInvoiceWhoseSaveFails_IsReadyToSaveAgain()
        {
            var generation = container.Resolve<InvoiceGenerationVM>();
            generation.Service = new FailingInvoices();
            // Starts as Ready so the first change recorded is the move to Saving.
            var item = new DocumentGenerationVM { Model = new Invoice(), Status = GenerationStatus.Ready };
            generation.GeneratedInvoices = new System.Collections.ObjectModel.ObservableCollection<DocumentGenerationVM> { item };
            var statuses = new List<GenerationStatus>();
            // Records the status on every property change, so extra notifications would show up in
            // the joined string.
            item.PropertyChanged += (s, e) => statuses.Add(item.Status);

            generation.AcceptCommand.Execute(null);
            // Waits up to about five seconds for two changes, since the accept runs in the
            // background.
            for (var i = 0; i < 100 && statuses.Count < 2; i++) Thread.Sleep(50);

            // The status goes to Saving, then back to Ready after the failed save, with no other
            // change in between.
            Assert.Equal("Saving Ready", string.Join(" ", statuses));
        }
    }
}
