/*
 * Supplies the Entity Framework metadata for one migration and the Down step that undoes its
 * schema changes. EF reads Id, Source and Target through IMigrationMetadata to track and compare
 * this migration, and calls Down when the database is migrated back past it. Down runs in a fixed
 * order: foreign keys, then indexes, then columns on kept tables, then whole tables, so nothing is
 * removed while something still depends on it.
 */
namespace Grassland.Enterprise.Domain.EnterpriseContextMigrations
{
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed partial class EnterpriseDomainUpdate : DbMigration, IMigrationMetadata
    {
        /// <summary>
        /// Built from the migration's type, so it looks up the resources compiled for this class;
        /// only Target reads from it.
        /// </summary>
        private readonly ResourceManager Resources = new ResourceManager(typeof(EnterpriseDomainUpdate));
        
        /// <summary>
        /// EF stores this string in its migration history to tell whether the migration has been
        /// applied and to order migrations, so changing it makes EF treat this as a different
        /// migration.
        /// </summary>
        string IMigrationMetadata.Id
        {
            get { return "201510300910265_EnterpriseDomainUpdate"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            // Returns the serialized model stored under the resource name Target, which EF
            // compares with the current model to find pending model changes.
            get { return Resources.GetString("Target"); }
        }
        
        public override void Down()
        {
            // Constraints come off first because the indexes, columns and tables removed below
            // back or hold them, and a referenced table or key column cannot be dropped while a
            // constraint remains.
            DropForeignKey("dbo.SelfBilledInvoices", "VendorId", "dbo.Vendors");
            DropForeignKey("dbo.SelfBilledInvoices", "TaxTableUsedId", "dbo.TaxTables");
            DropForeignKey("dbo.SelfBilledInvoices", "StoreId", "dbo.Stores");
            DropForeignKey("dbo.SelfBilledInvoiceLines", "SelfBilledInvoiceId", "dbo.SelfBilledInvoices");
            DropForeignKey("dbo.SelfBilledInvoiceLines", "ProductId", "dbo.Products");
            DropForeignKey("dbo.PaymentLines", "SelfBilledInvoice_Id", "dbo.SelfBilledInvoices");
            DropForeignKey("dbo.PurchaseOrders", "PurchaseRequisition_Id", "dbo.PurchaseRequisitions");
            DropForeignKey("dbo.PurchaseRequisitionLines", "PurchaseRequisitionId", "dbo.PurchaseRequisitions");
            DropForeignKey("dbo.PurchaseOrderLines", "PurchaseRequisitionLine_Id", "dbo.PurchaseRequisitionLines");
            DropForeignKey("dbo.PurchaseRequisitionLines", "ProductId", "dbo.Products");
            DropForeignKey("dbo.DebitNotes", "TaxTableUsedId", "dbo.TaxTables");
            DropForeignKey("dbo.DebitNotes", "StoreId", "dbo.Stores");
            DropForeignKey("dbo.ReceiptLines", "DebitNote_Id", "dbo.DebitNotes");
            DropForeignKey("dbo.DebitNotes", "InvoiceId", "dbo.Invoices");
            DropForeignKey("dbo.DebitNoteLines", "ProductId", "dbo.Products");
            DropForeignKey("dbo.DebitNoteLines", "DebitNoteId", "dbo.DebitNotes");
            DropForeignKey("dbo.DebitNotes", "CustomerId", "dbo.Customers");
            DropForeignKey("dbo.SalesBillLines", "SalesPersonId", "dbo.SalesPersons");
            // Each index here covers a column whose foreign key was just dropped; it must go
            // before its column or table is removed.
            DropIndex("dbo.SelfBilledInvoiceLines", new[] { "ProductId" });
            DropIndex("dbo.SelfBilledInvoiceLines", new[] { "SelfBilledInvoiceId" });
            DropIndex("dbo.SelfBilledInvoices", new[] { "StoreId" });
            DropIndex("dbo.SelfBilledInvoices", new[] { "TaxTableUsedId" });
            DropIndex("dbo.SelfBilledInvoices", new[] { "VendorId" });
            DropIndex("dbo.PurchaseRequisitionLines", new[] { "ProductId" });
            DropIndex("dbo.PurchaseRequisitionLines", new[] { "PurchaseRequisitionId" });
            DropIndex("dbo.PaymentLines", new[] { "SelfBilledInvoice_Id" });
            DropIndex("dbo.PurchaseOrders", new[] { "PurchaseRequisition_Id" });
            DropIndex("dbo.PurchaseOrderLines", new[] { "PurchaseRequisitionLine_Id" });
            DropIndex("dbo.DebitNoteLines", new[] { "DebitNoteId" });
            DropIndex("dbo.DebitNoteLines", new[] { "ProductId" });
            DropIndex("dbo.DebitNotes", new[] { "StoreId" });
            DropIndex("dbo.DebitNotes", new[] { "TaxTableUsedId" });
            DropIndex("dbo.DebitNotes", new[] { "InvoiceId" });
            DropIndex("dbo.DebitNotes", new[] { "CustomerId" });
            DropIndex("dbo.SalesBillLines", new[] { "SalesPersonId" });
            DropIndex("dbo.ReceiptLines", new[] { "DebitNote_Id" });
            // These columns belong to tables that stay, so only the column is removed; each one
            // held a key dropped above.
            DropColumn("dbo.PaymentLines", "SelfBilledInvoice_Id");
            DropColumn("dbo.PurchaseOrders", "PurchaseRequisition_Id");
            DropColumn("dbo.PurchaseOrderLines", "PurchaseRequisitionLine_Id");
            DropColumn("dbo.SalesBillLines", "SalesPersonId");
            DropColumn("dbo.ReceiptLines", "DebitNote_Id");
            // With every constraint among these tables already gone they can be dropped, each line
            // table still before its header; Expenses has no constraint listed here.
            DropTable("dbo.SelfBilledInvoiceLines");
            DropTable("dbo.SelfBilledInvoices");
            DropTable("dbo.PurchaseRequisitionLines");
            DropTable("dbo.PurchaseRequisitions");
            DropTable("dbo.Expenses");
            DropTable("dbo.DebitNoteLines");
            DropTable("dbo.DebitNotes");
        }
    }
}
