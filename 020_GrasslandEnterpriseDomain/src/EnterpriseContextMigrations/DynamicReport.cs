/*
 * Entity Framework migration that adds a table of dynamic business reports and an optional link
 * from cash bills to credit notes; Up applies both changes and Down reverses them in the opposite
 * order.
 */
namespace Grassland.Enterprise.Domain.EnterpriseContextMigrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class DynamicReport : DbMigration
    {
        public override void Up()
        {
            // String columns are capped at 4000 characters, except BusinessTitle, which has no
            // length limit; both timestamps and Accessory are required.
            CreateTable(
                "dbo.BusinessDynamicReports",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Title = c.String(maxLength: 4000),
                        BusinessRecordId = c.String(maxLength: 4000),
                        BusinessTypeName = c.String(maxLength: 4000),
                        ReportType = c.String(maxLength: 4000),
                        Content = c.String(maxLength: 4000),
                        Recorder = c.String(maxLength: 4000),
                        RecordingTime = c.DateTime(nullable: false),
                        Stickier = c.String(maxLength: 4000),
                        StickingTime = c.DateTime(nullable: false),
                        IsSticky = c.Boolean(nullable: false),
                        BusinessTitle = c.String(),
                        Accessory = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            // The column is nullable, so cash bills that already exist are left with no credit
            // note.
            AddColumn("dbo.CashBills", "CreditNoteId", c => c.Int());
            CreateIndex("dbo.CashBills", "CreditNoteId");
            AddForeignKey("dbo.CashBills", "CreditNoteId", "dbo.CreditNotes", "Id");
        }
        
        public override void Down()
        {
            // The foreign key and index are dropped before the column because both depend on it.
            DropForeignKey("dbo.CashBills", "CreditNoteId", "dbo.CreditNotes");
            DropIndex("dbo.CashBills", new[] { "CreditNoteId" });
            DropColumn("dbo.CashBills", "CreditNoteId");
            DropTable("dbo.BusinessDynamicReports");
        }
    }
}
