/*
 * Defines the full Entity Framework model for sales, purchasing, stock, manufacturing, finance and
 * service documents, with one DbSet per entity type on top of the generic base context.
 * OnModelCreating runs the base setup first, then maps the invoice-to-lines relationship, the
 * self-referencing product category tree, and one precision rule for every decimal column.
 * EnterpriseContextInitializer migrates the database to the latest migration from the
 * Configuration class. EnterpriseSchemaInitializer lets any other context trigger that same build
 * by opening a short-lived EnterpriseContext.
 */
using Microsoft.Practices.Unity;
using System;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Data.Entity.ModelConfiguration.Configuration;
using System.Data.Entity.ModelConfiguration.Conventions;

namespace Grassland.Enterprise.Domain
{
    public class EnterpriseContext : Grassland.Domain.BaseContext<EnterpriseContext>
    {
        /// <summary>
        /// Hands the given string to the base context constructor; Unity does not call this one,
        /// because it picks the parameterless constructor marked InjectionConstructor.
        /// </summary>
        public EnterpriseContext(string ConnectionString) : base(ConnectionString)
        {

        }

        /// <summary>
        /// Default constructor
        /// </summary>
        [InjectionConstructor]
        public EnterpriseContext()
        {

        }

        #region Sales Documents

        public DbSet<Customer> Customers { get; set; }
        public DbSet<Invoice> Invoices { get; set; }
        public DbSet<InvoiceLine> InvoiceLines { get; set; }
        public DbSet<SalesOrder> SalesOrders { get; set; }
        public DbSet<SalesOrderLine> SalesOrderLines { get; set; }
        public DbSet<Receipt> Receipts { get; set; }
        public DbSet<CreditNote> CreditNotes { get; set; }
        public DbSet<CreditNoteLine> CreditNoteLines { get; set; }
        public DbSet<CashBill> CashBills { get; set; }
        public DbSet<CashBillLine> CashBillLines { get; set; }
        public DbSet<CompanyProfile> CompanyProfiles { get; set; }
        public DbSet<CompanyBranch> CompanyBranches { get; set; }
        public DbSet<DeliveryNote> DeliveryNotes { get; set; }
        public DbSet<DeliveryNoteLine> DeliveryNoteLines { get; set; }
        public DbSet<InterestEntity> InterestEntities { get; set; }
        public DbSet<EmailTemplate> EmailTemplates { get; set; }
        public DbSet<SalesBill> SalesBills { get; set; }

        /// <summary>
        /// Getting or setting <see cref="PaymentMethod"/>
        /// </summary>
        public DbSet<PaymentMethod> PaymentMethods { get; set; }

        /// <summary>
        /// Getting or setting <see cref="PaymentTerm"/>
        /// </summary>
        public DbSet<PaymentTerm> PaymentTerms { get; set; }

        /// <summary>
        /// Getting or setting <see cref="Currency"/>
        /// </summary>
        public DbSet<Currency> Currencies { get; set; }

        /// <summary>
        /// Getting or setting <see cref="Enterprise.Domain.RetailDiscount"/>
        /// </summary>
        public DbSet<RetailDiscount> RetailDiscounts { get; set; }

        /// <summary>
        /// Getting or setting <see cref="Enterprise.Domain.SalesPerson"/>
        /// </summary>
        public DbSet<SalesPerson> SalesPersons { get; set; }
        #endregion

        #region Purchase Documents
        public DbSet<ProductCategory> ProductCategories { get; set; }
        public DbSet<PurchaseOrder> PurchaseOrders { get; set; }
        public DbSet<PurchaseOrderLine> PurchaseOrderLines { get; set; }
        public DbSet<GoodsReceivedNote> GoodsReceivedNotes { get; set; }
        public DbSet<GoodsReceivedNoteLine> GoodsReceivedNoteLines { get; set; }
        public DbSet<Stock> Stocks { get; set; }
        public DbSet<StockTransaction> StockTransactions { get; set; }
        public DbSet<StockReceive> StockReceives { get; set; }
        public DbSet<StockIssue> StockIssues { get; set; }
        public DbSet<StockTransfer> StockTransfers { get; set; }
        public DbSet<StockSerial> StockSerials { get; set; }
        public DbSet<Payment> Payments { get; set; }
        public DbSet<Product> Products { get; set; }
        public DbSet<StockMovementReason> StockMovementReasons { get; set; }
        #endregion

        #region Manufacturing
        public DbSet<BillOfMaterial> BillOfMaterials { get; set; }
        public DbSet<Material> Materials { get; set; }
        public DbSet<WorkOrder> WorkOrders { get; set; }
        public DbSet<MaterialIssueNote> MaterialIssueNotes { get; set; }
        public DbSet<MaterialReturnNote> MaterialReturnNotes { get; set; }
        public DbSet<IndirectMaterialIssueNote> IndirectMaterialIssueNotes { get; set; }
        public DbSet<WorkOrderRequest> WorkOrderRequests { get; set; }
        #endregion

        #region Finance
        public DbSet<DebitNote> DebitNotes { get; set; }
        public DbSet<SelfBilledInvoice> SelfBilledInvoices { get; set; }
        #endregion

        #region Service
        public DbSet<PurchaseRequisition> PurchaseRequisitions { get; set; }
        public DbSet<Expense> Expenses { get; set; }
        public DbSet<PurchaseRequisitionLine> PurchaseRequisitionLines { get; set; }
        public DbSet<BusinessDynamicReport> BusinessDynamicReports { get; set; }
        public DbSet<PurchaseInvoice> PurchaseInvoices { get; set; }
        #endregion

        /// <summary>
        /// Runs the base model setup before adding the mappings of this context.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            #region Sales Documents Relationship

            // Each invoice line must belong to exactly one invoice through the non-nullable
            // InvoiceId. Deleting an invoice does not cascade to its lines, so the lines have to
            // be removed first or the foreign key blocks the delete.
            modelBuilder.Entity<Invoice>()
                .HasMany(x => x.InvoiceLines)
                .WithRequired(x => x.Invoice)
                .HasForeignKey(x => x.InvoiceId)
                .WillCascadeOnDelete(false);
            #endregion

            #region Child Category relationship

            // Builds the category tree: ParentCategory_Id is optional, so a null value marks a
            // root category, and ChildCategories lists every category whose key points at this
            // one.
            modelBuilder.Entity<ProductCategory>()
                .HasMany(x => x.ChildCategories)
                .WithOptional(x => x.ParentCategory)
                .HasForeignKey(x => x.ParentCategory_Id);
            #endregion
            //Convention for decimal type column
            modelBuilder.Conventions.Add(new DecimalPrecisonConvention());


        }
    }

    /// <summary>
    /// Decimal Precison Convection for this "Part Entity" model
    /// </summary>
    public class DecimalPrecisonConvention : Convention
    {
        /// <summary>
        /// Replaces Entity Framework's default decimal(18,2) with precision 15 and scale 5 for both
        /// decimal and decimal? properties. That leaves 10 digits before the point, so
        /// 1234567890.12345 fits but 12345678901 does not.
        /// </summary>
        public DecimalPrecisonConvention()
        {
            //For all non-nullable decimal type columns
            Properties<decimal>()
                .Configure(c => c.HasPrecision(15, 5));
            //For all nullable decimal type columns
            Properties<decimal?>()
                .Configure(c => c.HasPrecision(15, 5));
        }
    }

    /// <summary>
    /// Applies any pending migrations from EnterpriseContextMigrations.Configuration and then runs
    /// its Seed method.
    /// </summary>
    public class EnterpriseContextInitializer : MigrateDatabaseToLatestVersion<EnterpriseContext, Grassland.Enterprise.Domain.EnterpriseContextMigrations.Configuration>
    {
    }

    /// <summary>
    /// The initializer of a context over part of the enterprise tables (CRMContext, ERPContext): it
    /// makes no tables of its own, but has the enterprise context's initializer build the whole
    /// schema in the same database.
    /// </summary>
    public class EnterpriseSchemaInitializer : IDatabaseInitializer<DbContext>
    {
        /// <summary>
        /// The context argument is not used; the database that gets built is whichever one the
        /// parameterless EnterpriseContext connects to.
        /// </summary>
        public void InitializeDatabase(DbContext context)
        {
            // The using block disposes the temporary context once initialization has finished.
            using (var enterprise = new EnterpriseContext())
            {
                // Passing false runs the enterprise initializer only if it has not already run for
                // EnterpriseContext in this app domain, so repeated calls do no extra work.
                enterprise.Database.Initialize(false);
            }
        }
    }
}
