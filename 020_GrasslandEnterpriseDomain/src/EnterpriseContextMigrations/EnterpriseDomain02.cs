namespace Grassland.Enterprise.Domain.EnterpriseContextMigrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.1-30610")]
    public sealed class EnterpriseDomain02 : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(EnterpriseDomain02));
        
        string IMigrationMetadata.Id
        {
            get { return "201511220229523_EnterpriseDomain02"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        public override void Up()
        {
            AddColumn("dbo.StockTransactions", "CurrentQuantity", c => c.Double(nullable: false));
            AddColumn("dbo.CashBills", "BranchId", c => c.Int(nullable: false));
            AddColumn("dbo.Invoices", "BranchId", c => c.Int(nullable: false));
            AddColumn("dbo.CreditNotes", "BranchId", c => c.Int(nullable: false));
            AddColumn("dbo.Receipts", "BranchId", c => c.Int(nullable: false));
            AddColumn("dbo.DeliveryNotes", "BranchId", c => c.Int(nullable: false));
            AddColumn("dbo.Quotations", "BranchId", c => c.Int(nullable: false));
            AddColumn("dbo.SalesOrders", "BranchId", c => c.Int(nullable: false));
            AddColumn("dbo.DebitNotes", "BranchId", c => c.Int(nullable: false));
            AddColumn("dbo.GoodsReceivedNotes", "BranchId", c => c.Int(nullable: false));
            AddColumn("dbo.Payments", "BranchId", c => c.Int(nullable: false));
            AddColumn("dbo.PurchaseRequisitions", "BranchId", c => c.Int(nullable: false));
            AddColumn("dbo.StockIssues", "BranchId", c => c.Int(nullable: false));
            AddColumn("dbo.StockReceives", "BranchId", c => c.Int(nullable: false));
            AddColumn("dbo.StockTransfers", "BranchId", c => c.Int(nullable: false));
            AddColumn("dbo.SelfBilledInvoices", "BranchId", c => c.Int());
            CreateIndex("dbo.CashBills", "BranchId");
            CreateIndex("dbo.Invoices", "BranchId");
            CreateIndex("dbo.CreditNotes", "BranchId");
            CreateIndex("dbo.Receipts", "BranchId");
            CreateIndex("dbo.DeliveryNotes", "BranchId");
            CreateIndex("dbo.Quotations", "BranchId");
            CreateIndex("dbo.SalesOrders", "BranchId");
            CreateIndex("dbo.DebitNotes", "BranchId");
            CreateIndex("dbo.GoodsReceivedNotes", "BranchId");
            CreateIndex("dbo.PurchaseOrders", "BranchId");
            CreateIndex("dbo.Payments", "BranchId");
            CreateIndex("dbo.PurchaseRequisitions", "BranchId");
            CreateIndex("dbo.SelfBilledInvoices", "BranchId");
            CreateIndex("dbo.StockIssues", "BranchId");
            CreateIndex("dbo.StockReceives", "BranchId");
            CreateIndex("dbo.StockTransfers", "BranchId");
            AddForeignKey("dbo.CashBills", "BranchId", "dbo.CompanyBranches", "Id");
            AddForeignKey("dbo.Invoices", "BranchId", "dbo.CompanyBranches", "Id");
            AddForeignKey("dbo.CreditNotes", "BranchId", "dbo.CompanyBranches", "Id");
            AddForeignKey("dbo.Receipts", "BranchId", "dbo.CompanyBranches", "Id");
            AddForeignKey("dbo.DeliveryNotes", "BranchId", "dbo.CompanyBranches", "Id");
            AddForeignKey("dbo.Quotations", "BranchId", "dbo.CompanyBranches", "Id");
            AddForeignKey("dbo.SalesOrders", "BranchId", "dbo.CompanyBranches", "Id");
            AddForeignKey("dbo.DebitNotes", "BranchId", "dbo.CompanyBranches", "Id");
            AddForeignKey("dbo.GoodsReceivedNotes", "BranchId", "dbo.CompanyBranches", "Id");
            AddForeignKey("dbo.PurchaseOrders", "BranchId", "dbo.CompanyBranches", "Id");
            AddForeignKey("dbo.Payments", "BranchId", "dbo.CompanyBranches", "Id");
            AddForeignKey("dbo.PurchaseRequisitions", "BranchId", "dbo.CompanyBranches", "Id");
            AddForeignKey("dbo.SelfBilledInvoices", "BranchId", "dbo.CompanyBranches", "Id");
            AddForeignKey("dbo.StockIssues", "BranchId", "dbo.CompanyBranches", "Id");
            AddForeignKey("dbo.StockReceives", "BranchId", "dbo.CompanyBranches", "Id");
            AddForeignKey("dbo.StockTransfers", "BranchId", "dbo.CompanyBranches", "Id");
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.StockTransfers", "BranchId", "dbo.CompanyBranches");
            DropForeignKey("dbo.StockReceives", "BranchId", "dbo.CompanyBranches");
            DropForeignKey("dbo.StockIssues", "BranchId", "dbo.CompanyBranches");
            DropForeignKey("dbo.SelfBilledInvoices", "BranchId", "dbo.CompanyBranches");
            DropForeignKey("dbo.PurchaseRequisitions", "BranchId", "dbo.CompanyBranches");
            DropForeignKey("dbo.Payments", "BranchId", "dbo.CompanyBranches");
            DropForeignKey("dbo.PurchaseOrders", "BranchId", "dbo.CompanyBranches");
            DropForeignKey("dbo.GoodsReceivedNotes", "BranchId", "dbo.CompanyBranches");
            DropForeignKey("dbo.DebitNotes", "BranchId", "dbo.CompanyBranches");
            DropForeignKey("dbo.SalesOrders", "BranchId", "dbo.CompanyBranches");
            DropForeignKey("dbo.Quotations", "BranchId", "dbo.CompanyBranches");
            DropForeignKey("dbo.DeliveryNotes", "BranchId", "dbo.CompanyBranches");
            DropForeignKey("dbo.Receipts", "BranchId", "dbo.CompanyBranches");
            DropForeignKey("dbo.CreditNotes", "BranchId", "dbo.CompanyBranches");
            DropForeignKey("dbo.Invoices", "BranchId", "dbo.CompanyBranches");
            DropForeignKey("dbo.CashBills", "BranchId", "dbo.CompanyBranches");
            DropIndex("dbo.StockTransfers", new[] { "BranchId" });
            DropIndex("dbo.StockReceives", new[] { "BranchId" });
            DropIndex("dbo.StockIssues", new[] { "BranchId" });
            DropIndex("dbo.SelfBilledInvoices", new[] { "BranchId" });
            DropIndex("dbo.PurchaseRequisitions", new[] { "BranchId" });
            DropIndex("dbo.Payments", new[] { "BranchId" });
            DropIndex("dbo.PurchaseOrders", new[] { "BranchId" });
            DropIndex("dbo.GoodsReceivedNotes", new[] { "BranchId" });
            DropIndex("dbo.DebitNotes", new[] { "BranchId" });
            DropIndex("dbo.SalesOrders", new[] { "BranchId" });
            DropIndex("dbo.Quotations", new[] { "BranchId" });
            DropIndex("dbo.DeliveryNotes", new[] { "BranchId" });
            DropIndex("dbo.Receipts", new[] { "BranchId" });
            DropIndex("dbo.CreditNotes", new[] { "BranchId" });
            DropIndex("dbo.Invoices", new[] { "BranchId" });
            DropIndex("dbo.CashBills", new[] { "BranchId" });
            DropColumn("dbo.StockTransfers", "BranchId");
            DropColumn("dbo.SelfBilledInvoices", "BranchId");
            DropColumn("dbo.StockReceives", "BranchId");
            DropColumn("dbo.StockIssues", "BranchId");
            DropColumn("dbo.PurchaseRequisitions", "BranchId");
            DropColumn("dbo.Payments", "BranchId");
            DropColumn("dbo.GoodsReceivedNotes", "BranchId");
            DropColumn("dbo.DebitNotes", "BranchId");
            DropColumn("dbo.SalesOrders", "BranchId");
            DropColumn("dbo.Quotations", "BranchId");
            DropColumn("dbo.DeliveryNotes", "BranchId");
            DropColumn("dbo.Receipts", "BranchId");
            DropColumn("dbo.CreditNotes", "BranchId");
            DropColumn("dbo.Invoices", "BranchId");
            DropColumn("dbo.CashBills", "BranchId");
            DropColumn("dbo.StockTransactions", "CurrentQuantity");
        }
    }
}
