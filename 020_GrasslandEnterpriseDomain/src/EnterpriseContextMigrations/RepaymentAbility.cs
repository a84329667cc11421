/*
 * Adds one nullable text column, repayment_ability, to the repayment-ability history table created
 * by Initial, and removes it on rollback.
 */
namespace Grassland.Enterprise.Domain.EnterpriseContextMigrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class RepaymentAbility : DbMigration
    {
        public override void Up()
        {
            // Existing rows get null in this column, because it has no default.
            AddColumn("dbo.demo_repaying_ability_ratios_historys", "repayment_ability", c => c.String(maxLength: 4000));
        }
        
        public override void Down()
        {
            DropColumn("dbo.demo_repaying_ability_ratios_historys", "repayment_ability");
        }
    }
}
