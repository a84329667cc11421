/*
 * Builds the first database schema step: thirteen tables for projects, campaigns, investments,
 * robots and tasks. Up queues one CreateTable per table, and Entity Framework turns them into SQL
 * when the database is migrated forward. Every table gets an identity Id primary key plus the
 * shared audit columns CreateAt, CreateBy, LastChangeBy and TimeStamp. Link columns such as
 * ProjectRef_ProjectId are plain nullable ints with no foreign keys or indexes declared, so the
 * tables can be created in any order and nothing here enforces that linked rows exist.
 */
using System;
using System.Data.Entity.Migrations;

namespace Grassland.Enterprise.Domain.EnterpriseContextMigrations
{
    public sealed partial class Initial : System.Data.Entity.Migrations.DbMigration
    {
        /// <summary>
        /// Each CreateTable call only records an operation on the migration, and the migrator
        /// generates and runs the SQL after Up returns. A new table is therefore added by another
        /// CreateTable call here. Columns declared with nullable: false and no default value must
        /// be supplied on every insert.
        /// </summary>
        public override void Up()
        {
            // Participant_Ref and Participant are capped at 4000 characters, while Role and
            // LastChangeBy give no maxLength and so take the provider's default string length. A
            // value longer than 4000 in the capped columns is rejected by the database rather than
            // truncated by this code.
            CreateTable(
                "Grassland.Project.Enterprise.Application.ProjectParticipants",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Role = c.String(),
                        Participant_Ref = c.String(maxLength: 4000),
                        Participant = c.String(maxLength: 4000),
                        CreateAt = c.DateTime(nullable: false),
                        CreateBy = c.Int(nullable: false),
                        LastChangeBy = c.String(),
                        TimeStamp = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            // Money columns use decimal with precision 15 and scale 5, which leaves 10 digits
            // before the point: the largest storable value is 9,999,999,999.99999, and a sixth
            // fractional digit is rounded or rejected by the provider. IsDelete, IsLock and
            // IsPayoffLock are ints, so nothing in the schema limits them to 0 and 1.
            CreateTable(
                "Grassland.Project.Enterprise.Application.Projects",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        ProjectName = c.String(maxLength: 4000),
                        IsDelete = c.Int(nullable: false),
                        AllCollectedMoney = c.Decimal(nullable: false, precision: 15, scale: 5),
                        AllReturnedMoney = c.Decimal(nullable: false, precision: 15, scale: 5),
                        IsLock = c.Int(nullable: false),
                        PayoffAmount = c.Decimal(nullable: false, precision: 15, scale: 5),
                        PayoffTaskCount = c.Int(nullable: false),
                        PayoffLogs = c.String(maxLength: 4000),
                        IsPayoffLock = c.Int(nullable: false),
                        CreateAt = c.DateTime(nullable: false),
                        CreateBy = c.Int(nullable: false),
                        LastChangeBy = c.String(),
                        TimeStamp = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            // CreateBy is a string here and in Robots, but an int in the other eleven tables, so
            // code that fills audit columns generically has to handle both types.
            CreateTable(
                "Grassland.Enterprise.Application.RobotSettings",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Index = c.String(maxLength: 4000),
                        Name = c.String(maxLength: 4000),
                        Value = c.String(maxLength: 4000),
                        Memo = c.String(maxLength: 4000),
                        CreateAt = c.DateTime(nullable: false),
                        CreateBy = c.String(),
                        LastChangeBy = c.String(),
                        TimeStamp = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            // The three link columns (ProjectRef_ProjectId, CampaignRef_CampaignId,
            // StoreRef_StoreId) are nullable, so a row can be saved with any of them missing.
            // Reputation and the three decimal amounts are required, and PreCollectedTotal and
            // RealityCollectedTotal are separate columns that the schema does not keep in step
            // with each other.
            CreateTable(
                "Grassland.Project.Enterprise.Application.CampaignStores",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        ProjectRef_ProjectId = c.Int(),
                        CampaignRef_CampaignId = c.Int(),
                        Title = c.String(maxLength: 4000),
                        Body = c.String(maxLength: 4000),
                        Reputation = c.Int(nullable: false),
                        Amount = c.Decimal(nullable: false, precision: 15, scale: 5),
                        PreCollectedTotal = c.Decimal(nullable: false, precision: 15, scale: 5),
                        RealityCollectedTotal = c.Decimal(nullable: false, precision: 15, scale: 5),
                        IsLock = c.Int(nullable: false),
                        StoreRef_StoreId = c.Int(),
                        IsDelete = c.Int(nullable: false),
                        CreateAt = c.DateTime(nullable: false),
                        CreateBy = c.Int(nullable: false),
                        LastChangeBy = c.String(),
                        TimeStamp = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            // Only an Image string and the audit columns are declared, so within this migration no
            // column ties an image row to a project or a return record.
            CreateTable(
                "Grassland.Project.Enterprise.Application.ReturnImages",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Image = c.String(maxLength: 4000),
                        CreateAt = c.DateTime(nullable: false),
                        CreateBy = c.Int(nullable: false),
                        LastChangeBy = c.String(),
                        TimeStamp = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            // Money, PrincipalOfMoney and ProfitOfMoney are stored independently, and no check
            // constraint ties them together. For example, 100 + 5 may sit beside a Money value of
            // 110 without error. IsPayOff is an int flag like the other Is columns.
            CreateTable(
                "Grassland.Project.Enterprise.Application.ProjectReturnOfInvestments",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Money = c.Decimal(nullable: false, precision: 15, scale: 5),
                        DateTime = c.DateTime(nullable: false),
                        PrincipalOfMoney = c.Decimal(nullable: false, precision: 15, scale: 5),
                        ProfitOfMoney = c.Decimal(nullable: false, precision: 15, scale: 5),
                        IsPayOff = c.Int(nullable: false),
                        ProjectRef_ProjectId = c.Int(),
                        CustomerRef_CustomerId = c.Int(),
                        CreateAt = c.DateTime(nullable: false),
                        CreateBy = c.Int(nullable: false),
                        LastChangeBy = c.String(),
                        TimeStamp = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            // This table mirrors the return table's shape. It has nullable project and customer
            // links and three required decimal(15,5) amounts, Money, InvestmentMoney and
            // ProfitMoney, with no relation between them enforced by the schema.
            CreateTable(
                "Grassland.Project.Enterprise.Application.ProjectInvestments",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        ProjectRef_ProjectId = c.Int(),
                        DateTime = c.DateTime(nullable: false),
                        Money = c.Decimal(nullable: false, precision: 15, scale: 5),
                        InvestmentMoney = c.Decimal(nullable: false, precision: 15, scale: 5),
                        ProfitMoney = c.Decimal(nullable: false, precision: 15, scale: 5),
                        CustomerRef_CustomerId = c.Int(),
                        CreateAt = c.DateTime(nullable: false),
                        CreateBy = c.Int(nullable: false),
                        LastChangeBy = c.String(),
                        TimeStamp = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            // Password is an ordinary string column capped at 4000 characters, and the schema does
            // nothing to the value beyond storing it. RobotRef_RobotId is a nullable int without
            // any constraint. FlagUpload is a required int, and CreateBy is a string, as in
            // RobotSettings.
            CreateTable(
                "Grassland.Enterprise.Application.Robots",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Phone = c.String(maxLength: 4000),
                        RobotRef_RobotId = c.Int(),
                        Password = c.String(maxLength: 4000),
                        RobotFriend_Ref = c.String(maxLength: 4000),
                        Icon = c.String(maxLength: 4000),
                        NikeName = c.String(maxLength: 4000),
                        FlagUpload = c.Int(nullable: false),
                        InviteUrl = c.String(maxLength: 4000),
                        CreateAt = c.DateTime(nullable: false),
                        CreateBy = c.String(),
                        LastChangeBy = c.String(),
                        TimeStamp = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            // The visit time column is spelled Datetime, which differs in case from the DateTime
            // column in the investment tables. Entity mappings must use this exact spelling to
            // bind to it.
            CreateTable(
                "Grassland.Project.Enterprise.Application.ProjectVisits",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        ProjectRef_ProjectId = c.Int(),
                        Datetime = c.DateTime(nullable: false),
                        Title = c.String(maxLength: 4000),
                        Body = c.String(maxLength: 4000),
                        CreateAt = c.DateTime(nullable: false),
                        CreateBy = c.Int(nullable: false),
                        LastChangeBy = c.String(),
                        TimeStamp = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            // This table has the same shape as ReturnImages: an Image string capped at 4000 and
            // the audit columns, with no project link column declared here.
            CreateTable(
                "Grassland.Project.Enterprise.Application.ProjectImages",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Image = c.String(maxLength: 4000),
                        CreateAt = c.DateTime(nullable: false),
                        CreateBy = c.Int(nullable: false),
                        LastChangeBy = c.String(),
                        TimeStamp = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            // Each box row has a nullable project link plus Title and Body strings capped at 4000
            // characters, the same text layout as ProjectVisits but without a date.
            CreateTable(
                "Grassland.Project.Enterprise.Application.PackagingBoxes",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        ProjectRef_ProjectId = c.Int(),
                        Title = c.String(maxLength: 4000),
                        Body = c.String(maxLength: 4000),
                        CreateAt = c.DateTime(nullable: false),
                        CreateBy = c.Int(nullable: false),
                        LastChangeBy = c.String(),
                        TimeStamp = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            // This is the widest table. It keeps copies of related data side by side: numeric IDs
            // (CompanyID, StoreID, OrderGenID, LayerID, ProjectID), their names and codes, and
            // separate _Ref strings for the same entities. Both Layer_Ref and Layer_Ref1 exist as
            // distinct columns. These copies are independent columns that the schema does not keep
            // consistent. Money values here are double rather than the decimal(15,5) used
            // elsewhere, so they hold binary fractions. For example, 0.1 stored as CouponMoney
            // comes back as the nearest double, and moving it into a decimal column needs an
            // explicit rounding step. Every int, double and DateTime column is non-nullable,
            // including CouponCreateDate and AccountRefundCorrectFillDate, so a task without a
            // coupon or refund still needs placeholder values in those columns.
            CreateTable(
                "Grassland.Enterprise.Application.Tasks",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Layer_Ref = c.String(maxLength: 4000),
                        TaskNum = c.Int(nullable: false),
                        Title = c.String(maxLength: 4000),
                        FromOrderGenID = c.Int(nullable: false),
                        FromOrderGenName = c.String(maxLength: 4000),
                        FromOrderGenNo = c.String(maxLength: 4000),
                        FromOrderGenStoreName = c.String(maxLength: 4000),
                        OperateState = c.Int(nullable: false),
                        CompanyID = c.Int(nullable: false),
                        CompanyName = c.String(maxLength: 4000),
                        StoreID = c.Int(nullable: false),
                        StoreName = c.String(maxLength: 4000),
                        StoreAccountID = c.Int(nullable: false),
                        StoreAccountPhone = c.String(maxLength: 4000),
                        StoreAccountName = c.String(maxLength: 4000),
                        StoreAccountAlipayTradeFlowStartMask = c.Int(nullable: false),
                        StoreAccountAlipayTradeFlowName = c.String(maxLength: 4000),
                        StoreAccountAlipayTradeFlowNo = c.String(maxLength: 4000),
                        StoreAccountAlipayTradeFlowNoEnd = c.String(maxLength: 4000),
                        StoreAccountAlipayTradeFlowState = c.Int(nullable: false),
                        StoreAccountAlipayTradeFlowTitle = c.String(maxLength: 4000),
                        StoreAccountAlipayTradeFlowMerchantOutOrderNo = c.String(maxLength: 4000),
                        StoreAccountAlipayTradeFlowIsShow = c.Int(nullable: false),
                        PayDevicesAuthenticationSerialNumber = c.String(maxLength: 4000),
                        PayDevicesAuthenticationTransactionData = c.String(maxLength: 4000),
                        PayDevicesAuthenticationOrderState = c.String(maxLength: 4000),
                        PayDevicesAuthenticationOrderCode = c.String(maxLength: 4000),
                        PayDevicesAuthenticationGoalsServerNumber = c.Int(nullable: false),
                        PayDevicesAuthenticationGoalsSenderNumber = c.Int(nullable: false),
                        OrderGenID = c.Int(nullable: false),
                        OrderGenNo = c.String(maxLength: 4000),
                        OrderGenTageMoney = c.Double(nullable: false),
                        CouponID = c.Int(nullable: false),
                        CouponCode = c.String(maxLength: 4000),
                        CouponMoney = c.Double(nullable: false),
                        CouponCreateDate = c.DateTime(nullable: false),
                        LockMoney = c.Double(nullable: false),
                        LayerID = c.Int(nullable: false),
                        LayerName = c.String(maxLength: 4000),
                        LayerCode = c.String(maxLength: 4000),
                        PlanMoney = c.Double(nullable: false),
                        PlanCount = c.Int(nullable: false),
                        PlanStoreSelfGain = c.Double(nullable: false),
                        PlanTaskChangeCount = c.Int(nullable: false),
                        PlanTaskStoreChange = c.Double(nullable: false),
                        PlanTaskRobotChange = c.Double(nullable: false),
                        PlanProblemStoreCharge = c.Double(nullable: false),
                        InModel = c.Int(nullable: false),
                        ProjectID = c.Int(nullable: false),
                        ProjectName = c.String(maxLength: 4000),
                        AccountRefundCorrectNo = c.String(maxLength: 4000),
                        AccountRefundCorrectNotepaper = c.String(maxLength: 4000),
                        AccountRefundCorrectFillDate = c.DateTime(nullable: false),
                        AccountRefundCorrectManager = c.Int(nullable: false),
                        Company_Ref = c.String(maxLength: 4000),
                        Store_Ref = c.String(maxLength: 4000),
                        StoreAccount_Ref = c.String(maxLength: 4000),
                        StoreAccountAlipayTradeFlow_Ref = c.String(maxLength: 4000),
                        PayDevicesAuthentication_Ref = c.String(maxLength: 4000),
                        OrderGen_Ref = c.String(maxLength: 4000),
                        Coupon_Ref = c.String(maxLength: 4000),
                        Layer_Ref1 = c.String(maxLength: 4000),
                        Project_Ref = c.String(maxLength: 4000),
                        Account_Ref = c.String(maxLength: 4000),
                        RobotHistoryTasks = c.String(maxLength: 4000),
                        StoreNo = c.String(maxLength: 4000),
                        CreateAt = c.DateTime(nullable: false),
                        CreateBy = c.Int(nullable: false),
                        LastChangeBy = c.String(),
                        TimeStamp = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            // EstimateInvest and ActualInvest are separate required decimal(15,5) columns, for
            // example 2,000.00000 estimated against 1,500.00000 actual. The project, campaign and
            // customer links are nullable ints, so a row may name a customer without a campaign.
            // IsLock and IsDelete are int flags, as in CampaignStores.
            CreateTable(
                "Grassland.Project.Enterprise.Application.CampaignCustomers",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        ProjectRef_ProjectId = c.Int(),
                        CampaignRef_CampaignId = c.Int(),
                        CustomerRef_CustomerId = c.Int(),
                        EstimateInvest = c.Decimal(nullable: false, precision: 15, scale: 5),
                        ActualInvest = c.Decimal(nullable: false, precision: 15, scale: 5),
                        IsLock = c.Int(nullable: false),
                        IsDelete = c.Int(nullable: false),
                        CreateAt = c.DateTime(nullable: false),
                        CreateBy = c.Int(nullable: false),
                        LastChangeBy = c.String(),
                        TimeStamp = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
        }
        
        public override void Down()
        {
        }
    }
}
