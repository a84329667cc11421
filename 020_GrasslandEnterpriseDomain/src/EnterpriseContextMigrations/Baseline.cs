/*
 * Entity Framework 6 code-based migration that builds the starting schema of the enterprise
 * database. The migrator reads the explicit IMigrationMetadata members to identify the migration
 * and to get the model snapshot it leaves behind, then calls Up. Each CreateTable call in Up
 * queues one create-table operation, followed by that table's primary key, foreign keys and
 * indexes. Nothing runs against the database until the migrator turns the queued operations into
 * SQL. Most tables repeat the same column groups: an identity Id, Audit_* and Document_* or
 * Currency_* columns flattened from shared complex properties, an ntext Dynamic_Expansion and a
 * required int State.
 */
namespace Grassland.Enterprise.Domain.EnterpriseContextMigrations
{
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    /// <summary>
    /// The base tables the chain builds on (products, customers, sales and purchase documents,
    /// stock), as the model holds them, less the columns, keys and indexes the later migrations
    /// add. Scaffolded from the model; CurrentModel brings the chain's own tables to the model.
    /// </summary>
    public sealed class Baseline : DbMigration, IMigrationMetadata
    {
        /// <summary>
        /// Uses the full name of the Baseline type as the resource base name and the type's
        /// assembly as the place to look, so the snapshot is found without naming a file. The
        /// resource set is loaded on the first GetString call, not here. If no matching resource is
        /// embedded, that call throws MissingManifestResourceException. This ResourceManager is the
        /// only instance state the migration holds.
        /// </summary>
        private readonly ResourceManager Resources = new ResourceManager(typeof(Baseline));

        /// <summary>
        /// The key the migrator orders this migration by and records in the history table once Up
        /// has run. Ids are compared as strings, so any migration meant to follow this one needs an
        /// id that sorts after this value. Changing the id on a database that already ran the
        /// migration makes the migrator treat it as pending. It would then try to create tables
        /// that already exist, and that fails.
        /// </summary>
        string IMigrationMetadata.Id
        {
            // A fixed literal that is matched as an exact string against the stored history rows,
            // so it must stay unchanged once any database has applied it.
            get { return "201412010000000_Baseline"; }
        }

        /// <summary>
        /// Explicit interface implementation, so the member is visible only through
        /// IMigrationMetadata and not as a public property of the class.
        /// </summary>
        string IMigrationMetadata.Source
        {
            // Returning null supplies no source model. Up builds its operations without reading
            // one.
            get { return null; }
        }

        /// <summary>
        /// The model snapshot the database matches once this migration has run. The migrator stores
        /// it with the history row and compares it with the current model to find changes that no
        /// migration has scaffolded yet.
        /// </summary>
        string IMigrationMetadata.Target
        {
            // Read from the embedded resource under the key Target on each access rather than held
            // in a field. ResourceManager.GetString returns null when the key is absent, so a
            // resource file without that entry yields a null snapshot instead of an exception
            // here.
            get { return Resources.GetString("Target"); }
        }

        /// <summary>
        /// Queues the schema operations in the order listed. Each CreateTable is followed by its
        /// key, foreign key and index builders, which add their own operations to the same
        /// migration. Columns declared without nullable: false accept NULL. Strings given no length
        /// become unbounded nvarchar on SQL Server. Every decimal here uses precision 15 and scale
        /// 5, which leaves ten digits before the point.
        /// </summary>
        public override void Up()
        {
            // Product master row. UnitPrice is required while UnitCost may be NULL, and both hold
            // five decimals in 15 digits: 1234567890.12345 fits, 12345678901 overflows. Quantity
            // is a float column, so fractional amounts such as 2.5 are allowed. ProductCategoryId
            // is optional and has no cascade, so a category still referenced by a product cannot
            // be deleted until the product is moved or removed. Audit_CreatedDate and
            // Audit_UpdatedDate are required, so every insert must supply both even though the
            // audit text columns may be NULL.
            CreateTable(
                "dbo.Products",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        ItemCode = c.String(),
                        Name = c.String(),
                        Description = c.String(),
                        Brand = c.String(),
                        Model = c.String(),
                        TypicalUnit = c.String(),
                        UnitPrice = c.Decimal(nullable: false, precision: 15, scale: 5),
                        UnitCost = c.Decimal(precision: 15, scale: 5),
                        Quantity = c.Double(nullable: false),
                        Type = c.Int(nullable: false),
                        TaxCode = c.String(),
                        Barcode = c.String(),
                        ProductCategoryId = c.Int(),
                        Audit_CreatedBy = c.String(),
                        Audit_CreatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_UpdatedBy = c.String(),
                        Audit_UpdatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_Deleted = c.Boolean(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.ProductCategories", t => t.ProductCategoryId)
                .Index(t => t.ProductCategoryId);

            // Categories form a tree through ParentCategory_Id, a nullable self-reference named in
            // the Navigation_Id pattern. A NULL parent marks a top-level category. The reference
            // has no cascade, so the database rejects deleting a category that still has children.
            // Children must be re-parented or deleted first, starting at the deepest level. A
            // category used by any product is blocked the same way.
            CreateTable(
                "dbo.ProductCategories",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Name = c.String(),
                        Description = c.String(),
                        ParentCategory_Id = c.Int(),
                        Audit_CreatedBy = c.String(),
                        Audit_CreatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_UpdatedBy = c.String(),
                        Audit_UpdatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_Deleted = c.Boolean(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.ProductCategories", t => t.ParentCategory_Id)
                .Index(t => t.ParentCategory_Id);

            // Stock rows per product, each optionally tied to a store and a stock state. ProductId
            // is required and cascades, so deleting a product removes its Stocks rows and, through
            // the cascade on StockSerials, their serials too. A product with 2 stock rows holding
            // 3 serials each loses 2 + 6 = 8 rows. The Link_* columns form one flattened group in
            // which only Link_LinkedId is required. A store or stock state referenced here cannot
            // be deleted, since those keys do not cascade.
            CreateTable(
                "dbo.Stocks",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        ProductId = c.Int(nullable: false),
                        Unit = c.String(),
                        UnitCost = c.Decimal(precision: 15, scale: 5),
                        UnitPrice = c.Decimal(precision: 15, scale: 5),
                        Quantity = c.Double(nullable: false),
                        StoreId = c.Int(),
                        StockStateId = c.Int(),
                        Link_Name = c.String(),
                        Link_TypeName = c.String(),
                        Link_ItemIdentifier = c.String(),
                        Link_LinkedId = c.Int(nullable: false),
                        Link_EntityType = c.String(),
                        Status = c.Int(nullable: false),
                        StockTransferLineId = c.Int(),
                        Audit_CreatedBy = c.String(),
                        Audit_CreatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_UpdatedBy = c.String(),
                        Audit_UpdatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_Deleted = c.Boolean(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Products", t => t.ProductId, cascadeDelete: true)
                .ForeignKey("dbo.StockStates", t => t.StockStateId)
                .ForeignKey("dbo.Stores", t => t.StoreId)
                .Index(t => t.ProductId)
                .Index(t => t.StoreId)
                .Index(t => t.StockStateId);

            // Serial numbers held per Stocks row. StockId is required and cascades, so serials
            // disappear with their stock row. There are no Audit_* columns here, so an insert
            // needs only StockId and State to satisfy the NOT NULL columns. Serial carries no
            // unique index, so the schema accepts duplicate serials.
            CreateTable(
                "dbo.StockSerials",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Serial = c.String(),
                        StockId = c.Int(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Stocks", t => t.StockId, cascadeDelete: true)
                .Index(t => t.StockId);

            // Lookup table referenced by Stocks and StockTransactions through nullable keys
            // without cascade. A state still used by either table cannot be deleted, while those
            // rows may leave the state empty. Name has no uniqueness constraint, so two states may
            // share a name.
            CreateTable(
                "dbo.StockStates",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Name = c.String(),
                        Description = c.String(),
                        Audit_CreatedBy = c.String(),
                        Audit_CreatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_UpdatedBy = c.String(),
                        Audit_UpdatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_Deleted = c.Boolean(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);

            // Rows per product, each optionally tied to a stock row, store and state. Two
            // flattened reference groups, Link_* and Base_*, each carry a required LinkedId beside
            // optional text columns. Quantity may be NULL here, although it is required in Stocks.
            // The product key cascades, so deleting a product removes its transactions as well as
            // its stock rows. The StockId, StoreId and StockStateId keys do not cascade, so a
            // stock row, store or state that a transaction still points at cannot be deleted on
            // its own.
            CreateTable(
                "dbo.StockTransactions",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        ProductId = c.Int(nullable: false),
                        Quantity = c.Double(),
                        UnitCost = c.Decimal(precision: 15, scale: 5),
                        Cost = c.Decimal(precision: 15, scale: 5),
                        Unit = c.String(),
                        Remark = c.String(),
                        TransactionType = c.Int(nullable: false),
                        StockId = c.Int(),
                        StoreId = c.Int(),
                        StockStateId = c.Int(),
                        Link_Name = c.String(),
                        Link_TypeName = c.String(),
                        Link_ItemIdentifier = c.String(),
                        Link_LinkedId = c.Int(nullable: false),
                        Link_EntityType = c.String(),
                        Base_Name = c.String(),
                        Base_TypeName = c.String(),
                        Base_ItemIdentifier = c.String(),
                        Base_LinkedId = c.Int(nullable: false),
                        Base_EntityType = c.String(),
                        Serial = c.String(),
                        Audit_CreatedBy = c.String(),
                        Audit_CreatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_UpdatedBy = c.String(),
                        Audit_UpdatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_Deleted = c.Boolean(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Products", t => t.ProductId, cascadeDelete: true)
                .ForeignKey("dbo.Stocks", t => t.StockId)
                .ForeignKey("dbo.StockStates", t => t.StockStateId)
                .ForeignKey("dbo.Stores", t => t.StoreId)
                .Index(t => t.ProductId)
                .Index(t => t.StockId)
                .Index(t => t.StoreId)
                .Index(t => t.StockStateId);

            // Referenced by Stocks, StockTransactions, CashBills, CreditNotes, Invoices,
            // DeliveryNotes, GoodsReceivedNotes, PurchaseOrders, StockIssues and StockReceives,
            // and twice by StockTransfers. All of these use nullable keys with no cascade. A store
            // referenced by any such row therefore cannot be deleted until every reference is
            // cleared or the referencing rows are removed.
            CreateTable(
                "dbo.Stores",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Name = c.String(),
                        Description = c.String(),
                        Audit_CreatedBy = c.String(),
                        Audit_CreatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_UpdatedBy = c.String(),
                        Audit_UpdatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_Deleted = c.Boolean(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);

            // Lines of a cash bill. CashBillId is required and cascades, so deleting a bill
            // removes its lines. ProductId is optional, which allows a line with only Item and
            // Description text. UnitValue, Quantity and Discount all accept NULL, so any code that
            // totals a line has to handle missing values. Discount is a float while UnitValue is
            // decimal(15,5). No and Order are nullable ints with no uniqueness, so the schema does
            // not enforce any numbering of lines.
            CreateTable(
                "dbo.CashBillLines",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Item = c.String(),
                        Description = c.String(),
                        UnitValue = c.Decimal(precision: 15, scale: 5),
                        Quantity = c.Double(),
                        Discount = c.Double(),
                        No = c.Int(),
                        Order = c.Int(),
                        Unit = c.String(),
                        ProductId = c.Int(),
                        CashBillId = c.Int(nullable: false),
                        TaxChargeCode = c.String(),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.CashBills", t => t.CashBillId, cascadeDelete: true)
                .ForeignKey("dbo.Products", t => t.ProductId)
                .Index(t => t.ProductId)
                .Index(t => t.CashBillId);

            // Header of a cash bill. It carries three flattened groups. Currency_* holds the
            // required rate, total, foreign currency id and foreign total. Document_* holds the
            // required date, revision, serial and UpdateRevision flag. The third group is Audit_*.
            // Customer name, addresses and contact details are stored in the row beside the
            // optional CustomerId, so a bill holds them even with no customer row.
            // Currency_ForeignCurrencyId is a required int with no foreign key. Customer, store
            // and tax table keys do not cascade.
            CreateTable(
                "dbo.CashBills",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        OrderNo = c.String(),
                        CustomerName = c.String(),
                        BillTo = c.String(),
                        ShipTo = c.String(),
                        CustomerContactPerson = c.String(),
                        CustomerId = c.Int(),
                        CustomerFax = c.String(),
                        CustomerPhone = c.String(),
                        CustomerEmail = c.String(),
                        Status = c.Int(nullable: false),
                        Currency_Symbol = c.String(),
                        Currency_Rate = c.Decimal(nullable: false, precision: 15, scale: 5),
                        Currency_Total = c.Decimal(nullable: false, precision: 15, scale: 5),
                        Currency_ForeignCurrencyId = c.Int(nullable: false),
                        Currency_ForeignTotal = c.Decimal(nullable: false, precision: 15, scale: 5),
                        TaxTableUsedId = c.Int(),
                        SalesPersonId = c.Int(),
                        SalesPersonName = c.String(),
                        StoreId = c.Int(),
                        Document_Date = c.DateTime(nullable: false, precision: 6),
                        Document_DocumentId = c.String(),
                        Document_Revision = c.Int(nullable: false),
                        Document_Serial = c.Int(nullable: false),
                        Document_Remark = c.String(),
                        Document_UpdateRevision = c.Boolean(nullable: false),
                        Document_DocumentTypeName = c.String(),
                        Audit_CreatedBy = c.String(),
                        Audit_CreatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_UpdatedBy = c.String(),
                        Audit_UpdatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_Deleted = c.Boolean(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Customers", t => t.CustomerId)
                .ForeignKey("dbo.Stores", t => t.StoreId)
                .ForeignKey("dbo.TaxTables", t => t.TaxTableUsedId)
                .Index(t => t.CustomerId)
                .Index(t => t.TaxTableUsedId)
                .Index(t => t.StoreId);

            // Name is the only required text column. Logo uses the image store type for raw bytes,
            // with LogoType as a separate free-text column beside it. There is no Audit_* group,
            // and no table in this migration has a foreign key to this one.
            CreateTable(
                "dbo.CompanyProfiles",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false),
                        Logo = c.Binary(storeType: "image"),
                        Address = c.String(),
                        Phone = c.String(),
                        Fax = c.String(),
                        LogoType = c.String(),
                        Email = c.String(),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);

            // Payments taken against a cash bill. Both keys are required and both cascade.
            // Deleting a cash bill removes its receipts, and deleting a payment method also
            // removes every cash-bill receipt that used it. UnitValue is required here, unlike the
            // nullable UnitValue on line tables, so every receipt row must carry an amount.
            CreateTable(
                "dbo.CashBillReceipts",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        PaymentMethodId = c.Int(nullable: false),
                        PaymentDetail = c.String(),
                        UnitValue = c.Decimal(nullable: false, precision: 15, scale: 5),
                        CashBillId = c.Int(nullable: false),
                        Audit_CreatedBy = c.String(),
                        Audit_CreatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_UpdatedBy = c.String(),
                        Audit_UpdatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_Deleted = c.Boolean(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.CashBills", t => t.CashBillId, cascadeDelete: true)
                .ForeignKey("dbo.PaymentMethods", t => t.PaymentMethodId, cascadeDelete: true)
                .Index(t => t.PaymentMethodId)
                .Index(t => t.CashBillId);

            // Referenced with cascade by CashBillReceipts and RetailReceipts, and without cascade
            // by Receipts and Payments. Deleting a method removes its cash-bill and retail receipt
            // rows. The database rejects the delete while any Receipts or Payments row points at
            // the method, and because the statement then fails as a whole, no receipt rows are
            // removed either. RetailOnly is a required flag.
            CreateTable(
                "dbo.PaymentMethods",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Name = c.String(),
                        ShortName = c.String(),
                        Description = c.String(),
                        RetailOnly = c.Boolean(nullable: false),
                        Audit_CreatedBy = c.String(),
                        Audit_CreatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_UpdatedBy = c.String(),
                        Audit_UpdatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_Deleted = c.Boolean(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);

            // Header of a credit note. CustomerName and BillTo are required here, unlike on
            // invoices. InvoiceId optionally points at an invoice without cascade, so a referenced
            // invoice cannot be deleted. InvoiceDocumentId is a separate text column with no
            // constraint. Type is a required int. The customer, store and tax table keys behave as
            // they do on CashBills, and deleting a credit note is rejected while a ReceiptLines
            // row references it.
            CreateTable(
                "dbo.CreditNotes",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        CustomerId = c.Int(),
                        CustomerName = c.String(nullable: false),
                        InvoiceId = c.Int(),
                        ReferenceNumber = c.String(),
                        CustomerContact = c.String(),
                        CustomerFax = c.String(),
                        CustomerPhone = c.String(),
                        CustomerEmail = c.String(),
                        BillTo = c.String(nullable: false),
                        InvoiceDocumentId = c.String(),
                        Currency_Symbol = c.String(),
                        Currency_Rate = c.Decimal(nullable: false, precision: 15, scale: 5),
                        Currency_Total = c.Decimal(nullable: false, precision: 15, scale: 5),
                        Currency_ForeignCurrencyId = c.Int(nullable: false),
                        Currency_ForeignTotal = c.Decimal(nullable: false, precision: 15, scale: 5),
                        CustomerContactPerson = c.String(),
                        Status = c.Int(nullable: false),
                        SalesPersonId = c.Int(),
                        SalesPersonName = c.String(),
                        TaxTableUsedId = c.Int(),
                        StoreId = c.Int(),
                        Type = c.Int(nullable: false),
                        Document_Date = c.DateTime(nullable: false, precision: 6),
                        Document_DocumentId = c.String(),
                        Document_Revision = c.Int(nullable: false),
                        Document_Serial = c.Int(nullable: false),
                        Document_Remark = c.String(),
                        Document_UpdateRevision = c.Boolean(nullable: false),
                        Document_DocumentTypeName = c.String(),
                        Audit_CreatedBy = c.String(),
                        Audit_CreatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_UpdatedBy = c.String(),
                        Audit_UpdatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_Deleted = c.Boolean(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Invoices", t => t.InvoiceId)
                .ForeignKey("dbo.Customers", t => t.CustomerId)
                .ForeignKey("dbo.Stores", t => t.StoreId)
                .ForeignKey("dbo.TaxTables", t => t.TaxTableUsedId)
                .Index(t => t.CustomerId)
                .Index(t => t.InvoiceId)
                .Index(t => t.TaxTableUsedId)
                .Index(t => t.StoreId);

            // Lines cascade from their credit note. Each line holds three nullable decimal(15,5)
            // values: UnitValue, CurrentUnitValue and PreviousUnitValue. ProductId is optional,
            // and deleting a product used here is rejected. Unlike cash bill and invoice lines,
            // there is no Discount column.
            CreateTable(
                "dbo.CreditNoteLines",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Description = c.String(),
                        Item = c.String(),
                        UnitValue = c.Decimal(precision: 15, scale: 5),
                        CurrentUnitValue = c.Decimal(precision: 15, scale: 5),
                        PreviousUnitValue = c.Decimal(precision: 15, scale: 5),
                        Quantity = c.Double(),
                        No = c.Int(),
                        Order = c.Int(),
                        ProductId = c.Int(),
                        CreditNoteId = c.Int(nullable: false),
                        Unit = c.String(),
                        TaxChargeCode = c.String(),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.CreditNotes", t => t.CreditNoteId, cascadeDelete: true)
                .ForeignKey("dbo.Products", t => t.ProductId)
                .Index(t => t.ProductId)
                .Index(t => t.CreditNoteId);

            // Referenced by CashBills, CreditNotes, Invoices, DeliveryNotes, Quotations, Receipts
            // and SalesBills through nullable keys without cascade. A customer with any such
            // document cannot be deleted, while a document may still be saved with CustomerId
            // NULL. Name is nullable here, whereas CreditNotes and Quotations require their own
            // CustomerName.
            CreateTable(
                "dbo.Customers",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Name = c.String(),
                        Address = c.String(),
                        PhonePrimary = c.String(),
                        PhoneAlternative = c.String(),
                        Fax = c.String(),
                        Email = c.String(),
                        Remark = c.String(),
                        ShippingAddress = c.String(),
                        ContactPerson = c.String(),
                        Audit_CreatedBy = c.String(),
                        Audit_CreatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_UpdatedBy = c.String(),
                        Audit_UpdatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_Deleted = c.Boolean(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);

            // Header of an invoice. QuotationId optionally points at a quotation, and
            // QuotationName is a separate text column. PaymentTerm is a required int, while
            // DueOnDate and OtherPaymentTerm are optional. InvoiceTermsParameter is a nullable int
            // beside the InvoiceTerms text. Invoices are referenced by InvoiceLines, CreditNotes,
            // DeliveryNotes, ReceiptLines and RetailReceipts, none of which cascades from the
            // invoice side. An invoice with any such row therefore cannot be deleted. The
            // quotation, customer, store and tax table it references are blocked from deletion in
            // the same way.
            CreateTable(
                "dbo.Invoices",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        OrderNo = c.String(),
                        CustomerName = c.String(),
                        BillTo = c.String(),
                        ShipTo = c.String(),
                        CustomerContactPerson = c.String(),
                        CustomerId = c.Int(),
                        CustomerFax = c.String(),
                        CustomerPhone = c.String(),
                        CustomerEmail = c.String(),
                        InvoiceTerms = c.String(),
                        InvoiceTermsParameter = c.Int(),
                        QuotationId = c.Int(),
                        QuotationName = c.String(),
                        Status = c.Int(nullable: false),
                        PaymentTerm = c.Int(nullable: false),
                        DueOnDate = c.DateTime(precision: 6),
                        OtherPaymentTerm = c.String(),
                        Currency_Symbol = c.String(),
                        Currency_Rate = c.Decimal(nullable: false, precision: 15, scale: 5),
                        Currency_Total = c.Decimal(nullable: false, precision: 15, scale: 5),
                        Currency_ForeignCurrencyId = c.Int(nullable: false),
                        Currency_ForeignTotal = c.Decimal(nullable: false, precision: 15, scale: 5),
                        TaxTableUsedId = c.Int(),
                        SalesPersonId = c.Int(),
                        SalesPersonName = c.String(),
                        StoreId = c.Int(),
                        Document_Date = c.DateTime(nullable: false, precision: 6),
                        Document_DocumentId = c.String(),
                        Document_Revision = c.Int(nullable: false),
                        Document_Serial = c.Int(nullable: false),
                        Document_Remark = c.String(),
                        Document_UpdateRevision = c.Boolean(nullable: false),
                        Document_DocumentTypeName = c.String(),
                        Audit_CreatedBy = c.String(),
                        Audit_CreatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_UpdatedBy = c.String(),
                        Audit_UpdatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_Deleted = c.Boolean(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Customers", t => t.CustomerId)
                .ForeignKey("dbo.Quotations", t => t.QuotationId)
                .ForeignKey("dbo.Stores", t => t.StoreId)
                .ForeignKey("dbo.TaxTables", t => t.TaxTableUsedId)
                .Index(t => t.CustomerId)
                .Index(t => t.QuotationId)
                .Index(t => t.TaxTableUsedId)
                .Index(t => t.StoreId);

            // Header of a delivery note. It optionally points at an invoice through InvoiceId,
            // with INVID as a separate text column. Unlike the sales headers it has no Currency_*
            // group and no tax table. The customer, invoice and store keys do not cascade. Its
            // lines cascade from it, so deleting a delivery note removes them.
            CreateTable(
                "dbo.DeliveryNotes",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        OrderNo = c.String(),
                        CustomerName = c.String(),
                        BillTo = c.String(),
                        ShipTo = c.String(),
                        CustomerContact = c.String(),
                        CustomerId = c.Int(),
                        CustomerFax = c.String(),
                        CustomerPhone = c.String(),
                        CustomerEmail = c.String(),
                        InvoiceId = c.Int(),
                        INVID = c.String(),
                        Status = c.Int(nullable: false),
                        StoreId = c.Int(),
                        Document_Date = c.DateTime(nullable: false, precision: 6),
                        Document_DocumentId = c.String(),
                        Document_Revision = c.Int(nullable: false),
                        Document_Serial = c.Int(nullable: false),
                        Document_Remark = c.String(),
                        Document_UpdateRevision = c.Boolean(nullable: false),
                        Document_DocumentTypeName = c.String(),
                        Audit_CreatedBy = c.String(),
                        Audit_CreatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_UpdatedBy = c.String(),
                        Audit_UpdatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_Deleted = c.Boolean(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Customers", t => t.CustomerId)
                .ForeignKey("dbo.Invoices", t => t.InvoiceId)
                .ForeignKey("dbo.Stores", t => t.StoreId)
                .Index(t => t.CustomerId)
                .Index(t => t.InvoiceId)
                .Index(t => t.StoreId);

            // Each line requires both a DeliveryNoteId and an InvoiceLineId, and both keys
            // cascade. A line is deleted when its delivery note is deleted, and also when the
            // invoice line it refers to is deleted. QuantityOrdered, QuantityDelivered, Quantity
            // and Balance are separate nullable floats. No constraint or computed column relates
            // them: with ordered 10 and delivered 7, a Balance of 3 exists only if it is written.
            CreateTable(
                "dbo.DeliveryNoteLines",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        InvoiceLineId = c.Int(nullable: false),
                        DeliveryNoteId = c.Int(nullable: false),
                        ProductId = c.Int(),
                        QuantityOrdered = c.Double(),
                        QuantityDelivered = c.Double(),
                        Quantity = c.Double(),
                        Balance = c.Double(),
                        Item = c.String(),
                        Description = c.String(),
                        No = c.Int(),
                        Order = c.Int(),
                        Unit = c.String(),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.DeliveryNotes", t => t.DeliveryNoteId, cascadeDelete: true)
                .ForeignKey("dbo.InvoiceLines", t => t.InvoiceLineId, cascadeDelete: true)
                .ForeignKey("dbo.Products", t => t.ProductId)
                .Index(t => t.InvoiceLineId)
                .Index(t => t.DeliveryNoteId)
                .Index(t => t.ProductId);

            // Invoice lines reference their invoice with a required key that does not cascade,
            // unlike the lines of cash bills, credit notes and quotations. Deleting an invoice
            // that still has lines is rejected, so the lines must be removed first. Deleting an
            // invoice line in turn cascades to the DeliveryNoteLines that reference it. ProductId
            // is optional, and UnitValue, Quantity and Discount accept NULL.
            CreateTable(
                "dbo.InvoiceLines",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Item = c.String(),
                        Description = c.String(),
                        UnitValue = c.Decimal(precision: 15, scale: 5),
                        Quantity = c.Double(),
                        Discount = c.Double(),
                        No = c.Int(),
                        Order = c.Int(),
                        Unit = c.String(),
                        ProductId = c.Int(),
                        InvoiceId = c.Int(nullable: false),
                        TaxChargeCode = c.String(),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Products", t => t.ProductId)
                .ForeignKey("dbo.Invoices", t => t.InvoiceId)
                .Index(t => t.ProductId)
                .Index(t => t.InvoiceId);

            // Header of a quotation. CustomerName is required. TotalType and PaymentTerm are
            // required ints, and QuotationTermsParameter is a nullable int beside the
            // QuotationTerms text. There is no StoreId, unlike most sales headers. Deleting a
            // quotation is rejected while an invoice references it; otherwise its lines are
            // removed through their cascade.
            CreateTable(
                "dbo.Quotations",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        CustomerId = c.Int(),
                        OrderNo = c.String(),
                        CustomerName = c.String(nullable: false),
                        CustomerContact = c.String(),
                        CustomerFax = c.String(),
                        CustomerPhone = c.String(),
                        CustomerEmail = c.String(),
                        CustomerContactPerson = c.String(),
                        QuotationTerms = c.String(),
                        QuotationTermsParameter = c.Int(),
                        BillTo = c.String(),
                        Currency_Symbol = c.String(),
                        Currency_Rate = c.Decimal(nullable: false, precision: 15, scale: 5),
                        Currency_Total = c.Decimal(nullable: false, precision: 15, scale: 5),
                        Currency_ForeignCurrencyId = c.Int(nullable: false),
                        Currency_ForeignTotal = c.Decimal(nullable: false, precision: 15, scale: 5),
                        Status = c.Int(nullable: false),
                        PaymentTerm = c.Int(nullable: false),
                        TotalType = c.Int(nullable: false),
                        TaxTableUsedId = c.Int(),
                        SalesPersonId = c.Int(),
                        SalesPersonName = c.String(),
                        Document_Date = c.DateTime(nullable: false, precision: 6),
                        Document_DocumentId = c.String(),
                        Document_Revision = c.Int(nullable: false),
                        Document_Serial = c.Int(nullable: false),
                        Document_Remark = c.String(),
                        Document_UpdateRevision = c.Boolean(nullable: false),
                        Document_DocumentTypeName = c.String(),
                        Audit_CreatedBy = c.String(),
                        Audit_CreatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_UpdatedBy = c.String(),
                        Audit_UpdatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_Deleted = c.Boolean(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Customers", t => t.CustomerId)
                .ForeignKey("dbo.TaxTables", t => t.TaxTableUsedId)
                .Index(t => t.CustomerId)
                .Index(t => t.TaxTableUsedId);

            // Lines cascade from their quotation. Discount is required here, unlike the nullable
            // Discount on cash bill, invoice and purchase order lines, so inserts must supply a
            // value even when it is 0. ProductId is optional, and a product used by a line cannot
            // be deleted.
            CreateTable(
                "dbo.QuotationLines",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Description = c.String(),
                        Item = c.String(),
                        UnitValue = c.Decimal(precision: 15, scale: 5),
                        Quantity = c.Double(),
                        Discount = c.Double(nullable: false),
                        ProductId = c.Int(),
                        No = c.Int(),
                        Order = c.Int(),
                        TaxChargeCode = c.String(),
                        QuotationId = c.Int(nullable: false),
                        Unit = c.String(),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Products", t => t.ProductId)
                .ForeignKey("dbo.Quotations", t => t.QuotationId, cascadeDelete: true)
                .Index(t => t.ProductId)
                .Index(t => t.QuotationId);

            // Referenced through TaxTableUsedId by CashBills, CreditNotes, Invoices, Quotations,
            // SalesBills and PurchaseOrders. All of these keys are nullable and none cascades, so
            // a tax table in use cannot be deleted. TaxStructure is a required int. The
            // TaxChargeCode columns on line tables are plain text with no key to this table.
            CreateTable(
                "dbo.TaxTables",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Name = c.String(),
                        TaxStructure = c.Int(nullable: false),
                        Audit_CreatedBy = c.String(),
                        Audit_CreatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_UpdatedBy = c.String(),
                        Audit_UpdatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_Deleted = c.Boolean(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);

            // Lines of a receipt. ReceiptId is required and cascades. A line may point at an
            // invoice, a credit note, both or neither, since both keys are nullable. Neither key
            // cascades, so an invoice or credit note referenced by a line cannot be deleted.
            // PaymentValue, Due and Balance are nullable decimal(15,5) columns with no constraint
            // linking them.
            CreateTable(
                "dbo.ReceiptLines",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        PaymentValue = c.Decimal(precision: 15, scale: 5),
                        Due = c.Decimal(precision: 15, scale: 5),
                        Description = c.String(),
                        No = c.Int(),
                        Order = c.Int(),
                        Balance = c.Decimal(precision: 15, scale: 5),
                        ReceiptId = c.Int(nullable: false),
                        InvoiceId = c.Int(),
                        CreditNoteId = c.Int(),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.CreditNotes", t => t.CreditNoteId)
                .ForeignKey("dbo.Invoices", t => t.InvoiceId)
                .ForeignKey("dbo.Receipts", t => t.ReceiptId, cascadeDelete: true)
                .Index(t => t.ReceiptId)
                .Index(t => t.InvoiceId)
                .Index(t => t.CreditNoteId);

            // Receipt header, optionally tied to a customer and a payment method, neither with
            // cascade. Besides the Currency_* and Document_* groups, it stores address, phone and
            // contact text in the row. Deleting a receipt removes its ReceiptLines through their
            // cascade.
            CreateTable(
                "dbo.Receipts",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        CustomerId = c.Int(),
                        Address = c.String(),
                        PhonePrimary = c.String(),
                        PhoneAlternative = c.String(),
                        PaymentReference = c.String(),
                        Currency_Symbol = c.String(),
                        Currency_Rate = c.Decimal(nullable: false, precision: 15, scale: 5),
                        Currency_Total = c.Decimal(nullable: false, precision: 15, scale: 5),
                        Currency_ForeignCurrencyId = c.Int(nullable: false),
                        Currency_ForeignTotal = c.Decimal(nullable: false, precision: 15, scale: 5),
                        CustomerEmail = c.String(),
                        CustomerFax = c.String(),
                        CustomerContact = c.String(),
                        Status = c.Int(nullable: false),
                        CustomerName = c.String(),
                        CustomerContactPerson = c.String(),
                        PaymentMethodId = c.Int(),
                        Document_Date = c.DateTime(nullable: false, precision: 6),
                        Document_DocumentId = c.String(),
                        Document_Revision = c.Int(nullable: false),
                        Document_Serial = c.Int(nullable: false),
                        Document_Remark = c.String(),
                        Document_UpdateRevision = c.Boolean(nullable: false),
                        Document_DocumentTypeName = c.String(),
                        Audit_CreatedBy = c.String(),
                        Audit_CreatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_UpdatedBy = c.String(),
                        Audit_UpdatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_Deleted = c.Boolean(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Customers", t => t.CustomerId)
                .ForeignKey("dbo.PaymentMethods", t => t.PaymentMethodId)
                .Index(t => t.CustomerId)
                .Index(t => t.PaymentMethodId);

            // PaymentMethodId is required and cascades, so removing a payment method deletes its
            // retail receipts. CashBillId, SalesBill_Id and Invoice_Id are all optional and none
            // cascades; the last two follow the Navigation_Id naming pattern. A cash bill, sales
            // bill or invoice still referenced here cannot be deleted. UnitValue is required, as
            // on CashBillReceipts.
            CreateTable(
                "dbo.RetailReceipts",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        PaymentMethodId = c.Int(nullable: false),
                        PaymentDetail = c.String(),
                        UnitValue = c.Decimal(nullable: false, precision: 15, scale: 5),
                        CashBillId = c.Int(),
                        Audit_CreatedBy = c.String(),
                        Audit_CreatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_UpdatedBy = c.String(),
                        Audit_UpdatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_Deleted = c.Boolean(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                        SalesBill_Id = c.Int(),
                        Invoice_Id = c.Int(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.CashBills", t => t.CashBillId)
                .ForeignKey("dbo.PaymentMethods", t => t.PaymentMethodId, cascadeDelete: true)
                .ForeignKey("dbo.SalesBills", t => t.SalesBill_Id)
                .ForeignKey("dbo.Invoices", t => t.Invoice_Id)
                .Index(t => t.PaymentMethodId)
                .Index(t => t.CashBillId)
                .Index(t => t.SalesBill_Id)
                .Index(t => t.Invoice_Id);

            // Header of a sales bill, with Currency_* and Document_* groups but no store and no
            // customer text columns. The customer and tax table keys do not cascade. Deleting a
            // sales bill removes its SalesBillLines, and the delete is rejected while a
            // RetailReceipts row references the bill.
            CreateTable(
                "dbo.SalesBills",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        CustomerId = c.Int(),
                        Status = c.Int(nullable: false),
                        Currency_Symbol = c.String(),
                        Currency_Rate = c.Decimal(nullable: false, precision: 15, scale: 5),
                        Currency_Total = c.Decimal(nullable: false, precision: 15, scale: 5),
                        Currency_ForeignCurrencyId = c.Int(nullable: false),
                        Currency_ForeignTotal = c.Decimal(nullable: false, precision: 15, scale: 5),
                        SalesPersonId = c.Int(),
                        SalesPersonName = c.String(),
                        TaxTableUsedId = c.Int(),
                        Document_Date = c.DateTime(nullable: false, precision: 6),
                        Document_DocumentId = c.String(),
                        Document_Revision = c.Int(nullable: false),
                        Document_Serial = c.Int(nullable: false),
                        Document_Remark = c.String(),
                        Document_UpdateRevision = c.Boolean(nullable: false),
                        Document_DocumentTypeName = c.String(),
                        Audit_CreatedBy = c.String(),
                        Audit_CreatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_UpdatedBy = c.String(),
                        Audit_UpdatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_Deleted = c.Boolean(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Customers", t => t.CustomerId)
                .ForeignKey("dbo.TaxTables", t => t.TaxTableUsedId)
                .Index(t => t.CustomerId)
                .Index(t => t.TaxTableUsedId);

            // Lines cascade from their sales bill. Quantity and UnitPrice are required here,
            // unlike the nullable values on other line tables. PriceAdjust is an optional
            // decimal(15,5) beside UnitPrice, and DescriptionExtra is free text. A product used by
            // a line cannot be deleted.
            CreateTable(
                "dbo.SalesBillLines",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        ProductId = c.Int(),
                        Quantity = c.Double(nullable: false),
                        UnitPrice = c.Decimal(nullable: false, precision: 15, scale: 5),
                        PriceAdjust = c.Decimal(precision: 15, scale: 5),
                        DescriptionExtra = c.String(),
                        SalesBillId = c.Int(nullable: false),
                        TaxChargeCode = c.String(),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Products", t => t.ProductId)
                .ForeignKey("dbo.SalesBills", t => t.SalesBillId, cascadeDelete: true)
                .Index(t => t.ProductId)
                .Index(t => t.SalesBillId);

            // No foreign key in this migration points at this table. Documents hold SalesPersonId
            // as a nullable int and SalesPersonName as text, so removing a salesperson leaves
            // those values in place.
            CreateTable(
                "dbo.SalesPersons",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Name = c.String(),
                        Contact = c.String(),
                        Audit_CreatedBy = c.String(),
                        Audit_CreatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_UpdatedBy = c.String(),
                        Audit_UpdatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_Deleted = c.Boolean(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);

            // Name and Rate are required. No document table has a foreign key to this one; the
            // Currency_ForeignCurrencyId columns are required ints that the schema does not check
            // against it. Deleting a currency removes its rate history through the cascade on
            // CurrencyRateHistories.
            CreateTable(
                "dbo.Currencies",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false),
                        Rate = c.Decimal(nullable: false, precision: 15, scale: 5),
                        CurrencyFormat = c.String(),
                        Symbol = c.String(),
                        Audit_CreatedBy = c.String(),
                        Audit_CreatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_UpdatedBy = c.String(),
                        Audit_UpdatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_Deleted = c.Boolean(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);

            // Rows of recorded rates per currency. CurrencyId is required and cascades. Rate holds
            // at most five decimal places, as it does on Currencies. Apart from the row's Id,
            // Audit_CreatedDate is the only column that can order the history.
            CreateTable(
                "dbo.CurrencyRateHistories",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        CurrencyId = c.Int(nullable: false),
                        Rate = c.Decimal(nullable: false, precision: 15, scale: 5),
                        Audit_CreatedBy = c.String(),
                        Audit_CreatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_UpdatedBy = c.String(),
                        Audit_UpdatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_Deleted = c.Boolean(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Currencies", t => t.CurrencyId, cascadeDelete: true)
                .Index(t => t.CurrencyId);

            // Standalone table with no keys to or from other tables. DocumentType is free text, so
            // the schema does not check it against any document table. Content and Subject are
            // unbounded strings.
            CreateTable(
                "dbo.EmailTemplates",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Name = c.String(),
                        Content = c.String(),
                        Subject = c.String(),
                        DocumentType = c.String(),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);

            // The foreign key to the goods received note is GoodsReceivedNote_Id, which is
            // nullable and has no cascade, so deleting a note that still has lines is rejected.
            // PurchaseOrderLineId is required and cascades, so deleting a purchase order line
            // removes the lines that reference it. PurchasedQuantity, ReceivedQuantity and
            // Quantity are separate nullable floats.
            CreateTable(
                "dbo.GoodsReceivedNoteLines",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Item = c.String(),
                        Description = c.String(),
                        PurchasedQuantity = c.Double(),
                        ReceivedQuantity = c.Double(),
                        Quantity = c.Double(),
                        GoodsRecevedNoteId = c.Int(nullable: false),
                        PurchaseOrderLineId = c.Int(nullable: false),
                        ProductId = c.Int(),
                        No = c.Int(),
                        Order = c.Int(),
                        Unit = c.String(),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                        GoodsReceivedNote_Id = c.Int(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.GoodsReceivedNotes", t => t.GoodsReceivedNote_Id)
                .ForeignKey("dbo.PurchaseOrderLines", t => t.PurchaseOrderLineId, cascadeDelete: true)
                .ForeignKey("dbo.Products", t => t.ProductId)
                .Index(t => t.PurchaseOrderLineId)
                .Index(t => t.ProductId)
                .Index(t => t.GoodsReceivedNote_Id);

            // PurchaseOrderId is required and cascades, so deleting a purchase order removes its
            // goods received notes. POID and INVID are text columns separate from that key.
            // StoreId is optional and has no cascade.
            CreateTable(
                "dbo.GoodsReceivedNotes",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        VendorName = c.String(),
                        POID = c.String(),
                        INVID = c.String(),
                        PurchaseOrderId = c.Int(nullable: false),
                        Status = c.Int(nullable: false),
                        StoreId = c.Int(),
                        Document_Date = c.DateTime(nullable: false, precision: 6),
                        Document_DocumentId = c.String(),
                        Document_Revision = c.Int(nullable: false),
                        Document_Serial = c.Int(nullable: false),
                        Document_Remark = c.String(),
                        Document_UpdateRevision = c.Boolean(nullable: false),
                        Document_DocumentTypeName = c.String(),
                        Audit_CreatedBy = c.String(),
                        Audit_CreatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_UpdatedBy = c.String(),
                        Audit_UpdatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_Deleted = c.Boolean(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.PurchaseOrders", t => t.PurchaseOrderId, cascadeDelete: true)
                .ForeignKey("dbo.Stores", t => t.StoreId)
                .Index(t => t.PurchaseOrderId)
                .Index(t => t.StoreId);

            // Purchase order header, with vendor details stored as text beside the optional
            // VendorId. The vendor, store and tax table keys do not cascade. Deleting a purchase
            // order cascades to PurchaseOrderLines and GoodsReceivedNotes, and from the lines on
            // to GoodsReceivedNoteLines. The delete is rejected while a PaymentLines row
            // references the order.
            CreateTable(
                "dbo.PurchaseOrders",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        VendorName = c.String(),
                        AttentionTo = c.String(),
                        VendorContact = c.String(),
                        VendorPhone = c.String(),
                        VendorFax = c.String(),
                        VendorEmail = c.String(),
                        Currency_Symbol = c.String(),
                        Currency_Rate = c.Decimal(nullable: false, precision: 15, scale: 5),
                        Currency_Total = c.Decimal(nullable: false, precision: 15, scale: 5),
                        Currency_ForeignCurrencyId = c.Int(nullable: false),
                        Currency_ForeignTotal = c.Decimal(nullable: false, precision: 15, scale: 5),
                        VendorId = c.Int(),
                        Status = c.Int(nullable: false),
                        TaxTableUsedId = c.Int(),
                        StoreId = c.Int(),
                        SupplierInvoice = c.String(),
                        Document_Date = c.DateTime(nullable: false, precision: 6),
                        Document_DocumentId = c.String(),
                        Document_Revision = c.Int(nullable: false),
                        Document_Serial = c.Int(nullable: false),
                        Document_Remark = c.String(),
                        Document_UpdateRevision = c.Boolean(nullable: false),
                        Document_DocumentTypeName = c.String(),
                        Audit_CreatedBy = c.String(),
                        Audit_CreatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_UpdatedBy = c.String(),
                        Audit_UpdatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_Deleted = c.Boolean(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Vendors", t => t.VendorId)
                .ForeignKey("dbo.Stores", t => t.StoreId)
                .ForeignKey("dbo.TaxTables", t => t.TaxTableUsedId)
                .Index(t => t.VendorId)
                .Index(t => t.TaxTableUsedId)
                .Index(t => t.StoreId);

            // Lines of a vendor payment. PaymentId is required and cascades. PurchaseOrderId is
            // optional and does not cascade. Like ReceiptLines, each line holds PaymentValue, Due
            // and Balance as separate nullable decimals.
            CreateTable(
                "dbo.PaymentLines",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        PaymentValue = c.Decimal(precision: 15, scale: 5),
                        Due = c.Decimal(precision: 15, scale: 5),
                        Description = c.String(),
                        No = c.Int(),
                        Order = c.Int(),
                        Balance = c.Decimal(precision: 15, scale: 5),
                        PaymentId = c.Int(nullable: false),
                        PurchaseOrderId = c.Int(),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Payments", t => t.PaymentId, cascadeDelete: true)
                .ForeignKey("dbo.PurchaseOrders", t => t.PurchaseOrderId)
                .Index(t => t.PaymentId)
                .Index(t => t.PurchaseOrderId);

            // Payment header, optionally tied to a vendor and a payment method, neither with
            // cascade, so a vendor or method used here cannot be deleted. Vendor details and
            // PaymentDetail are stored as text in the row. Deleting a payment removes its
            // PaymentLines.
            CreateTable(
                "dbo.Payments",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        VendorId = c.Int(),
                        Address = c.String(),
                        PhonePrimary = c.String(),
                        PhoneAlternative = c.String(),
                        Currency_Symbol = c.String(),
                        Currency_Rate = c.Decimal(nullable: false, precision: 15, scale: 5),
                        Currency_Total = c.Decimal(nullable: false, precision: 15, scale: 5),
                        Currency_ForeignCurrencyId = c.Int(nullable: false),
                        Currency_ForeignTotal = c.Decimal(nullable: false, precision: 15, scale: 5),
                        VendorEmail = c.String(),
                        VendorFax = c.String(),
                        VendorContact = c.String(),
                        VendorName = c.String(),
                        VendorContactPerson = c.String(),
                        PaymentMethodId = c.Int(),
                        PaymentDetail = c.String(),
                        Status = c.Int(nullable: false),
                        Document_Date = c.DateTime(nullable: false, precision: 6),
                        Document_DocumentId = c.String(),
                        Document_Revision = c.Int(nullable: false),
                        Document_Serial = c.Int(nullable: false),
                        Document_Remark = c.String(),
                        Document_UpdateRevision = c.Boolean(nullable: false),
                        Document_DocumentTypeName = c.String(),
                        Audit_CreatedBy = c.String(),
                        Audit_CreatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_UpdatedBy = c.String(),
                        Audit_UpdatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_Deleted = c.Boolean(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.PaymentMethods", t => t.PaymentMethodId)
                .ForeignKey("dbo.Vendors", t => t.VendorId)
                .Index(t => t.VendorId)
                .Index(t => t.PaymentMethodId);

            // Name is required. Vendors are referenced by PurchaseOrders and Payments through
            // nullable keys without cascade, so a vendor with any such document cannot be deleted.
            CreateTable(
                "dbo.Vendors",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false),
                        PhonePrimary = c.String(),
                        PhoneAlternative = c.String(),
                        Fax = c.String(),
                        Email = c.String(),
                        ShippingAddress = c.String(),
                        ContactPerson = c.String(),
                        Address = c.String(),
                        Remark = c.String(),
                        Audit_CreatedBy = c.String(),
                        Audit_CreatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_UpdatedBy = c.String(),
                        Audit_UpdatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_Deleted = c.Boolean(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);

            // Lines cascade from their purchase order. A line may point at a product, a purchase
            // item, both or neither; neither of those keys cascades. Deleting a line cascades
            // further to the GoodsReceivedNoteLines that reference it.
            CreateTable(
                "dbo.PurchaseOrderLines",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        PurchaseOrderId = c.Int(nullable: false),
                        Item = c.String(),
                        UnitValue = c.Decimal(precision: 15, scale: 5),
                        Quantity = c.Double(),
                        Discount = c.Double(),
                        No = c.Int(),
                        Order = c.Int(),
                        Unit = c.String(),
                        Description = c.String(),
                        PurchaseItemId = c.Int(),
                        ProductId = c.Int(),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Products", t => t.ProductId)
                .ForeignKey("dbo.PurchaseItems", t => t.PurchaseItemId)
                .ForeignKey("dbo.PurchaseOrders", t => t.PurchaseOrderId, cascadeDelete: true)
                .Index(t => t.PurchaseOrderId)
                .Index(t => t.PurchaseItemId)
                .Index(t => t.ProductId);

            // Purchasable item with its own OrderCode, Unit and nullable UnitPrice, optionally
            // tied to a product without cascade. A purchase item referenced by a purchase order
            // line cannot be deleted.
            CreateTable(
                "dbo.PurchaseItems",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        OrderCode = c.String(),
                        Description = c.String(),
                        Unit = c.String(),
                        UnitPrice = c.Decimal(precision: 15, scale: 5),
                        ProductId = c.Int(),
                        Audit_CreatedBy = c.String(),
                        Audit_CreatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_UpdatedBy = c.String(),
                        Audit_UpdatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_Deleted = c.Boolean(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Products", t => t.ProductId)
                .Index(t => t.ProductId);

            // Each row names another record by its EntityName text and EntityId int. Neither is a
            // foreign key, so the schema does not check that the named record exists. Note_Id
            // optionally ties the row to a note without cascade. Attachments reference this table,
            // and Tags link to it through TagInterestEntities.
            CreateTable(
                "dbo.InterestEntities",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        EntityName = c.String(),
                        EntityId = c.Int(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                        Note_Id = c.Int(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Notes", t => t.Note_Id)
                .Index(t => t.Note_Id);

            // AttachmentEntityId is required and cascades, so deleting an InterestEntities row
            // removes its attachment rows. The database does not touch any file named in Path.
            // AddedOn is a required date column.
            CreateTable(
                "dbo.Attachments",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Name = c.String(),
                        Path = c.String(),
                        AddedOn = c.DateTime(nullable: false, precision: 6),
                        AttachmentEntityId = c.Int(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.InterestEntities", t => t.AttachmentEntityId, cascadeDelete: true)
                .Index(t => t.AttachmentEntityId);

            // Holds only Content besides the shared columns. InterestEntities rows point here
            // through Note_Id without cascade, so a note that is still referenced cannot be
            // deleted.
            CreateTable(
                "dbo.Notes",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Content = c.String(),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);

            // Name has no uniqueness constraint. Deleting a tag removes its TagInterestEntities
            // rows through the cascade and leaves the InterestEntities rows themselves in place.
            CreateTable(
                "dbo.Tags",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Name = c.String(),
                        Description = c.String(),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);

            // Standalone lookup that no table here references. The PaymentTerm columns on Invoices
            // and Quotations are required ints with no key to this table.
            CreateTable(
                "dbo.PaymentTerms",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Name = c.String(),
                        Description = c.String(),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);

            // Holds both a float Rate and a decimal Amount, each required, alongside the required
            // ints Type, Target and SortOrder. No table references it. SortOrder is not unique, so
            // two discounts may share a position.
            CreateTable(
                "dbo.RetailDiscounts",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Name = c.String(),
                        Description = c.String(),
                        ShortName = c.String(),
                        PrintFormat = c.String(),
                        Rate = c.Double(nullable: false),
                        Amount = c.Decimal(nullable: false, precision: 15, scale: 5),
                        SortOrder = c.Int(nullable: false),
                        Type = c.Int(nullable: false),
                        Target = c.Int(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);

            // Stock issue header with a Document_* group and an optional store without cascade.
            // Its lines point here through StockIssue_Id, which is nullable and does not cascade.
            // An issue that still has lines therefore cannot be deleted until they are removed.
            CreateTable(
                "dbo.StockIssues",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        StoreId = c.Int(),
                        Status = c.Int(nullable: false),
                        Document_Date = c.DateTime(nullable: false, precision: 6),
                        Document_DocumentId = c.String(),
                        Document_Revision = c.Int(nullable: false),
                        Document_Serial = c.Int(nullable: false),
                        Document_Remark = c.String(),
                        Document_UpdateRevision = c.Boolean(nullable: false),
                        Document_DocumentTypeName = c.String(),
                        Audit_CreatedBy = c.String(),
                        Audit_CreatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_UpdatedBy = c.String(),
                        Audit_UpdatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_Deleted = c.Boolean(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Stores", t => t.StoreId)
                .Index(t => t.StoreId);

            // The foreign key to the issue is StockIssue_Id. It and ProductId are both nullable,
            // and neither cascades. UnitValue is a nullable decimal(15,5) and Quantity a nullable
            // float.
            CreateTable(
                "dbo.StockIssueLines",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        No = c.Int(),
                        Order = c.Int(),
                        Item = c.String(),
                        ProductId = c.Int(),
                        Description = c.String(),
                        UnitValue = c.Decimal(precision: 15, scale: 5),
                        Unit = c.String(),
                        Quantity = c.Double(),
                        StockReceiveId = c.Int(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                        StockIssue_Id = c.Int(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Products", t => t.ProductId)
                .ForeignKey("dbo.StockIssues", t => t.StockIssue_Id)
                .Index(t => t.ProductId)
                .Index(t => t.StockIssue_Id);

            // Same shape as StockIssues. Unlike issues, deleting a receive removes its lines
            // through their cascade. The optional store key does not cascade.
            CreateTable(
                "dbo.StockReceives",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        StoreId = c.Int(),
                        Status = c.Int(nullable: false),
                        Document_Date = c.DateTime(nullable: false, precision: 6),
                        Document_DocumentId = c.String(),
                        Document_Revision = c.Int(nullable: false),
                        Document_Serial = c.Int(nullable: false),
                        Document_Remark = c.String(),
                        Document_UpdateRevision = c.Boolean(nullable: false),
                        Document_DocumentTypeName = c.String(),
                        Audit_CreatedBy = c.String(),
                        Audit_CreatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_UpdatedBy = c.String(),
                        Audit_UpdatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_Deleted = c.Boolean(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Stores", t => t.StoreId)
                .Index(t => t.StoreId);

            // StockReceiveId is required and cascades, so lines go with their receive. ProductId
            // is optional, and a product used here cannot be deleted.
            CreateTable(
                "dbo.StockReceiveLines",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        No = c.Int(),
                        Order = c.Int(),
                        Item = c.String(),
                        ProductId = c.Int(),
                        Description = c.String(),
                        UnitValue = c.Decimal(precision: 15, scale: 5),
                        Unit = c.String(),
                        Quantity = c.Double(),
                        StockReceiveId = c.Int(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Products", t => t.ProductId)
                .ForeignKey("dbo.StockReceives", t => t.StockReceiveId, cascadeDelete: true)
                .Index(t => t.ProductId)
                .Index(t => t.StockReceiveId);

            // Two separate keys to Stores, for source and destination, both nullable and without
            // cascade. The schema does not stop both keys from naming the same store. Deleting a
            // transfer removes its lines through their cascade.
            CreateTable(
                "dbo.StockTransfers",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        SourceStoreId = c.Int(),
                        DestinationStoreId = c.Int(),
                        Status = c.Int(nullable: false),
                        Document_Date = c.DateTime(nullable: false, precision: 6),
                        Document_DocumentId = c.String(),
                        Document_Revision = c.Int(nullable: false),
                        Document_Serial = c.Int(nullable: false),
                        Document_Remark = c.String(),
                        Document_UpdateRevision = c.Boolean(nullable: false),
                        Document_DocumentTypeName = c.String(),
                        Audit_CreatedBy = c.String(),
                        Audit_CreatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_UpdatedBy = c.String(),
                        Audit_UpdatedDate = c.DateTime(nullable: false, precision: 6),
                        Audit_Deleted = c.Boolean(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Stores", t => t.DestinationStoreId)
                .ForeignKey("dbo.Stores", t => t.SourceStoreId)
                .Index(t => t.SourceStoreId)
                .Index(t => t.DestinationStoreId);

            // StockTransferId is required and cascades. ProductId is optional, with no cascade.
            // The StockTransferLineId column on Stocks is a plain nullable int with no foreign key
            // to this table.
            CreateTable(
                "dbo.StockTransferLines",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        No = c.Int(),
                        Order = c.Int(),
                        Item = c.String(),
                        ProductId = c.Int(),
                        Description = c.String(),
                        UnitValue = c.Decimal(precision: 15, scale: 5),
                        Unit = c.String(),
                        Quantity = c.Double(),
                        StockTransferId = c.Int(nullable: false),
                        Dynamic_Expansion = c.String(storeType: "ntext"),
                        State = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Products", t => t.ProductId)
                .ForeignKey("dbo.StockTransfers", t => t.StockTransferId, cascadeDelete: true)
                .Index(t => t.ProductId)
                .Index(t => t.StockTransferId);

            // Join table for the many-to-many link between Tags and InterestEntities. The
            // composite primary key on Tag_Id and InterestEntity_Id stops the same tag from being
            // attached twice to one entity, so inserting the pair (1, 5) a second time fails. Both
            // keys cascade, so deleting either a tag or an entity removes its link rows. The join
            // table has no Id, State or Dynamic_Expansion columns, unlike every other table here.
            CreateTable(
                "dbo.TagInterestEntities",
                c => new
                    {
                        Tag_Id = c.Int(nullable: false),
                        InterestEntity_Id = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.Tag_Id, t.InterestEntity_Id })
                .ForeignKey("dbo.Tags", t => t.Tag_Id, cascadeDelete: true)
                .ForeignKey("dbo.InterestEntities", t => t.InterestEntity_Id, cascadeDelete: true)
                .Index(t => t.Tag_Id)
                .Index(t => t.InterestEntity_Id);
        }
    }
}
