/*
 * Adds two tables to the enterprise schema: a per-enterprise balance sheet and a history of
 * growth-ratio figures. Up creates both tables and Down drops them again, so the migration is
 * applied or reverted as a unit. The metadata half of the partial class supplies the Id that
 * Entity Framework uses to place this migration after Initial.
 */
namespace Grassland.Enterprise.Domain.EnterpriseContextMigrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class BalanceSheet : DbMigration
    {
        /// <summary>
        /// Runs when the database is updated to this migration or a later one. Each CreateTable
        /// call defines one table, in the order written.
        /// </summary>
        public override void Up()
        {
            // Amounts use decimal(15,5), which allows at most ten digits before the point and five
            // after: 1234567890.12345 fits, but 12345678901 does not. The two equity ratios are
            // stored as strings of up to 4000 characters. The DateTime columns with precision 0
            // keep whole seconds only.
            CreateTable(
                "dbo.demo_balance_sheets",
                c => new
                    {
                        id = c.Int(nullable: false, identity: true),
                        enterprise_id = c.Int(nullable: false),
                        time = c.Int(nullable: false),
                        enterprise_equity_ratio = c.String(maxLength: 4000),
                        real_estate_and_equity_ratio = c.String(maxLength: 4000),
                        current_assets = c.Decimal(nullable: false, precision: 15, scale: 5),
                        equipment_assets = c.Decimal(nullable: false, precision: 15, scale: 5),
                        other_non_current_assets = c.Decimal(nullable: false, precision: 15, scale: 5),
                        total_assets = c.Decimal(nullable: false, precision: 15, scale: 5),
                        total_liabilities = c.Decimal(nullable: false, precision: 15, scale: 5),
                        current_liabilities = c.Decimal(nullable: false, precision: 15, scale: 5),
                        non_current_liabilities = c.Decimal(nullable: false, precision: 15, scale: 5),
                        total_equity = c.Decimal(nullable: false, precision: 15, scale: 5),
                        capital_reserve = c.Decimal(nullable: false, precision: 15, scale: 5),
                        surplus_reserve = c.Decimal(nullable: false, precision: 15, scale: 5),
                        unappropriated_profit = c.Decimal(nullable: false, precision: 15, scale: 5),
                        creator_id = c.String(maxLength: 4000),
                        created_time = c.DateTime(nullable: false, precision: 0),
                        modifier_id = c.String(maxLength: 4000),
                        modified_time = c.DateTime(nullable: false, precision: 0),
                        deletable = c.Boolean(nullable: false),
                        concurrency_lock = c.Binary(),
                    })
                .PrimaryKey(t => t.id);
            
            // Only id is non-nullable here. Every other column, including the two decimal rates,
            // accepts null.
            CreateTable(
                "dbo.demo_growing_ability_ratios_historys",
                c => new
                    {
                        id = c.Int(nullable: false, identity: true),
                        servant = c.Int(),
                        jurisdiction = c.Int(),
                        owner_enterprise = c.String(maxLength: 4000),
                        basic_operating_income_growth_rates = c.String(maxLength: 4000),
                        equity_growth_rate = c.Decimal(precision: 15, scale: 5),
                        growth_rate_of_gross_interest_on_total_assets = c.Decimal(precision: 15, scale: 5),
                    })
                .PrimaryKey(t => t.id);
            
        }
        
        public override void Down()
        {
            // Tables are dropped in the reverse of the order in which Up created them.
            DropTable("dbo.demo_growing_ability_ratios_historys");
            DropTable("dbo.demo_balance_sheets");
        }
    }
}
