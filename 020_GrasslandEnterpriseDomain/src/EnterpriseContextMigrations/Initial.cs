/*
 * Creates the starting enterprise schema: an income statement table, a registration-information
 * table, a shareholder table, and three ratio-history tables for financial leverage, profitability
 * and repayment ability. Each table gets an identity integer id as its single primary key. No
 * foreign keys are declared, so links such as enterprise_id, parent_id and
 * enterprise_registration_id are plain integers whose consistency rests on the application. The
 * three history tables share a layout: servant, jurisdiction and owner_enterprise, then their
 * ratio columns, then a block of audit columns. A later migration adds a column to the
 * repayment-ability history.
 */
namespace Grassland.Enterprise.Domain.EnterpriseContextMigrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Initial : DbMigration
    {
        /// <summary>
        /// Tables are created in the order written. None of them references another through a
        /// constraint, so the order carries no dependency.
        /// </summary>
        public override void Up()
        {
            // Most figures here are nullable and mix decimal(15,5), double and int columns. Only
            // id, period and time are required. The remark column has no maxLength, so its width
            // is left to the provider's default for strings.
            CreateTable(
                "dbo.demo_enterprise_income_statement",
                c => new
                    {
                        id = c.Int(nullable: false, identity: true),
                        major_services_income = c.String(maxLength: 4000),
                        primary_services_income = c.String(maxLength: 4000),
                        operating_income = c.Decimal(precision: 15, scale: 5),
                        net_profits = c.Decimal(precision: 15, scale: 5),
                        parent_net_profits = c.Decimal(precision: 15, scale: 5),
                        investment_income = c.Double(),
                        sales_costs = c.Int(),
                        enterprise_id = c.Int(),
                        parent_id = c.Int(),
                        period = c.Int(nullable: false),
                        tax_and_additional_accountant = c.String(maxLength: 4000),
                        state = c.String(maxLength: 4000),
                        remark = c.String(),
                        time = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.id);
            
            // uscid_number is the only required string column. industry and parent_client have no
            // length limit, while the other text columns are capped at 4000 characters.
            // registration_date, corporate, capital, parent_id, parent_corporate and avail are
            // non-nullable, so every insert must supply them; enterprise_id may be null.
            CreateTable(
                "dbo.demo_enterprise_registration_informations",
                c => new
                    {
                        id = c.Int(nullable: false, identity: true),
                        uscid_number = c.String(nullable: false, maxLength: 4000),
                        enterprise_name = c.String(maxLength: 4000),
                        registration_date = c.DateTime(nullable: false),
                        referenced_name = c.String(maxLength: 4000),
                        legal_representative = c.String(maxLength: 4000),
                        enterprise_state = c.String(maxLength: 4000),
                        enterprise_type = c.String(maxLength: 4000),
                        corporate = c.Boolean(nullable: false),
                        industry = c.String(),
                        capital = c.Int(nullable: false),
                        parent_id = c.Int(nullable: false),
                        parent_name = c.String(maxLength: 4000),
                        parent_corporate = c.Boolean(nullable: false),
                        parent_client = c.String(),
                        enterprise_address = c.String(maxLength: 4000),
                        telephone_number = c.String(maxLength: 4000),
                        mailbox_address = c.String(maxLength: 4000),
                        avail = c.Boolean(nullable: false),
                        business_scope = c.String(maxLength: 4000),
                        total_equity = c.Decimal(precision: 15, scale: 5),
                        enterprise_id = c.Int(),
                    })
                .PrimaryKey(t => t.id);
            
            // Ratios here are stored in three forms: decimal(15,5), double, and free text of up to
            // 4000 characters, so code reading this table has to parse the string ratios itself.
            // The trailing audit block is repeated in the next two history tables: creator and
            // modifier ids, created and modified times at whole-second precision, a deletable flag
            // and a binary concurrency_lock.
            CreateTable(
                "dbo.demo_financial_leverage_ratios_historys",
                c => new
                    {
                        id = c.Int(nullable: false, identity: true),
                        servant = c.Int(),
                        jurisdiction = c.Int(),
                        owner_enterprise = c.String(maxLength: 4000),
                        times_interest_earned_ratio = c.String(maxLength: 4000),
                        parent_equity_ratio = c.Decimal(precision: 15, scale: 5),
                        total_assets_to_equity_ratio = c.Double(),
                        ratio_of_total_liabilities_to_equity = c.String(maxLength: 4000),
                        debt_coverage_ratio = c.String(maxLength: 4000),
                        equity_ratio = c.Decimal(precision: 15, scale: 5),
                        asset_liability_ratio = c.Decimal(precision: 15, scale: 5),
                        interest_bearing_debt_ratio = c.Double(),
                        creator_id = c.String(maxLength: 4000),
                        created_time = c.DateTime(nullable: false, precision: 0),
                        modifier_id = c.String(maxLength: 4000),
                        modified_time = c.DateTime(nullable: false, precision: 0),
                        deletable = c.Boolean(nullable: false),
                        concurrency_lock = c.Binary(),
                    })
                .PrimaryKey(t => t.id);
            
            // This table has the same leading and audit columns as the leverage history. Only
            // interest_rate_of_return_on_total_assets and re_retention are numeric; the other
            // ratio columns are strings.
            CreateTable(
                "dbo.demo_profitability_ratios_historys",
                c => new
                    {
                        id = c.Int(nullable: false, identity: true),
                        servant = c.Int(),
                        jurisdiction = c.Int(),
                        owner_enterprise = c.String(maxLength: 4000),
                        cost_profit_ratio = c.String(maxLength: 4000),
                        interest_rate_of_return_on_total_assets = c.Decimal(precision: 15, scale: 5),
                        net_margin_on_sales = c.String(maxLength: 4000),
                        return_on_equity = c.String(maxLength: 4000),
                        working_capital_to_total_assets_ratio = c.String(maxLength: 4000),
                        re_retention = c.Double(),
                        ratio_of_net_profits_to_owners = c.String(maxLength: 4000),
                        creator_id = c.String(maxLength: 4000),
                        created_time = c.DateTime(nullable: false, precision: 0),
                        modifier_id = c.String(maxLength: 4000),
                        modified_time = c.DateTime(nullable: false, precision: 0),
                        deletable = c.Boolean(nullable: false),
                        concurrency_lock = c.Binary(),
                    })
                .PrimaryKey(t => t.id);
            
            // Same layout again. c_productive_ratio is the only decimal, and all other ratio
            // columns are strings. A later migration adds a repayment_ability string column to
            // this table.
            CreateTable(
                "dbo.demo_repaying_ability_ratios_historys",
                c => new
                    {
                        id = c.Int(nullable: false, identity: true),
                        servant = c.Int(),
                        jurisdiction = c.Int(),
                        owner_enterprise = c.String(maxLength: 4000),
                        cash_flow_from_investing_activities_to_net_cash_flow_from_financing_activities = c.String(maxLength: 4000),
                        cash_flow_ratio_for_financing_activities = c.String(maxLength: 4000),
                        cash_flow_ratio_of_operating_activities = c.String(maxLength: 4000),
                        c_productive_ratio = c.Decimal(precision: 15, scale: 5),
                        liquidity_ratio = c.String(maxLength: 4000),
                        rapid_ratio = c.String(maxLength: 4000),
                        operating_cash_flow_per_share = c.String(maxLength: 4000),
                        creator_id = c.String(maxLength: 4000),
                        created_time = c.DateTime(nullable: false, precision: 0),
                        modifier_id = c.String(maxLength: 4000),
                        modified_time = c.DateTime(nullable: false, precision: 0),
                        deletable = c.Boolean(nullable: false),
                        concurrency_lock = c.Binary(),
                    })
                .PrimaryKey(t => t.id);
            
            // enterprise_registration_id and shareholding_amount are required integers, while
            // ratio is a nullable decimal(15,5), so a ratio of 0.25 is held as 0.25000. The column
            // is named Time with a capital letter, unlike every other column.
            CreateTable(
                "dbo.demo_shareholders",
                c => new
                    {
                        id = c.Int(nullable: false, identity: true),
                        enterprise_registration_id = c.Int(nullable: false),
                        shareholder_name = c.String(maxLength: 4000),
                        shareholder_corporate = c.Boolean(nullable: false),
                        hierarchy = c.String(),
                        client = c.String(),
                        shareholding_amount = c.Int(nullable: false),
                        ratio = c.Decimal(precision: 15, scale: 5),
                        enterprise_id = c.Int(),
                        Time = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.id);
            
        }
    }
}
