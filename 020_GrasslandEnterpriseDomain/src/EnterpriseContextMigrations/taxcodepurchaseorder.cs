/*
 * Entity Framework migration that adds a nullable TaxChargeCode string column, up to 4000
 * characters, to PurchaseOrderLines; Down drops it again.
 */
namespace Grassland.Enterprise.Domain.EnterpriseContextMigrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class taxcodepurchaseorder : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.PurchaseOrderLines", "TaxChargeCode", c => c.String(maxLength: 4000));
        }
        
        public override void Down()
        {
            DropColumn("dbo.PurchaseOrderLines", "TaxChargeCode");
        }
    }
}
