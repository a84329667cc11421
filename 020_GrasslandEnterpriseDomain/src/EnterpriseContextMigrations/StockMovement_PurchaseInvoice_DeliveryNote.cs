/*
 * An Entity Framework 6 code-first migration that adds purchase invoices, their lines and stock
 * movement reasons to the schema, and links payment lines to purchase invoices. Up also makes the
 * delivery note's invoice reference optional, and Down undoes all of it. Across both methods, the
 * foreign key and index on DeliveryNotes.InvoiceId are dropped before that column is altered and
 * recreated after it, because the column cannot be changed while they depend on it.
 */
namespace Grassland.Enterprise.Domain.EnterpriseContextMigrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class StockMovement_PurchaseInvoice_DeliveryNote : DbMigration
    {
        public override void Up()
        {
            // The constraint goes first and the index second, so nothing still uses the index when
            // it is removed; both come back at the end of Up.
            DropForeignKey("dbo.DeliveryNotes", "InvoiceId", "dbo.Invoices");
            DropIndex("dbo.DeliveryNotes", new[] { "InvoiceId" });
            // Most date fields here are plain strings, while ProvisionalExpirationDate,
            // CreationDate and LastUpdateDate are required DateTime columns. Precision 15 with
            // scale 5 leaves 10 integer digits, so the largest value is 9999999999.99999. Every
            // foreign key column is a nullable int, so an invoice may lack a vendor, store,
            // branch, tax table or purchase order, and each one gets its own index. This table
            // must exist before the lines table and PaymentLines point at it.
            CreateTable(
                "dbo.PurchaseInvoices",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Description = c.String(maxLength: 4000),
                        DocumentDescription = c.String(maxLength: 4000),
                        DocumentPrefix = c.String(maxLength: 4000),
                        DocumentNumber = c.String(maxLength: 4000),
                        EmissionDate = c.String(maxLength: 4000),
                        ExpirationDate = c.String(maxLength: 4000),
                        ApprovedDate = c.String(maxLength: 4000),
                        AnnulledDate = c.String(maxLength: 4000),
                        Subtotal = c.Decimal(nullable: false, precision: 15, scale: 5),
                        IVA = c.Decimal(nullable: false, precision: 15, scale: 5),
                        DocumentType = c.Int(nullable: false),
                        Total = c.Decimal(nullable: false, precision: 15, scale: 5),
                        VendorId = c.Int(),
                        TaxationType = c.Int(nullable: false),
                        TaxTableUsedId = c.Int(),
                        StoreId = c.Int(),
                        Observations = c.String(maxLength: 4000),
                        BranchId = c.Int(),
                        PurchaseOrderId = c.Int(),
                        ProvisionalExpirationDate = c.DateTime(nullable: false),
                        VendorLocation = c.String(maxLength: 4000),
                        DocumentStatus = c.Int(nullable: false),
                        CreditDays = c.Int(nullable: false),
                        AnnulledReason = c.String(maxLength: 4000),
                        DocumentPostedSynced = c.Boolean(nullable: false),
                        VendorReference = c.String(maxLength: 4000),
                        Provisional = c.Boolean(nullable: false),
                        UserCreation = c.String(maxLength: 4000),
                        CreationDate = c.DateTime(nullable: false),
                        LastUpdateUser = c.String(maxLength: 4000),
                        LastUpdateDate = c.DateTime(nullable: false),
                        Active = c.Boolean(nullable: false),
                        AdditionalData = c.String(),
                        TimeStampValue = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.CompanyBranches", t => t.BranchId)
                .ForeignKey("dbo.PurchaseOrders", t => t.PurchaseOrderId)
                .ForeignKey("dbo.Stores", t => t.StoreId)
                .ForeignKey("dbo.TaxTables", t => t.TaxTableUsedId)
                .ForeignKey("dbo.Vendors", t => t.VendorId)
                .Index(t => t.VendorId)
                .Index(t => t.TaxTableUsedId)
                .Index(t => t.StoreId)
                .Index(t => t.BranchId)
                .Index(t => t.PurchaseOrderId);
            
            // PurchaseInvoiceId is required and uses cascadeDelete, so deleting an invoice deletes
            // its lines. ProductId is also required but has no cascade, so a product cannot be
            // deleted while lines still use it. ReasonId gets no foreign key in this migration.
            CreateTable(
                "dbo.PurchaseInvoiceLines",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        ProductId = c.Int(nullable: false),
                        LineDescription = c.String(maxLength: 4000),
                        LineAmount = c.Decimal(precision: 15, scale: 5),
                        M3 = c.Double(),
                        Length = c.Double(),
                        CostCenterId = c.Int(),
                        MeasurementUnitOrderId = c.Int(),
                        LineSerie = c.String(maxLength: 4000),
                        LineLote = c.String(maxLength: 4000),
                        ReasonId = c.Int(),
                        LineAnnulledReason = c.String(maxLength: 4000),
                        LineAdditionalData = c.String(),
                        PurchaseInvoiceId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Products", t => t.ProductId)
                .ForeignKey("dbo.PurchaseInvoices", t => t.PurchaseInvoiceId, cascadeDelete: true)
                .Index(t => t.PurchaseInvoiceId)
                .Index(t => t.ProductId);
            
            // This table stands alone, with no foreign keys in or out, so its place in the order
            // does not matter.
            CreateTable(
                "dbo.StockMovementReasons",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Reason = c.String(maxLength: 4000),
                        Description = c.String(maxLength: 4000),
                        StockMovementType = c.Int(nullable: false),
                        UserCreation = c.String(maxLength: 4000),
                        CreationDate = c.DateTime(nullable: false),
                        LastUpdateUser = c.String(maxLength: 4000),
                        LastUpdateDate = c.DateTime(nullable: false),
                        Active = c.Boolean(nullable: false),
                        AdditionalData = c.String(),
                        TimeStampValue = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            // The new column is nullable, so existing payment lines get null and need no purchase
            // invoice.
            AddColumn("dbo.PaymentLines", "PurchaseInvoiceId", c => c.Int());
            // Existing InvoiceId values are kept, and new delivery notes may now have none.
            AlterColumn("dbo.DeliveryNotes", "InvoiceId", c => c.Int());
            CreateIndex("dbo.DeliveryNotes", "InvoiceId");
            CreateIndex("dbo.PaymentLines", "PurchaseInvoiceId");
            AddForeignKey("dbo.PaymentLines", "PurchaseInvoiceId", "dbo.PurchaseInvoices", "Id");
            // The constraint comes back without cascadeDelete, which EF treats as false. Deleting
            // an invoice that delivery notes still reference now fails instead of deleting those
            // notes.
            AddForeignKey("dbo.DeliveryNotes", "InvoiceId", "dbo.Invoices", "Id");
        }
        
        /// <summary>
        /// The steps mirror Up in reverse. All constraints go before the indexes and tables that
        /// rely on them, so the order of the table drops is not limited by references.
        /// </summary>
        public override void Down()
        {
            DropForeignKey("dbo.DeliveryNotes", "InvoiceId", "dbo.Invoices");
            DropForeignKey("dbo.PurchaseInvoices", "VendorId", "dbo.Vendors");
            DropForeignKey("dbo.PurchaseInvoices", "TaxTableUsedId", "dbo.TaxTables");
            DropForeignKey("dbo.PurchaseInvoices", "StoreId", "dbo.Stores");
            DropForeignKey("dbo.PurchaseInvoices", "PurchaseOrderId", "dbo.PurchaseOrders");
            DropForeignKey("dbo.PaymentLines", "PurchaseInvoiceId", "dbo.PurchaseInvoices");
            DropForeignKey("dbo.PurchaseInvoiceLines", "PurchaseInvoiceId", "dbo.PurchaseInvoices");
            DropForeignKey("dbo.PurchaseInvoiceLines", "ProductId", "dbo.Products");
            DropForeignKey("dbo.PurchaseInvoices", "BranchId", "dbo.CompanyBranches");
            DropIndex("dbo.PurchaseInvoiceLines", new[] { "ProductId" });
            DropIndex("dbo.PurchaseInvoiceLines", new[] { "PurchaseInvoiceId" });
            DropIndex("dbo.PurchaseInvoices", new[] { "PurchaseOrderId" });
            DropIndex("dbo.PurchaseInvoices", new[] { "BranchId" });
            DropIndex("dbo.PurchaseInvoices", new[] { "StoreId" });
            DropIndex("dbo.PurchaseInvoices", new[] { "TaxTableUsedId" });
            DropIndex("dbo.PurchaseInvoices", new[] { "VendorId" });
            DropIndex("dbo.PaymentLines", new[] { "PurchaseInvoiceId" });
            DropIndex("dbo.DeliveryNotes", new[] { "InvoiceId" });
            // This fails if any delivery note has a null InvoiceId when Down runs, since such rows
            // cannot meet the NOT NULL rule.
            AlterColumn("dbo.DeliveryNotes", "InvoiceId", c => c.Int(nullable: false));
            // Links from payment lines to purchase invoices are lost with the column, and rows in
            // the three dropped tables are lost with them.
            DropColumn("dbo.PaymentLines", "PurchaseInvoiceId");
            DropTable("dbo.StockMovementReasons");
            DropTable("dbo.PurchaseInvoiceLines");
            DropTable("dbo.PurchaseInvoices");
            CreateIndex("dbo.DeliveryNotes", "InvoiceId");
            // Restores the cascading constraint as it was before Up, so deleting an invoice again
            // deletes its delivery notes.
            AddForeignKey("dbo.DeliveryNotes", "InvoiceId", "dbo.Invoices", "Id", cascadeDelete: true);
        }
    }
}
