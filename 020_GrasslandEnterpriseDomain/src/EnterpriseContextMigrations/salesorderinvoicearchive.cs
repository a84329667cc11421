/*
 * Evolves the database schema in two directions: Up applies the changes, and Down removes them
 * again in dependency order. Up creates a join table linking sales orders to invoices and adds a
 * required Boolean Archive column to twenty document tables. It also gives Products an optional
 * link to another product plus a multiplier column. The paired Designer part supplies the
 * migration Id and the stored target model that the migrations runner uses to order and compare
 * migrations.
 */
namespace Grassland.Enterprise.Domain.EnterpriseContextMigrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class salesorderinvoicearchive : DbMigration
    {
        public override void Up()
        {
            // The composite primary key lets each sales order and invoice pair appear only once,
            // while each side can link to many of the other. Cascade delete on both foreign keys
            // removes the link rows when either the sales order or the invoice is deleted. Each
            // key column also gets its own index.
            CreateTable(
                "dbo.SalesOrderInvoices",
                c => new
                    {
                        SalesOrder_Id = c.Int(nullable: false),
                        Invoice_Id = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.SalesOrder_Id, t.Invoice_Id })
                .ForeignKey("dbo.SalesOrders", t => t.SalesOrder_Id, cascadeDelete: true)
                .ForeignKey("dbo.Invoices", t => t.Invoice_Id, cascadeDelete: true)
                .Index(t => t.SalesOrder_Id)
                .Index(t => t.Invoice_Id);
            
            // The same required Boolean Archive column is added to each of these twenty tables,
            // from BillOfMaterials through StockTransfers.
            AddColumn("dbo.BillOfMaterials", "Archive", c => c.Boolean(nullable: false));
            AddColumn("dbo.CashBills", "Archive", c => c.Boolean(nullable: false));
            AddColumn("dbo.Invoices", "Archive", c => c.Boolean(nullable: false));
            AddColumn("dbo.CreditNotes", "Archive", c => c.Boolean(nullable: false));
            AddColumn("dbo.Receipts", "Archive", c => c.Boolean(nullable: false));
            AddColumn("dbo.DeliveryNotes", "Archive", c => c.Boolean(nullable: false));
            AddColumn("dbo.Quotations", "Archive", c => c.Boolean(nullable: false));
            AddColumn("dbo.SalesBills", "Archive", c => c.Boolean(nullable: false));
            AddColumn("dbo.SalesOrders", "Archive", c => c.Boolean(nullable: false));
            AddColumn("dbo.IndirectMaterialIssueNotes", "Archive", c => c.Boolean(nullable: false));
            AddColumn("dbo.MaterialIssueNotes", "Archive", c => c.Boolean(nullable: false));
            AddColumn("dbo.MaterialReturnNotes", "Archive", c => c.Boolean(nullable: false));
            AddColumn("dbo.WorkOrders", "Archive", c => c.Boolean(nullable: false));
            AddColumn("dbo.WorkSheets", "Archive", c => c.Boolean(nullable: false));
            AddColumn("dbo.Payments", "Archive", c => c.Boolean(nullable: false));
            AddColumn("dbo.PurchaseOrders", "Archive", c => c.Boolean(nullable: false));
            AddColumn("dbo.GoodsReceivedNotes", "Archive", c => c.Boolean(nullable: false));
            AddColumn("dbo.StockIssues", "Archive", c => c.Boolean(nullable: false));
            AddColumn("dbo.StockReceives", "Archive", c => c.Boolean(nullable: false));
            AddColumn("dbo.StockTransfers", "Archive", c => c.Boolean(nullable: false));
            // The column is nullable, so existing products, and products with no base product,
            // keep null here. BaseProductMultiple is likewise optional.
            AddColumn("dbo.Products", "BaseProductId", c => c.Int());
            AddColumn("dbo.Products", "BaseProductMultiple", c => c.Double());
            CreateIndex("dbo.Products", "BaseProductId");
            // The foreign key points back at Products.Id, so a product can name another product as
            // its base. No cascade is requested, so the database refuses to delete a product while
            // others still reference it.
            AddForeignKey("dbo.Products", "BaseProductId", "dbo.Products", "Id");
        }
        
        /// <summary>
        /// Undoes Up by dropping constraints and indexes before the columns and table they depend
        /// on.
        /// </summary>
        public override void Down()
        {
            // Both foreign keys and both indexes must be gone before DropTable removes
            // SalesOrderInvoices.
            DropForeignKey("dbo.SalesOrderInvoices", "Invoice_Id", "dbo.Invoices");
            DropForeignKey("dbo.SalesOrderInvoices", "SalesOrder_Id", "dbo.SalesOrders");
            DropIndex("dbo.SalesOrderInvoices", new[] { "Invoice_Id" });
            DropIndex("dbo.SalesOrderInvoices", new[] { "SalesOrder_Id" });
            DropColumn("dbo.StockTransfers", "Archive");
            DropColumn("dbo.StockReceives", "Archive");
            DropColumn("dbo.StockIssues", "Archive");
            DropColumn("dbo.GoodsReceivedNotes", "Archive");
            DropColumn("dbo.PurchaseOrders", "Archive");
            DropColumn("dbo.Payments", "Archive");
            DropColumn("dbo.WorkSheets", "Archive");
            DropColumn("dbo.WorkOrders", "Archive");
            DropColumn("dbo.MaterialReturnNotes", "Archive");
            DropColumn("dbo.MaterialIssueNotes", "Archive");
            DropColumn("dbo.IndirectMaterialIssueNotes", "Archive");
            DropColumn("dbo.SalesOrders", "Archive");
            DropColumn("dbo.SalesBills", "Archive");
            DropColumn("dbo.Quotations", "Archive");
            DropColumn("dbo.DeliveryNotes", "Archive");
            DropColumn("dbo.Receipts", "Archive");
            DropColumn("dbo.CreditNotes", "Archive");
            DropColumn("dbo.Invoices", "Archive");
            DropColumn("dbo.CashBills", "Archive");
            DropColumn("dbo.BillOfMaterials", "Archive");
            DropTable("dbo.SalesOrderInvoices");
            // The self-referencing foreign key and its index are dropped first, because
            // BaseProductId cannot be dropped while the constraint still uses it.
            DropForeignKey("dbo.Products", "BaseProductId", "dbo.Products");
            DropIndex("dbo.Products", new[] { "BaseProductId" });
            DropColumn("dbo.Products", "BaseProductMultiple");
            DropColumn("dbo.Products", "BaseProductId");
        }
    }
}
