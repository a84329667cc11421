/*
 * Adds database storage for work order requests and their lines, and removes it again. Up creates
 * the parent table WorkOrderRequests before WorkOrderRequestLines, because each line holds a
 * foreign key to its request. Down undoes the work in reverse: it drops foreign keys, then
 * indexes, then the tables, with the lines table dropped first.
 */
namespace Grassland.Enterprise.Domain.EnterpriseContextMigrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Add_WorkOrderRequest : DbMigration
    {
        public override void Up()
        {
            // The dbo.Customers table must already exist for the CustomerId foreign key.
            // LocationId, TruckId and AssignedPersonId are plain integer columns with no
            // constraint or index here. Most text columns are capped at 4000 characters, while
            // Site has no length given.
            CreateTable(
                "dbo.WorkOrderRequests",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Category = c.String(maxLength: 4000),
                        AssignedPersonId = c.Int(),
                        Time = c.DateTime(nullable: false),
                        Description = c.String(maxLength: 4000),
                        LocationId = c.Int(nullable: false),
                        CustomerId = c.Int(nullable: false),
                        ServerLocationDescription = c.String(maxLength: 4000),
                        IsReplacedOldCRHD = c.Boolean(nullable: false),
                        OldCRHD = c.String(maxLength: 4000),
                        IsReplacedOldCHHP365Cert = c.Boolean(nullable: false),
                        OldCHHP365Cert = c.String(maxLength: 4000),
                        NewCertificateNumber = c.DateTime(nullable: false),
                        OldManufacturer = c.String(maxLength: 4000),
                        OldModel = c.DateTime(nullable: false),
                        Resolution = c.Boolean(nullable: false),
                        Site = c.String(),
                        TruckId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Customers", t => t.CustomerId)
                .Index(t => t.CustomerId);
            
            // This table is created second so that dbo.WorkOrderRequests exists when its foreign
            // key is added. Because of cascadeDelete, deleting a request also deletes its lines.
            // The ProductId key has no cascade, so a product still referenced by a line cannot be
            // deleted.
            CreateTable(
                "dbo.WorkOrderRequestLines",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        LastNumber = c.Int(),
                        StartNumber = c.Int(),
                        EndingNumber = c.Int(),
                        Comment = c.String(maxLength: 4000),
                        Unit = c.String(maxLength: 4000),
                        ProductId = c.Int(nullable: false),
                        Quantity = c.Double(),
                        Remark = c.String(),
                        WorkOrderRequestId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Products", t => t.ProductId)
                .ForeignKey("dbo.WorkOrderRequests", t => t.WorkOrderRequestId, cascadeDelete: true)
                .Index(t => t.ProductId)
                .Index(t => t.WorkOrderRequestId);
        }
        
        public override void Down()
        {
            // Foreign keys go first because a table that is still referenced by a constraint
            // cannot be dropped.
            DropForeignKey("dbo.WorkOrderRequestLines", "WorkOrderRequestId", "dbo.WorkOrderRequests");
            DropForeignKey("dbo.WorkOrderRequestLines", "ProductId", "dbo.Products");
            DropForeignKey("dbo.WorkOrderRequests", "CustomerId", "dbo.Customers");
            DropIndex("dbo.WorkOrderRequestLines", new[] { "WorkOrderRequestId" });
            DropIndex("dbo.WorkOrderRequestLines", new[] { "ProductId" });
            DropIndex("dbo.WorkOrderRequests", new[] { "CustomerId" });
            // The lines table is dropped before its parent, matching the reverse of the creation
            // order in Up.
            DropTable("dbo.WorkOrderRequestLines");
            DropTable("dbo.WorkOrderRequests");
        }
    }
}
