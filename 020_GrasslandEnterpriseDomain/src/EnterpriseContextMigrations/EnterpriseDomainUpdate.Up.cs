/*
 * Adds the debit note, expense, purchase requisition and self-billed invoice tables to the
 * enterprise schema, then ties them to tables that already exist. Up only records schema
 * operations on the DbMigration base, and they are applied in the order they are called. So the
 * order in the method is the order on the database: each new table comes before any key that
 * points at it. Each new link column is added, then indexed, then given its foreign key. The key
 * columns on the existing tables are nullable, so rows already in those tables keep working with
 * null links.
 */
namespace Grassland.Enterprise.Domain.EnterpriseContextMigrations {
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    public sealed partial class EnterpriseDomainUpdate : DbMigration, IMigrationMetadata
    {
        /// <summary>
        /// The new tables follow shared column rules. Money columns are decimal(15,5): ten digits
        /// before the point and five after, so 1234567890.12345 fits and 12345678901 does not.
        /// Strings with maxLength 4000 become nvarchar(4000) on SQL Server, and strings without a
        /// length, such as DocumentType and State, become nvarchar(max). Every table gets an
        /// identity Id as its primary key, and each Index call matches a foreign key column, so
        /// lookups from parent to child rows don't scan the whole table.
        /// </summary>
        public override void Up()
        {
            // DebitNotes is created first because DebitNoteLines and the new ReceiptLines column
            // both take foreign keys to it, and a key can't point at a table that doesn't exist
            // yet.
            CreateTable(
                "dbo.DebitNotes",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        ReferenceCode = c.String(nullable: false, maxLength: 4000),
                        SalesPersonId = c.Int(),
                        SourceInvoiceId = c.Int(),
                        InvoiceId = c.Int(nullable: false),
                        EnterpriseId = c.String(maxLength: 4000),
                        CustomerId = c.Int(nullable: false),
                        DocumentName = c.String(maxLength: 4000),
                        DocumentCode = c.String(maxLength: 4000),
                        ReceiptDocumentCode = c.String(maxLength: 4000),
                        ReceiptDocumentName = c.String(maxLength: 4000),
                        DocumentType = c.String(),
                        LegalCurrencyRate = c.Decimal(nullable: false, precision: 15, scale: 5),
                        LocalCurrencyRate = c.String(),
                        DocumentId = c.String(maxLength: 4000),
                        StoreId = c.Int(nullable: false),
                        PaymentMethodsId = c.Int(),
                        StockOutId = c.Int(),
                        CurrencyId = c.String(maxLength: 4000),
                        SubjectId = c.String(maxLength: 4000),
                        SubjectName = c.String(maxLength: 4000),
                        TaxTableUsedId = c.Int(nullable: false),
                        TaxExchangeTotalAmount = c.Decimal(nullable: false, precision: 15, scale: 5),
                        TotalAmount = c.Decimal(nullable: false, precision: 15, scale: 5),
                        TotalAmountExceptAdvancePayments = c.Decimal(nullable: false, precision: 15, scale: 5),
                        ExchangeTotalAmount = c.Decimal(nullable: false, precision: 15, scale: 5),
                        ExchangeTotalAmountExceptAdvancePayments = c.Decimal(nullable: false, precision: 15, scale: 5),
                        State = c.String(),
                        VideoAddress = c.String(maxLength: 4000),
                        VoiceDataAddress = c.String(maxLength: 4000),
                        AppendFile = c.String(maxLength: 4000),
                        CreatorId = c.String(maxLength: 4000),
                        Creator = c.String(maxLength: 4000),
                        CreateTime = c.DateTime(nullable: false),
                        EditorId = c.String(maxLength: 4000),
                        Editor = c.String(maxLength: 4000),
                        EditTime = c.DateTime(nullable: false),
                        ApprovalStatus = c.String(),
                        BubblingStatus = c.Int(nullable: false),
                        Displayed = c.Boolean(nullable: false),
                        ModifiedReason = c.String(maxLength: 4000),
                        DeleterId = c.String(maxLength: 4000),
                        Deleter = c.String(maxLength: 4000),
                        DeleteTime = c.DateTime(nullable: false),
                        Void = c.Boolean(nullable: false),
                        DeleteReason = c.String(maxLength: 4000),
                        AuditorId = c.String(maxLength: 4000),
                        Auditor = c.String(maxLength: 4000),
                        AuditTime = c.DateTime(nullable: false),
                        Audited = c.Boolean(nullable: false),
                        AuditComment = c.String(maxLength: 4000),
                        GuidBranchCode = c.String(),
                        NodeId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Customers", t => t.CustomerId)
                .ForeignKey("dbo.Invoices", t => t.InvoiceId)
                .ForeignKey("dbo.Stores", t => t.StoreId)
                .ForeignKey("dbo.TaxTables", t => t.TaxTableUsedId)
                .Index(t => t.CustomerId)
                .Index(t => t.InvoiceId)
                .Index(t => t.StoreId)
                .Index(t => t.TaxTableUsedId);
            
            // Deleting a debit note also deletes its lines, because of the cascade on DebitNoteId.
            // The key to Products has no cascade, so a product still used on a line can't be
            // deleted.
            CreateTable(
                "dbo.DebitNoteLines",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        LineNumber = c.Int(nullable: false),
                        ProductId = c.Int(),
                        ProductName = c.String(maxLength: 4000),
                        Amount = c.Decimal(nullable: false, precision: 15, scale: 5),
                        UnitPrice = c.Decimal(precision: 15, scale: 5),
                        ExchangeUnitPrice = c.Decimal(precision: 15, scale: 5),
                        ExchangeAmount = c.Decimal(precision: 15, scale: 5),
                        Rate = c.Double(),
                        TaxAmount = c.Decimal(nullable: false, precision: 15, scale: 5),
                        ExchangeTaxAmount = c.Decimal(nullable: false, precision: 15, scale: 5),
                        ReceivalbeId = c.Int(nullable: false),
                        DebitNoteId = c.Int(nullable: false),
                        ProductAttribute = c.String(maxLength: 4000),
                        AdjustableQuantity = c.Double(),
                        RelatedDocumentCode = c.String(maxLength: 4000),
                        LocationId = c.Int(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.DebitNotes", t => t.DebitNoteId, cascadeDelete: true)
                .ForeignKey("dbo.Products", t => t.ProductId)
                .Index(t => t.ProductId)
                .Index(t => t.DebitNoteId);
            
            // Expenses has no foreign keys or indexes besides the primary key, so no other table's
            // deletes are blocked by it and no lookups on it are indexed.
            CreateTable(
                "dbo.Expenses",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        ReferenceCode = c.String(nullable: false),
                        OccurredDate = c.DateTime(nullable: false),
                        EnterpriseId = c.String(maxLength: 4000),
                        CreatorId = c.String(maxLength: 4000),
                        Creator = c.String(maxLength: 4000),
                        CreateTime = c.DateTime(nullable: false),
                        EditorId = c.String(maxLength: 4000),
                        Editor = c.String(maxLength: 4000),
                        EditTime = c.DateTime(nullable: false),
                        Void = c.Boolean(nullable: false),
                        NodeId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            // PurchaseRequisitions is created before its lines and before the PurchaseOrders
            // column that refers to it, so those foreign keys have a target.
            CreateTable(
                "dbo.PurchaseRequisitions",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        ReferenceCode = c.String(nullable: false, maxLength: 4000),
                        StoreId = c.Int(nullable: false),
                        SubjectOwnerId = c.Int(nullable: false),
                        TaxTableUsedId = c.Int(nullable: false),
                        ExchangeTotalAmount = c.Decimal(nullable: false, precision: 15, scale: 5),
                        TotalAmount = c.Decimal(nullable: false, precision: 15, scale: 5),
                        State = c.String(),
                        ProduceUnitId = c.String(maxLength: 4000),
                        DocumentCode = c.String(maxLength: 4000),
                        DocumentName = c.String(maxLength: 4000),
                        OrderCode = c.String(maxLength: 4000),
                        CreatorId = c.String(maxLength: 4000),
                        Creator = c.String(maxLength: 4000),
                        CreateTime = c.DateTime(nullable: false),
                        EditorId = c.String(maxLength: 4000),
                        Editor = c.String(maxLength: 4000),
                        EditTime = c.DateTime(nullable: false),
                        Void = c.Boolean(nullable: false),
                        NodeId = c.Int(nullable: false),
                        LegalCurrencyRate = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            // Deleting a requisition removes its lines through the cascade on
            // PurchaseRequisitionId. The key to Products has no cascade.
            CreateTable(
                "dbo.PurchaseRequisitionLines",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        PurchaseRequisitionId = c.Int(nullable: false),
                        ProductId = c.Int(nullable: false),
                        Exchangeprice = c.Decimal(nullable: false, precision: 15, scale: 5),
                        Rate = c.Double(nullable: false),
                        AmountOrdered = c.Int(nullable: false),
                        AmountRaised = c.Int(nullable: false),
                        ProductName = c.String(maxLength: 4000),
                        AmountOutsourced = c.Int(nullable: false),
                        ProductAttribute = c.String(maxLength: 4000),
                        Remarks = c.String(maxLength: 4000),
                        TotalPrice = c.Decimal(nullable: false, precision: 15, scale: 5),
                        PurchaseRequisition_Id = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Products", t => t.ProductId)
                .ForeignKey("dbo.PurchaseRequisitions", t => t.PurchaseRequisitionId, cascadeDelete: true)
                .Index(t => t.PurchaseRequisitionId)
                .Index(t => t.ProductId);
            
            // The keys to Stores, TaxTables and Vendors have no cascade, so those rows can't be
            // deleted while a self-billed invoice refers to them.
            CreateTable(
                "dbo.SelfBilledInvoices",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        ReferenceCode = c.String(nullable: false, maxLength: 4000),
                        SaleManId = c.String(maxLength: 4000),
                        VoucherIndex = c.String(maxLength: 4000),
                        ExchangeRate = c.Decimal(nullable: false, precision: 15, scale: 5),
                        RelatedDocumentCode = c.String(maxLength: 4000),
                        SourceInvoiceId = c.Int(),
                        VendorId = c.Int(nullable: false),
                        EnterpriseId = c.String(maxLength: 4000),
                        DocumentName = c.String(maxLength: 4000),
                        DocumentCode = c.String(maxLength: 4000),
                        ReceiptDocumentCode = c.String(maxLength: 4000),
                        ReceiptDocumentName = c.String(maxLength: 4000),
                        DocumentType = c.String(),
                        LegalCurrencyRate = c.Decimal(nullable: false, precision: 15, scale: 5),
                        LocalCurrencyRate = c.String(),
                        DocumentId = c.String(maxLength: 4000),
                        StoreId = c.Int(nullable: false),
                        PaymentMethodsId = c.Int(),
                        StockOutId = c.Int(),
                        CurrencyId = c.String(maxLength: 4000),
                        SubjectId = c.String(maxLength: 4000),
                        SubjectName = c.String(maxLength: 4000),
                        TaxTableUsedId = c.Int(nullable: false),
                        TaxRate = c.Decimal(nullable: false, precision: 15, scale: 5),
                        TaxExchangeTotalAmount = c.Decimal(nullable: false, precision: 15, scale: 5),
                        TotalAmount = c.Decimal(nullable: false, precision: 15, scale: 5),
                        TotalAmountExceptAdvancePayments = c.Decimal(nullable: false, precision: 15, scale: 5),
                        ExchangeTotalAmount = c.Decimal(nullable: false, precision: 15, scale: 5),
                        ExchangeTotalAmountExceptAdvancePayments = c.Decimal(nullable: false, precision: 15, scale: 5),
                        PaidAmount = c.Int(nullable: false),
                        State = c.String(),
                        VideoAddress = c.String(maxLength: 4000),
                        VoiceDataAddress = c.String(maxLength: 4000),
                        AppendFile = c.String(maxLength: 4000),
                        CreatorId = c.String(maxLength: 4000),
                        Creator = c.String(maxLength: 4000),
                        CreateTime = c.DateTime(nullable: false),
                        EditorId = c.String(maxLength: 4000),
                        Editor = c.String(maxLength: 4000),
                        EditTime = c.DateTime(nullable: false),
                        ApprovalStatus = c.String(),
                        BubblingStatus = c.Int(nullable: false),
                        Displayed = c.Boolean(nullable: false),
                        ModifiedReason = c.String(maxLength: 4000),
                        DeleterId = c.String(maxLength: 4000),
                        Deleter = c.String(maxLength: 4000),
                        DeleteTime = c.DateTime(nullable: false),
                        Void = c.Boolean(nullable: false),
                        DeleteReason = c.String(maxLength: 4000),
                        AuditorId = c.String(maxLength: 4000),
                        Auditor = c.String(maxLength: 4000),
                        AuditTime = c.DateTime(nullable: false),
                        Audited = c.Boolean(nullable: false),
                        AuditComment = c.String(maxLength: 4000),
                        NodeId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Stores", t => t.StoreId)
                .ForeignKey("dbo.TaxTables", t => t.TaxTableUsedId)
                .ForeignKey("dbo.Vendors", t => t.VendorId)
                .Index(t => t.VendorId)
                .Index(t => t.StoreId)
                .Index(t => t.TaxTableUsedId);
            
            // Deleting a self-billed invoice removes its lines through the cascade on
            // SelfBilledInvoiceId.
            CreateTable(
                "dbo.SelfBilledInvoiceLines",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        LineNumber = c.Int(nullable: false),
                        ProductId = c.Int(),
                        ProductName = c.String(maxLength: 4000),
                        Amount = c.Decimal(nullable: false, precision: 15, scale: 5),
                        UnitPrice = c.Decimal(precision: 15, scale: 5),
                        ExchangeUnitPrice = c.Decimal(precision: 15, scale: 5),
                        ExchangeAmount = c.Decimal(precision: 15, scale: 5),
                        TaxRate = c.Double(),
                        UnitTax = c.Double(),
                        Rate = c.Double(),
                        TaxAmount = c.Decimal(nullable: false, precision: 15, scale: 5),
                        ExchangeTaxAmount = c.Decimal(nullable: false, precision: 15, scale: 5),
                        ReceivalbeId = c.Int(nullable: false),
                        SelfBilledInvoiceId = c.Int(nullable: false),
                        ProductAttribute = c.String(maxLength: 4000),
                        AdjustableQuantity = c.Double(),
                        RelatedDocumentCode = c.String(maxLength: 4000),
                        LocationId = c.Int(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Products", t => t.ProductId)
                .ForeignKey("dbo.SelfBilledInvoices", t => t.SelfBilledInvoiceId, cascadeDelete: true)
                .Index(t => t.ProductId)
                .Index(t => t.SelfBilledInvoiceId);
            
            // The new columns are nullable, so existing rows get null and the migration runs on
            // tables that already hold data without needing a default.
            AddColumn("dbo.ReceiptLines", "DebitNote_Id", c => c.Int());
            // Unlike the other four targets, dbo.SalesPersons is not created in this method, so it
            // must already exist when the foreign key for this column is added further down.
            AddColumn("dbo.SalesBillLines", "SalesPersonId", c => c.Int());
            // Links a purchase order line to the requisition line it came from. The header-level
            // link is the next column, so an order and its lines can each point at requisition
            // data on their own.
            AddColumn("dbo.PurchaseOrderLines", "PurchaseRequisitionLine_Id", c => c.Int());
            // Header-level link from a purchase order to a requisition. It needs
            // PurchaseRequisitions, which was created earlier in this method.
            AddColumn("dbo.PurchaseOrders", "PurchaseRequisition_Id", c => c.Int());
            // Links a payment line to the self-billed invoice it pays, in the same way as
            // ReceiptLines.DebitNote_Id links receipt lines to debit notes.
            AddColumn("dbo.PaymentLines", "SelfBilledInvoice_Id", c => c.Int());
            // Each index is created before its foreign key. SQL Server doesn't index foreign key
            // columns on its own, and joins from the parent tables use these columns.
            CreateIndex("dbo.ReceiptLines", "DebitNote_Id");
            // The index column names must match the columns added just above. A name that differs
            // makes the index call fail, and the foreign key steps after it never run.
            CreateIndex("dbo.SalesBillLines", "SalesPersonId");
            CreateIndex("dbo.PurchaseOrderLines", "PurchaseRequisitionLine_Id");
            CreateIndex("dbo.PurchaseOrders", "PurchaseRequisition_Id");
            // By this point all five link columns exist and are indexed, so the keys below only
            // add constraints and don't change any data.
            CreateIndex("dbo.PaymentLines", "SelfBilledInvoice_Id");
            // None of these foreign keys cascade. Deleting a debit note, requisition, requisition
            // line, self-billed invoice or sales person fails while any row here still points at
            // it.
            AddForeignKey("dbo.SalesBillLines", "SalesPersonId", "dbo.SalesPersons", "Id");
            // This key is the only one whose target is not created in this method. If
            // dbo.SalesPersons has no Id column that can be referenced, the migration stops here.
            AddForeignKey("dbo.ReceiptLines", "DebitNote_Id", "dbo.DebitNotes", "Id");
            // Existing receipt lines hold null in DebitNote_Id, and null values are not checked
            // against DebitNotes, so adding this key succeeds on a table that is already full.
            AddForeignKey("dbo.PurchaseOrderLines", "PurchaseRequisitionLine_Id", "dbo.PurchaseRequisitionLines", "Id");
            // The target is the line table, not the requisition header. So a requisition line used
            // by an order line can't be removed, even though deleting its requisition would
            // otherwise cascade to it.
            AddForeignKey("dbo.PurchaseOrders", "PurchaseRequisition_Id", "dbo.PurchaseRequisitions", "Id");
            // The last key links payments to self-billed invoices. Like the others it has no
            // cascade, so a self-billed invoice with payment lines still pointing at it can't be
            // deleted.
            AddForeignKey("dbo.PaymentLines", "SelfBilledInvoice_Id", "dbo.SelfBilledInvoices", "Id");
        }
    }
}
