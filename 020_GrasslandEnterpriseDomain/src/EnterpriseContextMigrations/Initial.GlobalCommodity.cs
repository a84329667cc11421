/*
 * Builds the starting schema through an Entity Framework code-first migration. When the migration
 * is applied, Up creates three tables in the dbo schema. Each table has an auto-incrementing
 * integer Id as its only key. No foreign keys or indexes link the tables, so the three CreateTable
 * calls do not depend on one another's order.
 */
namespace Grassland.Enterprise.Domain.EnterpriseContextMigrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    public sealed partial class Initial : DbMigration, IMigrationMetadata
    {
        /// <summary>
        /// Entity Framework calls Up when it applies this migration, and each CreateTable call
        /// records a table-creation operation that the migrator turns into SQL for the target
        /// database.
        /// </summary>
        public override void Up()
        {
            // A column built with c.Int(), c.Double() or c.String() and no nullable argument
            // defaults to nullable. So besides Id, only Integer_Integer, Integer_Integer2 and
            // Expression_Expression must be given on insert. The maxLength of 4000 caps those
            // strings at 4000 characters, while String_CharacterCollection3 has no length cap set.
            CreateTable(
                "dbo.GlobalCommodity_GlobalCommodity_GlobalCommodity",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Integer_Integer = c.Int(nullable: false),
                        Integer_Integer2 = c.Int(nullable: false),
                        Integer_Integer3 = c.Int(),
                        Real_Real = c.Double(),
                        Complex_Real = c.Double(),
                        Complex_Imaginary = c.Double(),
                        Real_Real2 = c.Double(),
                        String_String = c.String(maxLength: 4000),
                        String_CharacterCollection = c.String(maxLength: 4000),
                        Number_Number = c.Int(),
                        Enumeration_Enumeration = c.Int(),
                        String_CharacterCollection2 = c.String(maxLength: 4000),
                        String_CharacterCollection3 = c.String(),
                        Expression_Expression = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            // Decimal_Decimal uses precision 15 and scale 5: fifteen digits in all, five of them
            // after the point. The largest value it holds is therefore 9999999999.99999, and a
            // value such as 1.234567 cannot be kept beyond five decimal places.
            // Identified_GlobalCommodityReferences is a required int, but no foreign key is
            // declared for it, so the database does not check it against any other table.
            CreateTable(
                "dbo.GlobalCommodity_GlobalCommodity_Quantity",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        String_String = c.String(maxLength: 4000),
                        String_CharacterCollection = c.String(maxLength: 4000),
                        Decimal_Decimal = c.Decimal(precision: 15, scale: 5),
                        Real_Real = c.Double(),
                        Complex_Real = c.Double(),
                        Number_Number = c.Int(),
                        Enumeration_Enumeration = c.Int(),
                        Text_Text = c.String(maxLength: 4000),
                        Integer_Integer = c.Int(),
                        Identified_GlobalCommodityReferences = c.Int(nullable: false),
                        String_CharacterCollection2 = c.String(maxLength: 4000),
                        String_CharacterCollection3 = c.String(),
                        Expression_Expression = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            // In this table Identified_GlobalCommodityReferences is nullable, unlike in the
            // quantity table. Many columns are required and have no default given here, including
            // CustomerName, Weight, Balance, Credit, SignupTime, LastLoginTime, AffirmTime,
            // IsEnable, IsAffirmed, LoginTimes, Score and Status, so every inserted row has to
            // supply them. Weight, Balance and Credit share the precision 15, scale 5 layout, and
            // Introduction is the only string column here with no length cap.
            CreateTable(
                "dbo.GlobalCommodity_Vendee_Customer",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Identified_GlobalCommodityReferences = c.Int(),
                        Account_AccountId = c.String(maxLength: 4000),
                        CustomerName = c.String(nullable: false, maxLength: 4000),
                        Account_AccountType_StorageCode = c.String(maxLength: 4000),
                        Account_AccountType_UseCode = c.String(maxLength: 4000),
                        Account_AccountType_UseCodeAtPresent = c.String(maxLength: 4000),
                        Account_Password_StorageCode = c.String(maxLength: 4000),
                        Account_Password_UseCode = c.String(maxLength: 4000),
                        Account_Password_UseCodeAtPresent = c.String(maxLength: 4000),
                        Account_Password_Status = c.Int(),
                        Account_Password_SalesTex = c.String(maxLength: 4000),
                        CellphoneNumber = c.String(maxLength: 4000),
                        Weight = c.Decimal(nullable: false, precision: 15, scale: 5),
                        Balance = c.Decimal(nullable: false, precision: 15, scale: 5),
                        LikedImagery = c.Int(nullable: false),
                        Credit = c.Decimal(nullable: false, precision: 15, scale: 5),
                        Account_Password_FailureTimes = c.Int(nullable: false),
                        Account_AccountType = c.Int(nullable: false),
                        Account_AccountType1 = c.Int(nullable: false),
                        Level = c.Int(),
                        Rank = c.Int(),
                        AvatarUrl = c.String(maxLength: 4000),
                        SignupTime = c.DateTime(nullable: false),
                        EmailBoxNumber = c.String(maxLength: 4000),
                        LoginTimes = c.Int(nullable: false),
                        Score = c.Int(nullable: false),
                        Account_AccountId1 = c.String(maxLength: 4000),
                        IsEnable = c.Boolean(nullable: false),
                        Address = c.String(maxLength: 4000),
                        Nickname = c.String(maxLength: 4000),
                        LastLoginTime = c.DateTime(nullable: false),
                        Remark = c.String(maxLength: 4000),
                        AffirmTime = c.DateTime(nullable: false),
                        IsAffirmed = c.Boolean(nullable: false),
                        Introduction = c.String(),
                        Status = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
        }
    }
}
