namespace Grassland.Enterprise.Domain.EnterpriseContextMigrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.1-30610")]
    public partial class EnterpriseUpdate : DbMigration
    {
        public override void Up()
        {
            CreateTable("dbo.SalesOrders",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        OurOrderNum = c.String(maxLength: 4000),
                        CustomerOrderNum = c.String(maxLength: 4000),
                        GrandTotalAmount = c.Decimal(nullable: false, precision: 15, scale: 5),
                        DiscountAmount = c.Decimal(nullable: false, precision: 15, scale: 5),
                        ProductAmount = c.Decimal(nullable: false, precision: 15, scale: 5),
                        TaxAmount = c.Decimal(nullable: false, precision: 15, scale: 5),
                        MakeSalesOrdersCompanyEmployeeId = c.Int(nullable: false),
                        MakeSalesOrdersPersonPersonTeamId = c.String(maxLength: 4000),
                        OrderDate = c.DateTime(nullable: false),
                        Remark = c.String(maxLength: 4000),
                        HandlingCharges = c.Decimal(nullable: false, precision: 15, scale: 5),
                        FreightCharges = c.Decimal(nullable: false, precision: 15, scale: 5),
                        DiscountAmountApproveId = c.Int(nullable: false),
                        Recalculate = c.Boolean(nullable: false),
                        MakeSalesOrdersPersonId = c.String(maxLength: 4000),
                        AupprovalStatusSalesQuotationsInfo = c.String(maxLength: 4000),
                        AupprovalStatusSalesQuotationsApprovedBy = c.String(maxLength: 4000),
                        AupprovalStatusSalesQuotationsDate = c.DateTime(nullable: false),
                        AupprovalStatusSalesQuotationsStatus = c.String(maxLength: 4000),
                        AupprovalStatusPurchaseQuotationsInfo = c.String(maxLength: 4000),
                        AupprovalStatusPurchaseQuotationsApprovedBy = c.String(maxLength: 4000),
                        AupprovalStatusPurchaseQuotationsDate = c.DateTime(nullable: false),
                        AupprovalStatusPurchaseQuotationsStatus = c.String(maxLength: 4000),
                        AupprovalStatusPurchaseQuotationsGrandTotalFinalDiscountAmountFinalAmountAfterTotalDiscount = c.Double(nullable: false),
                        AupprovalStatusSalesRecapSheetsInfo = c.String(maxLength: 4000),
                        AupprovalStatusSalesRecapSheetsApprovedBy = c.String(maxLength: 4000),
                        AupprovalStatusSalesRecapSheetsDate = c.DateTime(nullable: false),
                        AupprovalStatusSalesRecapSheetsStatus = c.String(maxLength: 4000),
                        ScheduleShipDate = c.DateTime(nullable: false),
                        ProductAmountAfterTransactionDiscount = c.Decimal(nullable: false, precision: 15, scale: 5),
                        ProductAmountAfterTransactionDiscountAndTax = c.Decimal(nullable: false, precision: 15, scale: 5),
                        LineDiscountAmountCA = c.Decimal(nullable: false, precision: 15, scale: 5),
                        GrandTotalAmountAfterLineDiscountAmount = c.Decimal(nullable: false, precision: 15, scale: 5),
                        TransactionDiscountAmountApproveId = c.Int(nullable: false),
                        LineDiscountAmountCAApproveId = c.Int(nullable: false),
                        TrackNum = c.String(maxLength: 4000),
                        CustomerId = c.Int(nullable: false),
                        QuotationId = c.Int(nullable: false),
                        TaxTableUsedId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Customers", t => t.CustomerId)
                .ForeignKey("dbo.Quotations", t => t.QuotationId)
                .ForeignKey("dbo.TaxTables", t => t.TaxTableUsedId)
                .Index(t => t.CustomerId)
                .Index(t => t.QuotationId)
                .Index(t => t.TaxTableUsedId);
            
            CreateTable("dbo.SalesOrderLines",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        ProductInfo_Name = c.String(maxLength: 4000),
                        ProductInfo_Description = c.String(maxLength: 4000),
                        Quantity = c.Decimal(precision: 15, scale: 5),
                        TruckLoad = c.Double(),
                        Weight = c.Double(),
                        UnitPrice = c.Int(),
                        ProductId = c.Int(nullable: false),
                        SalesOrderId = c.Int(nullable: false),
                        UnitOfMeasurement = c.String(maxLength: 4000),
                        UnitOfMeasurementConvertMultipleTimesConvertTo = c.Int(),
                        Line = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Products", t => t.ProductId)
                .ForeignKey("dbo.SalesOrders", t => t.SalesOrderId, cascadeDelete: true)
                .Index(t => t.ProductId)
                .Index(t => t.SalesOrderId);
            
            CreateTable("dbo.SalesOrderReceipts",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        PaymentMethodId = c.Int(nullable: false),
                        Amount = c.Decimal(nullable: false, precision: 15, scale: 5),
                        SalesOrderId = c.Int(nullable: false),
                        AddInfo = c.String(maxLength: 4000),
                        AddDate = c.DateTime(nullable: false),
                        Remark = c.String(maxLength: 4000),
                        ApproveId = c.Int(nullable: false),
                        CheckedByManager = c.Boolean(nullable: false),
                        CheckResult = c.String(maxLength: 4000),
                        CheckDate = c.DateTime(nullable: false),
                        IsReceipted = c.Boolean(nullable: false),
                        AccountingBookInformationId = c.String(maxLength: 4000),
                        ReceiptedBy_Name = c.String(maxLength: 4000),
                        ReceiptedBy_Description = c.String(maxLength: 4000),
                        ReceiptedBy_Id = c.String(maxLength: 255),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.PaymentMethods", t => t.PaymentMethodId)
                .ForeignKey("dbo.SalesOrders", t => t.SalesOrderId, cascadeDelete: true)
                .Index(t => t.PaymentMethodId)
                .Index(t => t.SalesOrderId);
            
            CreateTable("dbo.CompanyBranches",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Address = c.String(nullable: false, maxLength: 4000),
                        PhoneNumber = c.String(maxLength: 4000),
                        FaxNumber = c.String(maxLength: 4000),
                        ContactPerson = c.String(maxLength: 4000),
                        ContactPersonTitle = c.String(maxLength: 4000),
                        ContactPersonPhone = c.String(maxLength: 4000),
                        ContactPersonMobile = c.String(maxLength: 4000),
                        Remark = c.String(maxLength: 4000),
                        AddInfo = c.String(maxLength: 4000),
                        AddDate = c.DateTime(nullable: false),
                        BranchName = c.String(maxLength: 4000),
                        LastSequenceNumber = c.String(maxLength: 4000),
                        Active = c.Boolean(nullable: false),
                        Description = c.String(maxLength: 4000),
                        CompanyId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.CompanyProfiles", t => t.CompanyId)
                .Index(t => t.CompanyId);
            
            AddColumn("dbo.CashBills", "SalesOrderId", c => c.Int(nullable: false));
            AddColumn("dbo.PurchaseOrders", "ShipTo", c => c.String(maxLength: 4000));
            AddColumn("dbo.PurchaseOrders", "BranchId", c => c.Int(nullable: false));
            CreateIndex("dbo.CashBills", "SalesOrderId");
            AddForeignKey("dbo.CashBills", "SalesOrderId", "dbo.SalesOrders", "Id");
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.CompanyBranches", "CompanyId", "dbo.CompanyProfiles");
            DropForeignKey("dbo.CashBills", "SalesOrderId", "dbo.SalesOrders");
            DropForeignKey("dbo.SalesOrders", "TaxTableUsedId", "dbo.TaxTables");
            DropForeignKey("dbo.SalesOrderReceipts", "SalesOrderId", "dbo.SalesOrders");
            DropForeignKey("dbo.SalesOrderReceipts", "PaymentMethodId", "dbo.PaymentMethods");
            DropForeignKey("dbo.SalesOrderLines", "SalesOrderId", "dbo.SalesOrders");
            DropForeignKey("dbo.SalesOrderLines", "ProductId", "dbo.Products");
            DropForeignKey("dbo.SalesOrders", "QuotationId", "dbo.Quotations");
            DropForeignKey("dbo.SalesOrders", "CustomerId", "dbo.Customers");
            DropIndex("dbo.CompanyBranches", new[] { "CompanyId" });
            DropIndex("dbo.SalesOrderReceipts", new[] { "SalesOrderId" });
            DropIndex("dbo.SalesOrderReceipts", new[] { "PaymentMethodId" });
            DropIndex("dbo.SalesOrderLines", new[] { "SalesOrderId" });
            DropIndex("dbo.SalesOrderLines", new[] { "ProductId" });
            DropIndex("dbo.SalesOrders", new[] { "TaxTableUsedId" });
            DropIndex("dbo.SalesOrders", new[] { "QuotationId" });
            DropIndex("dbo.SalesOrders", new[] { "CustomerId" });
            DropIndex("dbo.CashBills", new[] { "SalesOrderId" });
            DropColumn("dbo.PurchaseOrders", "BranchId");
            DropColumn("dbo.PurchaseOrders", "ShipTo");
            DropColumn("dbo.CashBills", "SalesOrderId");
            DropTable("dbo.CompanyBranches");
            DropTable("dbo.SalesOrderReceipts");
            DropTable("dbo.SalesOrderLines");
            DropTable("dbo.SalesOrders");
        }
    }
}
