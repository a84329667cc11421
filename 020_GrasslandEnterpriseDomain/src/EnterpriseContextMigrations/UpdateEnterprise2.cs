/*
 * Entity Framework migration that adds StoreId to CompanyBranches and BranchId to SalesBills,
 * indexes both and keys them to Stores and CompanyBranches, and redefines
 * RetailReceipts.CashBillId. Down drops the keys and indexes before the column changes they rest
 * on.
 */
namespace Grassland.Enterprise.Domain.EnterpriseContextMigrations
{
    using System.Data.Entity.Migrations;
    
    public partial class UpdateEnterprise2 : DbMigration
    {
        public override void Up()
        {
            // The CashBillId key and index are removed before AlterColumn and rebuilt after it, so
            // nothing depends on the column while it changes.
            DropForeignKey("dbo.RetailReceipts", "CashBillId", "dbo.CashBills");
            DropIndex("dbo.RetailReceipts", new[] { "CashBillId" });
            // On tables that already hold rows, these non-nullable columns get a default value,
            // which must match an existing Id before the foreign keys below can be added.
            AddColumn("dbo.CompanyBranches", "StoreId", c => c.Int(nullable: false));
            AddColumn("dbo.SalesBills", "BranchId", c => c.Int(nullable: false));
            AlterColumn("dbo.RetailReceipts", "CashBillId", c => c.Int(nullable: false));
            CreateIndex("dbo.RetailReceipts", "CashBillId");
            CreateIndex("dbo.SalesBills", "BranchId");
            CreateIndex("dbo.CompanyBranches", "StoreId");
            AddForeignKey("dbo.CompanyBranches", "StoreId", "dbo.Stores", "Id");
            AddForeignKey("dbo.SalesBills", "BranchId", "dbo.CompanyBranches", "Id");
            AddForeignKey("dbo.RetailReceipts", "CashBillId", "dbo.CashBills", "Id");
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.RetailReceipts", "CashBillId", "dbo.CashBills");
            DropForeignKey("dbo.SalesBills", "BranchId", "dbo.CompanyBranches");
            DropForeignKey("dbo.CompanyBranches", "StoreId", "dbo.Stores");
            DropIndex("dbo.CompanyBranches", new[] { "StoreId" });
            DropIndex("dbo.SalesBills", new[] { "BranchId" });
            DropIndex("dbo.RetailReceipts", new[] { "CashBillId" });
            // Restores the identity column and the cascade-delete key that Up replaced.
            AlterColumn("dbo.RetailReceipts", "CashBillId", c => c.Int(nullable: false, identity: true));
            DropColumn("dbo.SalesBills", "BranchId");
            DropColumn("dbo.CompanyBranches", "StoreId");
            CreateIndex("dbo.RetailReceipts", "CashBillId");
            AddForeignKey("dbo.RetailReceipts", "CashBillId", "dbo.CashBills", "Id", cascadeDelete: true);
        }
    }
}
