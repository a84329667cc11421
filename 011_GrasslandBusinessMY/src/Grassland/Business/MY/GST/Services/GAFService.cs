/*
 * Builds a container of GST audit records from the company's documents. Purchase orders become
 * purchase rows, and sales bills, cash bills, invoices and credit notes become supply rows, one
 * per document line. GetContainer loads the documents with their lines through the injected
 * services and turns every line into a record through GAFPurchaseItem or the gafSupplyItem
 * overloads. It then adds a company header and a footer of counts and sums. Each line's tax comes
 * from a charge processor picked by the document's tax table and cached per instance, and
 * foreign-currency amounts are converted with the currency's rate.
 */
namespace Grassland.Business.MY.GST.Services
{
  using Grassland.Business.MY.GST.Domains;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Grassland.Foundation;
  using Microsoft.Practices.Unity;
  using Grassland.Enterprise.Common;
  using Grassland.Enterprise.Domain;
  using ObsaLin.Common;

  /// <summary>
  /// Its injected services and caches live as long as the instance, so a ProductList or tax
  /// processor loaded earlier is reused by every later GetContainer call.
  /// </summary>
  public class GAFService
  {
    /// <summary>
    /// Properties marked Dependency are filled by Unity property injection after construction, so
    /// they are still null inside the constructor; only the product service arrives through the
    /// constructor.
    /// </summary>
    [Dependency]
    public IConfigurationManager ConfigurationManager
    {
      get;
      set;
    }

    [Dependency]
    public IServiceBase<PurchaseOrder> PurchaseOrders
    {
      get;
      set;
    }

    [Dependency]
    public IServiceBase<SalesBill> SalesBills
    {
      get;
      set;
    }

    [Dependency]
    public IServiceBase<Invoice> Invoices
    {
      get;
      set;
    }


    [Dependency]
    public IServiceBase<CashBill> CashBills
    {
      get;
      set;
    }

    [Dependency]
    public IServiceBase<CreditNote> CreditNotes
    {
      get;
      set;
    }

    [Dependency]
    public IServiceBase<CompanyProfile> CompanyProfiles
    {
      get;
      set;
    }

    [Dependency]
    public IServiceBase<TaxTable> TaxTable
    {
      get;
      set;
    }

    [Dependency]
    public ReportSummaryProcessor SummaryProcessor
    {
      get;
      set;
    }

    [Dependency]
    public IServiceBase<Currency> Currencies
    {
      get;
      set;
    }

    public List<Product> ProductList { get; set; }

    public GAFService(IServiceBase<Product> products)
    {
      // Copies the whole product collection once into a list. The supply builders search this list
      // by ProductId for each line instead of querying the service, so products added after
      // construction are not found.
      this.ProductList = products.GetCollection().ToList(); //optimize for performance
    }



    /// <summary>
    /// Keyed by tax table id. It holds both the processors built here and the summary processor
    /// stored as a fallback.
    /// </summary>
    private readonly Dictionary<int, GrasslandTaxChargeProcessor> taxChargeProcessors = new Dictionary<int, GrasslandTaxChargeProcessor>();

    /// <summary>
    /// The tax of a document comes from the tax table it used, set up as the document services do;
    /// a document with no table, or a table not found, keeps the summary processor's.
    /// </summary>
    private GrasslandTaxChargeProcessor taxChargeProcessor(int? taxTableUsedId)
    {
      if (!taxTableUsedId.HasValue)
        return SummaryProcessor.TaxChargeProcessor;
      if (!taxChargeProcessors.ContainsKey(taxTableUsedId.Value))
      {
        // GetItem takes the id as a string.
        var tax = TaxTable.GetItem(taxTableUsedId.Value.ToString());
        var processor = SummaryProcessor.TaxChargeProcessor;
        if (tax != null)
        {
          processor = new GrasslandTaxChargeProcessor();
          processor.SetSettings(tax.Settings);
        }
        // The fallback is cached too, so later calls for the same id skip TaxTable.GetItem even
        // when it returned null.
        taxChargeProcessors[taxTableUsedId.Value] = processor;
      }
      return taxChargeProcessors[taxTableUsedId.Value];
    }

    public List<GAFPurchase> GACPurchaseList = new List<GAFPurchase>();
    public List<GAFSupply> GACSupplyList = new List<GAFSupply>();
    /// <summary>
    /// GetContainer replaces this list on every call before adding the company to it, and the
    /// returned container holds that list.
    /// </summary>
    public List<GAFCompany> GACCompanyList = new List<GAFCompany>();

    /// <summary>
    /// Builds one purchase row from an order line. The line's own No is used as the line number,
    /// with a missing No written as "0", while the supply rows use the line's position instead.
    /// </summary>
    public GAFPurchase GAFPurchaseItem(PurchaseOrder purchase, PurchaseOrderLine purchaseLine)
    {
      GAFPurchase entry = new GAFPurchase();

      entry.SupplierName = purchase.VendorName;
      entry.InvoiceDate = purchase.Document.Date;
      entry.InvoiceNo = purchase.SupplierInvoice;
      entry.LineNumber = purchaseLine.No.GetValueOrDefault().ToString();
      entry.ProductDescription = purchaseLine.Description ?? "";
      entry.TaxCode = purchaseLine.TaxChargeCode;

      // A ForeignCurrencyId of 0 takes the line total as the local value; any other id converts
      // the total through that currency's rate.
      if (purchase.Currency.ForeignCurrencyId == 0)
      {
        entry.PurchaseValue = purchaseLine.Total.GetValueOrDefault();
        // ProcessTax runs on this one line only. Just the results with codes ZR, SR or GST are
        // summed, so a line taxed under any other code, or with no results, gets a GST amount of
        // 0.
        entry.PurchaseValueGSTAmount = taxChargeProcessor(purchase.TaxTableUsedId).ProcessTax(new List<ITaxable>() { purchaseLine }, null).Where(x => x.TaxCode == "ZR" || x.TaxCode == "SR" || x.TaxCode == "GST").Sum(x => x.Total).GetValueOrDefault();

      }
      else
      {
        // First throws InvalidOperationException if no currency has the document's id. The
        // currency collection is fetched again for each line.
        var currency = Currencies.GetCollection().First(x => x.Id == purchase.Currency.ForeignCurrencyId);
        entry.ForeignCurrencyCode = currency.Name;
        entry.PurchaseForeignCurrencyAmount = purchaseLine.Total.GetValueOrDefault();
        entry.PurchaseCurrencyPurchaseAmountGST =
          taxChargeProcessor(purchase.TaxTableUsedId).ProcessTax(new List<ITaxable>() { purchaseLine }, null).Where(x => x.TaxCode == "ZR" || x.TaxCode == "SR" || x.TaxCode == "GST").Sum(x => x.Total).GetValueOrDefault();
        // Local values are the foreign amounts times the rate. For example, Rate 4.2 with a line
        // total of 100 and GST of 6 gives PurchaseValue 420 and PurchaseValueGSTAmount 25.2. The
        // foreign-only fields are not set for local-currency orders.
        entry.PurchaseValue = currency.Rate * entry.PurchaseForeignCurrencyAmount;
        entry.PurchaseValueGSTAmount = currency.Rate * entry.PurchaseCurrencyPurchaseAmountGST;
      }


      return entry;
    }

    /// <summary>
    /// Supply row for a sales bill line. The customer is always written as "(Retail)" rather than
    /// taken from the bill.
    /// </summary>
    private GAFSupply gafSupplyItem(SalesBill salesBill, SalesBillLine line)
    {
      GAFSupply entry = new GAFSupply();

      entry.CustomerName = "(Retail)";
      entry.InvoiceDate = salesBill.Document.Date;
      entry.InvoiceNo = salesBill.DocumentId;
      // Line numbers are one-based positions in the bill's line list, found by IndexOf, so the
      // first line is "1".
      entry.LineNumber = (salesBill.SalesBillLines.IndexOf(line) + 1).ToString();
      {
        // The description is the product's item code, not the line text. A product missing from
        // ProductList leaves ProductDescription unset, and a null item code gives an empty string.
        var product = this.ProductList.FirstOrDefault(x => x.Id == line.ProductId);
        if (product != null)
        {
          entry.ProductDescription = product.ItemCode ?? "";
        }
      }
      entry.TaxCode = line.TaxChargeCode;

      // Local and converted amounts follow the same rules as the purchase rows, with the sales
      // fields in place of the purchase fields.
      if (salesBill.Currency.ForeignCurrencyId == 0)
      {
        entry.SalesValue = line.Total.GetValueOrDefault();
        entry.SalesValueGSTAmount = taxChargeProcessor(salesBill.TaxTableUsedId).ProcessTax(new List<ITaxable>() { line }, null).Where(x => x.TaxCode == "ZR" || x.TaxCode == "SR" || x.TaxCode == "GST").Sum(x => x.Total).GetValueOrDefault();
      }
      else
      {
        var currency = Currencies.GetCollection().First(x => x.Id == salesBill.Currency.ForeignCurrencyId);
        entry.ForeignCurrencyCode = currency.Name;
        entry.SalesForeignCurrencyAmount = line.Total.GetValueOrDefault();
        entry.SalesCurrencySalesAmountGST = taxChargeProcessor(salesBill.TaxTableUsedId).ProcessTax(new List<ITaxable>() { line }, null).Where(x => x.TaxCode == "ZR" || x.TaxCode == "SR" || x.TaxCode == "GST").Sum(x => x.Total).GetValueOrDefault();
        entry.SalesValue = currency.Rate * entry.SalesForeignCurrencyAmount;
        entry.SalesValueGSTAmount = currency.Rate * entry.SalesCurrencySalesAmountGST;
      }

      return entry;
    }

    /// <summary>
    /// Works like the sales bill builder, except that the customer name is taken from the cash
    /// bill.
    /// </summary>
    private GAFSupply gafSupplyItem(CashBill cashBill, CashBillLine line)
    {
      GAFSupply entry = new GAFSupply();

      entry.CustomerName = cashBill.CustomerName;
      entry.InvoiceDate = cashBill.Document.Date;
      entry.InvoiceNo = cashBill.DocumentId;
      entry.LineNumber = (cashBill.CashBillLines.IndexOf(line) + 1).ToString();
      {
        var product = this.ProductList.FirstOrDefault(x => x.Id == line.ProductId);
        if (product != null)
        {
          entry.ProductDescription = product.ItemCode ?? "";
        }
      }
      entry.TaxCode = line.TaxChargeCode;

      if (cashBill.Currency.ForeignCurrencyId == 0)
      {
        entry.SalesValue = line.Total.GetValueOrDefault();
        entry.SalesValueGSTAmount = taxChargeProcessor(cashBill.TaxTableUsedId).ProcessTax(new List<ITaxable>() { line }, null).Where(x => x.TaxCode == "ZR" || x.TaxCode == "SR" || x.TaxCode == "GST").Sum(x => x.Total).GetValueOrDefault();
      }
      else
      {
        var currency = Currencies.GetCollection().First(x => x.Id == cashBill.Currency.ForeignCurrencyId);
        entry.ForeignCurrencyCode = currency.Name;
        entry.SalesForeignCurrencyAmount = line.Total.GetValueOrDefault();
        entry.SalesCurrencySalesAmountGST = taxChargeProcessor(cashBill.TaxTableUsedId).ProcessTax(new List<ITaxable>() { line }, null).Where(x => x.TaxCode == "ZR" || x.TaxCode == "SR" || x.TaxCode == "GST").Sum(x => x.Total).GetValueOrDefault();
        entry.SalesValue = currency.Rate * entry.SalesForeignCurrencyAmount;
        entry.SalesValueGSTAmount = currency.Rate * entry.SalesCurrencySalesAmountGST;
      }

      return entry;
    }

    /// <summary>
    /// Works like the sales bill builder, except that the customer name is taken from the invoice.
    /// </summary>
    private GAFSupply gafSupplyItem(Invoice invoice, InvoiceLine line)
    {
      GAFSupply entry = new GAFSupply();

      entry.CustomerName = invoice.CustomerName;
      entry.InvoiceDate = invoice.Document.Date;
      entry.InvoiceNo = invoice.DocumentId;
      entry.LineNumber = (invoice.InvoiceLines.IndexOf(line) + 1).ToString();
      {
        var product = this.ProductList.FirstOrDefault(x => x.Id == line.ProductId);
        if (product != null)
        {
          entry.ProductDescription = product.ItemCode ?? "";
        }
      }
      entry.TaxCode = line.TaxChargeCode;

      if (invoice.Currency.ForeignCurrencyId == 0)
      {
        entry.SalesValue = line.Total.GetValueOrDefault();
        entry.SalesValueGSTAmount = taxChargeProcessor(invoice.TaxTableUsedId).ProcessTax(new List<ITaxable>() { line }, null).Where(x => x.TaxCode == "ZR" || x.TaxCode == "SR" || x.TaxCode == "GST").Sum(x => x.Total).GetValueOrDefault();
      }
      else
      {
        var currency = Currencies.GetCollection().First(x => x.Id == invoice.Currency.ForeignCurrencyId);
        entry.ForeignCurrencyCode = currency.Name;
        entry.SalesForeignCurrencyAmount = line.Total.GetValueOrDefault();
        entry.SalesCurrencySalesAmountGST = taxChargeProcessor(invoice.TaxTableUsedId).ProcessTax(new List<ITaxable>() { line }, null).Where(x => x.TaxCode == "ZR" || x.TaxCode == "SR" || x.TaxCode == "GST").Sum(x => x.Total).GetValueOrDefault();
        entry.SalesValue = currency.Rate * entry.SalesForeignCurrencyAmount;
        entry.SalesValueGSTAmount = currency.Rate * entry.SalesCurrencySalesAmountGST;
      }

      return entry;
    }

    /// <summary>
    /// Credit note rows are negated so that they lower the footer's supply sums.
    /// </summary>
    private GAFSupply gafSupplyItem(CreditNote creditNote, CreditNoteLine line)
    {
      GAFSupply entry = new GAFSupply();

      entry.CustomerName = creditNote.CustomerName;
      entry.InvoiceDate = creditNote.Document.Date;
      entry.InvoiceNo = creditNote.DocumentId;
      entry.LineNumber = (creditNote.CreditNoteLines.IndexOf(line) + 1).ToString();
      {
        var product = this.ProductList.FirstOrDefault(x => x.Id == line.ProductId);
        if (product != null)
        {
          entry.ProductDescription = product.ItemCode ?? "";
        }
      }
      entry.TaxCode = line.TaxChargeCode;

      if (creditNote.Currency.ForeignCurrencyId == 0)
      {
        // For example, a local line total of 50 with GST of 3 gives SalesValue -50 and
        // SalesValueGSTAmount -3.
        entry.SalesValue = -line.Total.GetValueOrDefault();
        entry.SalesValueGSTAmount = -taxChargeProcessor(creditNote.TaxTableUsedId).ProcessTax(new List<ITaxable>() { line }, null).Where(x => x.TaxCode == "ZR" || x.TaxCode == "SR" || x.TaxCode == "GST").Sum(x => x.Total).GetValueOrDefault();
      }
      else
      {
        var currency = Currencies.GetCollection().First(x => x.Id == creditNote.Currency.ForeignCurrencyId);
        entry.ForeignCurrencyCode = currency.Name;
        entry.SalesForeignCurrencyAmount = -line.Total.GetValueOrDefault();
        entry.SalesCurrencySalesAmountGST = -taxChargeProcessor(creditNote.TaxTableUsedId).ProcessTax(new List<ITaxable>() { line }, null).Where(x => x.TaxCode == "ZR" || x.TaxCode == "SR" || x.TaxCode == "GST").Sum(x => x.Total).GetValueOrDefault();
        // The negation happens before the rate is applied, so the converted values are negative
        // too: -50 at Rate 4.2 gives -210.
        entry.SalesValue = currency.Rate * entry.SalesForeignCurrencyAmount;
        entry.SalesValueGSTAmount = currency.Rate * entry.SalesCurrencySalesAmountGST;
      }

      return entry;
    }

    /// <summary>
    /// query is joined to each status filter with AND, so it has to be a condition that every
    /// document service accepts. The trailing strings name related collections loaded with each
    /// document, which the SelectMany calls below read.
    /// </summary>
    public GAFcontainer GetContainer(string query = null)
    {
      var purchaOrders = PurchaseOrders.GetCollection(query + " AND " + DocumentStatusQuery.GenerateNot(PurchaseOrderStatus.Canceled), "PurchaseOrderLines");
      // Voided and cancelled documents are left out.
      var salesBills = SalesBills.GetCollection(query + " AND " + DocumentStatusQuery.GenerateNot(SalesBillStatus.Void), "SalesBillLines", "Customer");
      var invoice = Invoices.GetCollection(query + " AND " + DocumentStatusQuery.GenerateNot(InvoiceStatus.Canceled), "InvoiceLines");
      var cashBill = CashBills.GetCollection(query + " AND " + DocumentStatusQuery.GenerateNot(CashBillStatus.Canceled), "CashBillLines");
      var creditNote = CreditNotes.GetCollection(query + " AND " + DocumentStatusQuery.GenerateNot(CreditNoteStatus.Canceled), "CreditNoteLines");
      // Each line becomes one record, in document order and then line order within each document.
      var purchase = purchaOrders.SelectMany(x => x.PurchaseOrderLines, (order, purchaseLine) => this.GAFPurchaseItem(order, purchaseLine)).ToList();
      var invoiceSupply = salesBills.SelectMany(x => x.SalesBillLines, (salesBill, line) => this.gafSupplyItem(salesBill, line)).ToList();
      var invoiceGACSupplyList = invoice.SelectMany(x => x.InvoiceLines, (document, line) => this.gafSupplyItem(document, line)).ToList();
      var cashBillGACSupplyList = cashBill.SelectMany(x => x.CashBillLines, (document, line) => this.gafSupplyItem(document, line)).ToList();
      var creditNoteGACSupplyList = creditNote.SelectMany(x => x.CreditNoteLines, (document, line) => this.gafSupplyItem(document, line)).ToList();
      // Union orders the rows as sales bills, cash bills, invoices, then credit notes. It keeps
      // only the first of any rows that are equal under GAFSupply's equality.
      var supply = invoiceSupply.Union(cashBillGACSupplyList).Union(invoiceGACSupplyList).Union(creditNoteGACSupplyList).ToList();

      this.GACCompanyList = new List<GAFCompany>();
      // With no company profile the list stays empty and the container carries no company.
      if (this.CompanyProfiles.GetCollection().Any())
      {
        // Only the first profile is used, and only for its name. The registration number, GST
        // number, period, product version and GAF version come from the Malaysia configuration
        // instead.
        var companyProfile = this.CompanyProfiles.GetCollection().First();

        this.GACCompanyList.Add(new GAFCompany()
        {
          CompanyName = companyProfile.Name ?? "",
          CompanyBRN = this.ConfigurationManager
           .Set<MalaysiaBusinessConfiguration>()
           .Get(x => x.CompanyProfile.CompanyRegisrationNumber) ?? "",
          CompanyGSTnumber = this.ConfigurationManager
           .Set<MalaysiaBusinessConfiguration>()
           .Get(x => x.CompanyProfile.CompanyGSTNumber) ?? "",

          PeriodStart = this.ConfigurationManager
           .Set<MalaysiaBusinessConfiguration>()
           .Get(x => x.CompanyProfile.PeriodStart),
          PeriodEnd = this.ConfigurationManager
           .Set<MalaysiaBusinessConfiguration>()
           .Get(x => x.CompanyProfile.PeriodEnd),
          ProductVersion = this.ConfigurationManager
           .Set<MalaysiaBusinessConfiguration>()
           .Get(x => x.CompanyProfile.ProductVersion) ?? "",
          FileCreationDate = DateTime.Now.Date,
          GAFVersion = this.ConfigurationManager
           .Set<MalaysiaBusinessConfiguration>()
           .Get(x => x.CompanyProfile.GAFVersion) ?? ""
        });
      }

      // The footer sums are in local currency and include the negative credit note amounts. The
      // ledger fields are fixed at zero because no ledger entries are built, so the ledger list
      // is empty.
      var footer = new GAFFooter()
      {
        PurchaseCount = purchase.Count(),
        PurchaseAmountSum = purchase.Sum(x => x.PurchaseValue),
        PurchaseGSTAmountGST = purchase.Sum(x => x.PurchaseValueGSTAmount),

        SupplyCount = supply.Count,
        SupplyAmountSum = supply.Sum(x => x.SalesValue),
        SupplyGSTAmountSum = supply.Sum(x => x.SalesValueGSTAmount),


        LedgerCount = 0,
        DebitSum = 0,
        CreditSum = 0,
        BalanceSum = 0
      };



      // Footer is a one-element list, and Ledger is a new empty list on each call.
      var GAFcontainer = new GAFcontainer()
      {
        Companies = this.GACCompanyList,
        Purchases = purchase,
        Supplies = supply,
        Ledger = new List<GAFLedger>(),
        Footer = new List<GAFFooter> { footer }
      }; 

      return GAFcontainer;
    }
  }
}
